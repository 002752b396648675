using System;

namespace Quaritec.Shared
{
        /// <summary>
        /// Attribute to remove the foldout arrow from a custom class and encapsulate all of its fields with a box
        /// </summary>
    public class ExpandClassAttribute : Attribute
    {
        /// <summary>
        /// Zero when the parameterless constructor is used.
        /// </summary>
        public int titleSize;

        public ExpandClassAttribute() { }
        public ExpandClassAttribute(int titleSize)
        {
            this.titleSize = titleSize;
        }
    }
}
