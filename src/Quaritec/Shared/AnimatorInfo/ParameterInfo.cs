using System;

namespace Quaritec.Shared.AnimatorInfo
{
    /// <summary>
    /// An animator parameter chosen by name. In JSON: {"name": "Death"}.
    /// </summary>
    [Serializable]
    public class ParameterInfo
    {
        public string name;
    }
}
