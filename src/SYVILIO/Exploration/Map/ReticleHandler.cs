/*
 * Shows a child selection reticle while the object is pointed at or selected, and hides it when
 * neither is true. The four event handlers only set two flags; UpdateStatus combines them and
 * calls the reticle only when the combined state changes.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace SYVILIO.Exploration.Map
{
    public class ReticleHandler : MonoBehaviour, ISelectHandler, IDeselectHandler, IPointerEnterHandler, IPointerExitHandler
    {
        /// <summary>
        /// Found once in Awake, on this object or its children.
        /// </summary>
        SelectionReticle _reticle;
        bool _pointerEntered;
        bool _selected;
        /// <summary>
        /// Records what the reticle was last told, so going from hover to selection, or back, does
        /// not call OnSelected twice.
        /// </summary>
        bool _reticleDisplayed;

        void Awake()
        {
            this._reticle = this.GetComponentInChildren<SelectionReticle>();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            this._pointerEntered = true;
            this.UpdateStatus();
        }

        public void OnSelect(BaseEventData eventData)
        {
            this._selected = true;
            this.UpdateStatus();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            this._pointerEntered = false;
            this.UpdateStatus();
        }

        public void OnDeselect(BaseEventData eventData)
        {
            this._selected = false;
            this.UpdateStatus();
        }
        
        private void UpdateStatus()
        {
            bool shouldDisplayReticle = this._selected || this._pointerEntered;
            // Example: the pointer enters (shown), the object is selected (no change), the pointer
            // leaves (still selected, no change); only deselecting then hides the reticle.
            if (shouldDisplayReticle != this._reticleDisplayed)
            {
                this._reticleDisplayed = shouldDisplayReticle;
                if (this._reticleDisplayed)
                {
                    this._reticle.OnSelected();
                }
                else
                {
                    this._reticle.OnDeselected();
                }
            }
        }
    }
}
