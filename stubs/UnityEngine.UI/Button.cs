// Stand-in for UnityEngine.UI.Button (Unity UI): a Selectable whose onClick event runs when it is clicked, written from the game's callers.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    /// <summary>
    /// onClick holds the listeners; a click (the start program's, after checking isActiveAndEnabled
    /// and IsInteractable()) calls onClick.Invoke().
    /// </summary>
    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField]
        private ButtonClickedEvent _onClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return _onClick; }
            set { _onClick = value; }
        }
    }
}
