// Stand-in for DG.Tweening.DOTween, TweenCallback, Ease and DG.Tweening.Core.DOGetter/DOSetter (DOTween package): the tween manager that advances every tween each frame, written from the game's callers.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>Easing curves; a tween without SetEase uses OutQuad, a sequence runs linearly.</summary>
    public enum Ease
    {
        Unset,
        Linear,
        InQuad,
        OutQuad,
        OutExpo,
    }

    /// <summary>
    /// Keeps the playing root tweens (those not nested in a sequence) in creation order and advances
    /// them by Time.deltaTime on every EngineHost.FrameTick. A tween plays from its creation on.
    /// </summary>
    public static class DOTween
    {
        private static readonly List<Tween> Playing = new List<Tween>();

        // Shakes draw from their own generator, restarted by Clear, so runs repeat exactly.
        internal static System.Random ShakeRandom = new System.Random(1);

        public static Sequence Sequence()
        {
            return new Sequence();
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return new ValueTweener<float>(null, () => getter(), x => setter(x), endValue, duration, LerpFloat);
        }

        /// <summary>Kills every tween without callbacks; EngineHost.Reset calls this.</summary>
        internal static void Clear()
        {
            foreach (Tween tween in Playing.ToArray())
            {
                tween.MarkKilled();
            }

            Playing.Clear();
            ShakeRandom = new System.Random(1);
            EngineHost.FrameTick -= Update;
        }

        internal static void Add(Tween tween)
        {
            // Exactly one subscription, even if the host has cleared its FrameTick listeners.
            EngineHost.FrameTick -= Update;
            EngineHost.FrameTick += Update;
            Playing.Add(tween);
        }

        internal static void Remove(Tween tween)
        {
            Playing.Remove(tween);
        }

        private static void Update()
        {
            float deltaTime = Time.deltaTime;
            // Tweens created by callbacks during this update start on the next frame.
            foreach (Tween tween in Playing.ToArray())
            {
                if (tween.killed)
                {
                    continue;
                }

                if (tween.HasDestroyedTarget())
                {
                    tween.KillNow();
                    continue;
                }

                try
                {
                    tween.Advance(deltaTime);
                }
                catch (Exception exception)
                {
                    Debug.LogException(exception);
                    tween.KillNow();
                }
            }
        }

        internal static void Invoke(TweenCallback callback)
        {
            if (callback == null)
            {
                return;
            }

            try
            {
                callback();
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
            }
        }

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.InQuad:
                    return t * t;
                case Ease.OutExpo:
                    return t >= 1f ? 1f : 1f - MathF.Pow(2f, -10f * t);
                default:
                    return t * (2f - t);
            }
        }

        internal static float LerpFloat(float a, float b, float t)
        {
            return a + (b - a) * t;
        }

        internal static Vector3 LerpVector3(Vector3 a, Vector3 b, float t)
        {
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T value);
}
