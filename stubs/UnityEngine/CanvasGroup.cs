// Stand-in for UnityEngine.CanvasGroup (Unity engine): group alpha and input flags for a UI subtree, written from the game's callers.
namespace UnityEngine
{
    /// <summary>
    /// alpha is kept in [0, 1]. interactable = false makes every Selectable below it
    /// non-interactable (see UnityEngine.UI.Selectable.IsInteractable); blocksRaycasts is stored.
    /// </summary>
    public class CanvasGroup : Behaviour
    {
        [SerializeField]
        private float _alpha = 1f;

        [SerializeField]
        private bool _interactable = true;

        [SerializeField]
        private bool _blocksRaycasts = true;

        public float alpha
        {
            get { return _alpha; }
            set { _alpha = Mathf.Clamp(value, 0f, 1f); }
        }

        public bool interactable
        {
            get { return _interactable; }
            set { _interactable = value; }
        }

        public bool blocksRaycasts
        {
            get { return _blocksRaycasts; }
            set { _blocksRaycasts = value; }
        }
    }
}
