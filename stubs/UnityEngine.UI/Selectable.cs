// Stand-in for UnityEngine.UI.Selectable (Unity UI): the interactable flag shared by Button, Slider and TMP_InputField, honouring parent CanvasGroups, written from the game's callers.

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        [SerializeField]
        private bool _interactable = true;

        public bool interactable
        {
            get { return _interactable; }
            set { _interactable = value; }
        }

        /// <summary>
        /// True when this control's own flag is set and no enabled CanvasGroup on its object or an
        /// ancestor has interactable = false. Activity is not checked here (see isActiveAndEnabled).
        /// </summary>
        public virtual bool IsInteractable()
        {
            if (!_interactable)
            {
                return false;
            }

            for (Transform current = transform; current != null; current = current.parent)
            {
                foreach (CanvasGroup group in current.GetComponents<CanvasGroup>())
                {
                    if (group.enabled && !group.interactable)
                    {
                        return false;
                    }
                }
            }

            return true;
        }
    }
}
