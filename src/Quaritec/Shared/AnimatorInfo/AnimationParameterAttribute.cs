using System;
using UnityEngine;

namespace Quaritec.Shared.AnimatorInfo
{
    /// <summary>
    /// Decorate a string to mark it as an animator parameter, and optionally specify an animator property to look for the 
    /// parameter in
    /// </summary>
    public class AnimationParameterAttribute : Attribute
    {
        public string animatorProperty;
        /// <summary>
        /// Null means parameters of any type are accepted.
        /// </summary>
        public AnimatorControllerParameterType? typeFilter;

        /// <summary>
        /// A call with only a name, or with none, binds to this overload, so the filter stays null;
        /// the second overload applies only when a type is passed.
        /// </summary>
        public AnimationParameterAttribute(string animatorProperty = null)
        {
            this.animatorProperty = animatorProperty;
            typeFilter = null;
        }

        /// <summary>
        /// Passing a type restricts the parameters to that type, with Bool as the default when the
        /// argument is named but left out.
        /// </summary>
        public AnimationParameterAttribute(string animatorProperty = null, AnimatorControllerParameterType typeFilter = AnimatorControllerParameterType.Bool)
        {
            this.animatorProperty = animatorProperty;
            this.typeFilter = typeFilter;
        }
    }

    /// <summary>
    /// Decorate a string to mark it as an animator state, and optionally specify an animator property to look for the 
    /// state in
    /// </summary>
    public class AnimationStateAttribute : Attribute
    {
        public string animatorProperty;

        public AnimationStateAttribute(string animatorProperty = null)
        {
            this.animatorProperty = animatorProperty;
        }
    }
}
