/*
 * Shows or hides a CanvasGroup depending on whether the view model's state matches a configured
 * state, either exactly or by being at or after it in the enum's numeric order. Start applies the
 * result instantly. Later state changes fade alpha with a DOTween tween. Through isShown, a change
 * that keeps the same result does nothing, so a running fade is not restarted.
 */
using DG.Tweening;
using UnityEngine;

namespace SYVILIO.PartyConfiguration
{
    public class PartyConfigurationStateChangeVisibilityController : MonoBehaviour
    {
        public enum Type
        {
            EqualTo,
            GreaterThanOrEqual,
        }

        /// <summary>
        /// A fade in waits this long and then takes this long, 0.5 seconds in all. A fade out takes
        /// twice this, also 0.5 seconds, with no delay.
        /// </summary>
        private const float FADE_TIME = 0.25f;

        [SerializeField]
        private CanvasGroup canvasGroup;
        [SerializeField]
        private PartyConfigurationViewModel viewModel;
        [SerializeField]
        private PartyConfigurationViewModel.State state = PartyConfigurationViewModel.State.UnitOverview;
        [SerializeField]
        private Type type;

        /// <summary>
        /// Killed before any new fade so two tweens never write alpha at once.
        /// </summary>
        private Tweener currentTween;
        private bool isShown;

        void OnValidate()
        {
            this.Autofill(ref canvasGroup, autofillMode: AutofillMode.LookInParents);
            this.Autofill(ref viewModel, autofillMode: AutofillMode.LookEverywhere);
        }

        private void Start()
        {
            viewModel.state.OnValueChanged += OnStateChanged;
            // Forcing applies the result even though isShown starts false, so the hidden case also
            // sets alpha and the input flags.
            OnStateChanged(instant: true, force: true);
        }

        private void OnStateChanged()
        {
            OnStateChanged(instant: false, force: false);
        }

        private void OnStateChanged(bool instant, bool force)
        {
            if (Compare(viewModel.state.value, type, state))
            {
                if (force || !isShown)
                {
                    if (currentTween != null) currentTween.Kill();
                    if (instant)
                    {
                        canvasGroup.alpha = 1;
                    }
                    else
                    {
                        currentTween = DOTween.To(() => canvasGroup.alpha, x => canvasGroup.alpha = x, 1, FADE_TIME).SetDelay(FADE_TIME);
                    }
                    // Input is enabled at once, before the fade in finishes.
                    canvasGroup.interactable = true;
                    canvasGroup.blocksRaycasts = true;
                    isShown = true;
                }
            }
            else if (!Compare(viewModel.state.value, type, state))
            {
                if (force || isShown)
                {
                    if (currentTween != null) currentTween.Kill();
                    if (instant)
                    {
                        canvasGroup.alpha = 0;
                    }
                    else
                    {
                        currentTween = DOTween.To(() => canvasGroup.alpha, x => canvasGroup.alpha = x, 0, FADE_TIME * 2);
                    }
                    // Input is cut off at once, while the fade out is still running.
                    canvasGroup.interactable = false;
                    canvasGroup.blocksRaycasts = false;
                    isShown = false;
                }
            }
        }

        private bool Compare(PartyConfigurationViewModel.State state1, Type type, PartyConfigurationViewModel.State state2)
        {
            switch (type)
            {
                case Type.EqualTo:
                    return state1 == state2;
                case Type.GreaterThanOrEqual:
                    // Relies on the enum's declared order: with GreaterThanOrEqual the group shows
                    // in the configured state and in any state declared after it.
                    return (int)state1 >= (int)state2;
                default:
                    // Unknown comparison types count as not matching, so the group hides.
                    return false;
            }
        }
    }
}
