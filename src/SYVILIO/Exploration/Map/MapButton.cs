/*
 * Generic map button that shows or hides itself by the rules of a sibling IMapButton component and
 * passes clicks on to it. Awake reads the CanvasGroup, the IMapButton logic and the Button from
 * this same GameObject, so all three must be present. UpdateState combines a forced-disable flag
 * with the logic's answer, then either toggles an underlay or fades the whole button, and in both
 * cases sets interactability. Hover or selection makes an interactable button larger, and losing
 * both tweens it back to normal size.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SYVILIO.Exploration.Map
{
    public class MapButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        public enum ActivationMode
        {
            HideUnderlay,
            HideEntirely
        }
        
        public GameObject underlay;
        public ActivationMode activationMode;
        
        CanvasGroup _canvasGroup;
        IMapButton _logic;
        Button _button;
        /// <summary>
        /// While this is set from outside, it overrides the logic and keeps the button disabled.
        /// </summary>
        bool _forceDisable;

        Tween _hoverTween;
        bool _isHovered;
        bool _isSelected;
        
        void Awake()
        {
            this._canvasGroup = this.GetComponent<CanvasGroup>();
            this._logic = this.GetComponent<IMapButton>();
            this._button = this.GetComponent<Button>();
            this._button.onClick.AddListener(this.OnClick);
        }

        public void ForceDisabled(bool forceDisable)
        {
            this._forceDisable = forceDisable;
            this.UpdateState();
        }

        public void UpdateState()
        {
            this.SetEnabled(!this._forceDisable && this._logic.ShouldBeInteractable());
        }

        void SetEnabled(bool enabled)
        {
            switch (activationMode)
            {
                case ActivationMode.HideUnderlay:
                    this.underlay.SetActive(enabled);
                    break;
                case ActivationMode.HideEntirely:
                    // In this mode the underlay field is not used.
                    this._canvasGroup.alpha = enabled ? 1 : 0;
                    break;
            }

            // Interactability is set in both modes, so a button whose underlay is hidden also
            // stops taking input, and the hover enlargement depends on this flag.
            this._canvasGroup.interactable = enabled;
        }
        
        void OnClick()
        {
            this._logic.OnClick();
        }

        #region Hover Logic
        public void OnPointerEnter(PointerEventData eventData)
        {
            this._isHovered = true;
            this.UpdateHoverState();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            this._isHovered = false;
            this.UpdateHoverState();
        }

        public void OnSelect(BaseEventData eventData)
        {
            this._isSelected = true;
            this.UpdateHoverState();
        }

        public void OnDeselect(BaseEventData eventData)
        {
            this._isSelected = false;
            this.UpdateHoverState();
        }

        public void UpdateHoverState()
        {
            // Any running shrink is jumped to its end first, so the scale starts from 1 both for
            // the instant enlargement and for a new tween.
            this._hoverTween?.Complete();
            if (this._isHovered || this._isSelected)
            {
                if (this._canvasGroup.interactable)
                {
                    // Enlarging is instant; only the return to scale 1 is animated, over 0.2
                    // seconds.
                    this.transform.localScale = Vector3.one * 1.2f;
                    return;
                }
            }

            // This is reached when the button is neither hovered nor selected, or when it is not
            // interactable, so a disabled button is tweened back rather than left enlarged.
            this._hoverTween = this.transform.DOScale(1f, 0.2f);
            this._hoverTween.OnComplete(this.OnHoverTweenComplete);
        }

        void OnHoverTweenComplete()
        {
            // Clearing the reference means the next UpdateHoverState has no finished tween to
            // complete.
            this._hoverTween = null;
        }
        #endregion Hover Logic
    }
}
