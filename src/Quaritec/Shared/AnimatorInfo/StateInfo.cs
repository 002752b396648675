using System;

namespace Quaritec.Shared.AnimatorInfo
{
    /// <summary>
    /// An animator state chosen by name. In JSON: {"stateName": "Idle"}.
    /// </summary>
    [Serializable]
    public class StateInfo
    {
        public string stateName;
    }
}
