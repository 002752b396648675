// Stand-in for DG.Tweening.TweenSettingsExtensions, TweenExtensions, ShortcutExtensions and DOTweenModuleUI (DOTween package): chained settings, control calls and the shortcuts the game uses, written from the game's callers.
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        /// <summary>Postpones the start; start values are captured after the delay.</summary>
        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t != null && !t.started)
            {
                t.delay = delay;
            }

            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null)
            {
                t.ease = ease;
            }

            return t;
        }

        /// <summary>The object whose destruction kills the tween.</summary>
        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            if (t != null)
            {
                t.target = target;
            }

            return t;
        }

        /// <summary>Runs once when the tween reaches its end or is completed; never on Kill.</summary>
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null)
            {
                t.onComplete = action;
            }

            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            s.AddTween(s.duration, t);
            return s;
        }

        public static Sequence Join(this Sequence s, Tween t)
        {
            s.AddTween(s.LastStart, t);
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            s.AddCallback(s.duration, callback);
            return s;
        }
    }

    public static class TweenExtensions
    {
        /// <summary>
        /// Jumps to the end at once: every value reaches its end, the sequence's callbacks that have
        /// not run yet run in order (DialogueStageUI relies on its actor swap), then OnComplete.
        /// Does nothing on a finished or killed tween.
        /// </summary>
        public static void Complete(this Tween t)
        {
            t.CompleteNow();
        }

        /// <summary>Stops where it is, without callbacks; harmless on a finished tween.</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (complete)
            {
                t.CompleteNow();
            }

            t.KillNow();
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>Shakes localPosition; it ends where it started.</summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            return new ShakeTweener(target, () => target.localPosition, v => target.localPosition = v, duration, strength, vibrato, randomness, fadeOut, false);
        }

        /// <summary>localScale to (endValue, endValue, endValue).</summary>
        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return new ValueTweener<Vector3>(target, () => target.localScale, v => target.localScale = v, new Vector3(endValue, endValue, endValue), duration, DOTween.LerpVector3);
        }
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return new ValueTweener<float>(target, () => target.alpha, v => target.alpha = v, endValue, duration, DOTween.LerpFloat);
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return new ValueTweener<float>(target, () => target.anchoredPosition.x, x =>
            {
                Vector2 anchored = target.anchoredPosition;
                anchored.x = snapping ? (float)System.Math.Round(x) : x;
                target.anchoredPosition = anchored;
            }, endValue, duration, DOTween.LerpFloat);
        }
    }
}
