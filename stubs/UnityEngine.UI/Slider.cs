// Stand-in for UnityEngine.UI.Slider (Unity UI): a value kept within [minValue, maxValue], written from the game's callers.
using System;

namespace UnityEngine.UI
{
    /// <summary>value is clamped to the range, and re-clamped when the range changes.</summary>
    public class Slider : Selectable
    {
        [SerializeField]
        private float _minValue;

        [SerializeField]
        private float _maxValue = 1f;

        [SerializeField]
        private float _value;

        public float maxValue
        {
            get { return _maxValue; }
            set
            {
                _maxValue = value;
                this.value = _value;
            }
        }

        public float value
        {
            get { return _value; }
            set { _value = Math.Min(Math.Max(value, Math.Min(_minValue, _maxValue)), Math.Max(_minValue, _maxValue)); }
        }
    }
}
