/*
 * Shows a damage value as text whose characters appear one after another. Each character starts
 * transparent and offset, fades and slides into place, shakes, holds, then fades out in the same
 * staggered order. Initialize sets the text and builds the tweens a frame later.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace SYVILIO.Combat.UI {
    public class DamageNumber : MonoBehaviour {
        [SerializeField]
        private TextMeshProUGUI text;

        private const float holdTime = 0.5f;
        private const float perCharacterDelay = 0.025f;
        private const float perCharacterFadeInTime = 0.06f;
        private const float perCharacterFadeOutTime = 0.1f;
        private const float perCharacterShakeTime = 0.2f;
        private DOTweenTMPAnimator tmpAnimator;


        private void OnValidate() {
            this.Autofill<TextMeshProUGUI>(ref text, true, AutofillMode.LookInChildren);
        }


        void PreviewTween() {
            SetupTweens();
        }

        void Start() { }

        public void Initialize(int damage) {
            text.text = damage.ToString();
            text.ForceMeshUpdate();
            
            // Wait for the materials to update, then use that to setup the tweens
            // Not the prettiest.
            this.OnNextFrame(() => {
                SetupTweens();
            });
        }

        void SetupTweens() {
            // The TMP animator is created once and refreshed on every call so it reads the current
            // characters.
            if (tmpAnimator == null) {
                tmpAnimator = new DOTweenTMPAnimator(text);
            }
            tmpAnimator.Refresh();

            var endColor = Color.white;
            endColor.a = 0f;
            // Fade-out begins after the hold, plus one fade-in per character, one more fade-in and
            // the shake. For "12" that is 0.5 + 2×0.06 + 0.06 + 0.2 = 0.88 s, so the second
            // character fades out at 0.905 s.
            var fadeOutStart = holdTime + text.textInfo.characterCount * perCharacterFadeInTime + perCharacterFadeInTime + perCharacterShakeTime;
            for (int i = 0; i < text.textInfo.characterCount; i++) {
                tmpAnimator.SetCharColor(i, endColor);
                tmpAnimator.SetCharOffset(i, new Vector3(15, 22));
                // Each step is delayed by i × 0.025 s to stagger the characters. All tweens target
                // the text transform, so they can be found or killed together through that target.
                tmpAnimator.DOFadeChar(i, 1, perCharacterFadeInTime).SetDelay(i * perCharacterDelay).SetTarget(text.transform);
                tmpAnimator.DOOffsetChar(i, Vector3.zero, perCharacterFadeInTime).SetDelay(i * perCharacterDelay).SetEase(Ease.Linear).SetTarget(text.transform);
                // The shake starts once that character's fade-in has ended.
                tmpAnimator.DOShakeCharOffset(i, perCharacterShakeTime, 2, 50, 90, true).SetDelay(i * perCharacterDelay + perCharacterFadeInTime).SetTarget(text.transform);
                tmpAnimator.DOFadeChar(i, 0, perCharacterFadeOutTime).SetDelay(fadeOutStart + i * perCharacterDelay).SetTarget(text.transform);
            }
        }
    }
}
