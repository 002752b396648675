// Stand-in for TMPro.TMP_InputField (TextMeshPro): an editable text with a submit event, written from the game's callers.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// Holds the typed text. Pressing Enter is the start program calling onSubmit.Invoke(text);
    /// setting text from code does not submit.
    /// </summary>
    public class TMP_InputField : Selectable
    {
        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [SerializeField]
        private string _text = string.Empty;

        [SerializeField]
        private SubmitEvent _onSubmit = new SubmitEvent();

        public string text
        {
            get { return _text; }
            set { _text = value ?? string.Empty; }
        }

        public SubmitEvent onSubmit
        {
            get { return _onSubmit; }
            set { _onSubmit = value; }
        }
    }
}
