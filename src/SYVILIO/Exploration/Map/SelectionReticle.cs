/*
 * Animates four corner markers of a selection frame. Selecting shows them, shrinks them from 1.2
 * to 1 and fades the group in; deselecting grows them back to 1.2, fades out, then hides them.
 * Only one sequence lives in _seq, and each call kills the previous one first, so the new
 * animation always begins from fixed start values.
 */
using UnityEngine;
using DG.Tweening;

namespace SYVILIO.Exploration.Map
{
    [RequireComponent(typeof(CanvasGroup))]
    public class SelectionReticle : MonoBehaviour
    {
        CanvasGroup _canvasGroup;

        public GameObject topLeft;
        public GameObject topRight;
        public GameObject bottomLeft;
        public GameObject bottomRight;

        Sequence _seq;

        /// <summary>
        /// Hidden at start, so nothing shows until the first OnSelected.
        /// </summary>
        void Awake()
        {
            topLeft.SetActive(false);
            topRight.SetActive(false);
            bottomLeft.SetActive(false);
            bottomRight.SetActive(false);

            _canvasGroup = GetComponent<CanvasGroup>();
        }

        public void OnSelected()
        {
            topLeft.SetActive(true);
            topRight.SetActive(true);
            bottomLeft.SetActive(true);
            bottomRight.SetActive(true);

            // Every corner is reset to 1.2 before scaling in.
            topLeft.transform.localScale = 1.2f * Vector3.one;
            topRight.transform.localScale = 1.2f * Vector3.one;
            bottomLeft.transform.localScale = 1.2f * Vector3.one;
            bottomRight.transform.localScale = 1.2f * Vector3.one;
            _canvasGroup.alpha = 0f;

            // Kill does not run the old OnComplete, so a select soon after a deselect keeps the
            // corners visible.
            _seq?.Kill();
            _seq = DOTween.Sequence();
            _seq.Join(topLeft.transform.DOScale(1f, 0.25f).SetEase(Ease.OutExpo));
            _seq.Join(topRight.transform.DOScale(1f, 0.25f).SetEase(Ease.OutExpo));
            _seq.Join(bottomLeft.transform.DOScale(1f, 0.25f).SetEase(Ease.OutExpo));
            _seq.Join(bottomRight.transform.DOScale(1f, 0.25f).SetEase(Ease.OutExpo));
            // The fade ends at 0.15 seconds; the whole sequence ends with the 0.25 second scales.
            _seq.Join(_canvasGroup.DOFade(1f, 0.15f));
            _seq.OnComplete(OnSelectedComplete);
        }

        void OnSelectedComplete()
        {
            _seq = null;
        }

        public void OnDeselected()
        {
            // Snaps to the fully selected state, so a deselect that interrupts a select still
            // starts from scale 1 and alpha 1.
            topLeft.transform.localScale = 1f * Vector3.one;
            topRight.transform.localScale = 1f * Vector3.one;
            bottomLeft.transform.localScale = 1f * Vector3.one;
            bottomRight.transform.localScale = 1f * Vector3.one;
            _canvasGroup.alpha = 1f;

            _seq?.Kill();
            _seq = DOTween.Sequence();
            _seq.Join(topLeft.transform.DOScale(1.2f, 0.3f).SetEase(Ease.InQuad));
            _seq.Join(topRight.transform.DOScale(1.2f, 0.3f).SetEase(Ease.InQuad));
            _seq.Join(bottomLeft.transform.DOScale(1.2f, 0.3f).SetEase(Ease.InQuad));
            _seq.Join(bottomRight.transform.DOScale(1.2f, 0.3f).SetEase(Ease.InQuad));
            // The fade ends at 0.25 seconds and the corners finish scaling at 0.3 seconds.
            _seq.Join(_canvasGroup.DOFade(0f, 0.25f));
            _seq.OnComplete(OnDeselectedComplete);
        }

        void OnDeselectedComplete()
        {
            // Corners are turned off only once the full animation has played.
            topLeft.SetActive(false);
            topRight.SetActive(false);
            bottomLeft.SetActive(false);
            bottomRight.SetActive(false);
            _seq = null;   
        }
    }
}
