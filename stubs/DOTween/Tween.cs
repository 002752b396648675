// Stand-in for DG.Tweening.Tween, Tweener and Sequence (DOTween package): tweens that move through time, apply eased values and run their callbacks, written from the game's callers.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// A tween waits out its delay, captures its start value when it first runs, then moves its
    /// position from 0 to duration. Reaching the end fires OnComplete once and, for a root tween,
    /// kills it. A tween nested in a sequence is moved by the sequence only.
    /// </summary>
    public abstract class Tween
    {
        internal float delay;
        internal float duration;
        internal float position;
        internal Ease ease = Ease.OutQuad;
        internal object target;
        internal TweenCallback onComplete;
        internal Sequence parent;
        internal bool started;
        internal bool completed;
        internal bool killed;
        private float _delayElapsed;

        internal Tween(float duration, object target)
        {
            this.duration = Math.Max(0f, duration);
            this.target = target;
            DOTween.Add(this);
        }

        /// <summary>Root update: the delay first, then the body.</summary>
        internal void Advance(float deltaTime)
        {
            if (_delayElapsed < delay)
            {
                _delayElapsed += deltaTime;
                if (_delayElapsed < delay)
                {
                    return;
                }

                deltaTime = _delayElapsed - delay;
            }

            Goto(position + deltaTime);
        }

        /// <summary>Moves to a body position (clamped to the end) and completes there.</summary>
        internal void Goto(float to)
        {
            if (!started)
            {
                started = true;
                Startup();
            }

            position = Math.Min(Math.Max(to, 0f), duration);
            Render(position);
            if (!killed && position >= duration)
            {
                Finish();
            }
        }

        internal void Finish()
        {
            if (completed)
            {
                return;
            }

            completed = true;
            if (parent == null)
            {
                killed = true;
                DOTween.Remove(this);
            }

            DOTween.Invoke(onComplete);
        }

        /// <summary>Jumps to the end: start values, sequence callbacks and OnComplete all run.</summary>
        internal void CompleteNow()
        {
            if (killed || completed || parent != null)
            {
                return;
            }

            Goto(duration);
        }

        internal void KillNow()
        {
            if (parent != null)
            {
                return;
            }

            MarkKilled();
            DOTween.Remove(this);
        }

        internal virtual void MarkKilled()
        {
            killed = true;
        }

        internal virtual bool HasDestroyedTarget()
        {
            return target is UnityEngine.Object unityObject && unityObject == null;
        }

        internal abstract void Startup();

        internal abstract void Render(float bodyPosition);
    }

    public abstract class Tweener : Tween
    {
        internal Tweener(float duration, object target)
            : base(duration, target)
        {
        }

        internal override void Render(float bodyPosition)
        {
            if (HasDestroyedTarget())
            {
                return;
            }

            float t = duration > 0f ? bodyPosition / duration : 1f;
            Apply(DOTween.Evaluate(ease, t));
        }

        /// <summary>Sets the animated value for an eased progress in [0, 1].</summary>
        internal abstract void Apply(float easedProgress);
    }

    /// <summary>From the getter's value at startup to a fixed end value.</summary>
    internal sealed class ValueTweener<T> : Tweener
    {
        private readonly Func<T> _getter;
        private readonly Action<T> _setter;
        private readonly T _endValue;
        private readonly Func<T, T, float, T> _lerp;
        private T _startValue;

        internal ValueTweener(object target, Func<T> getter, Action<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
            : base(duration, target)
        {
            _getter = getter;
            _setter = setter;
            _endValue = endValue;
            _lerp = lerp;
        }

        internal override void Startup()
        {
            if (!HasDestroyedTarget())
            {
                _startValue = _getter();
            }
        }

        internal override void Apply(float easedProgress)
        {
            _setter(_lerp(_startValue, _endValue, easedProgress));
        }
    }

    /// <summary>
    /// Jumps between random offsets around the start value (vibrato jumps a second, each roughly
    /// opposite the last, spread by randomness degrees), shrinking to nothing when fadeOut is set;
    /// it always ends exactly at the start value.
    /// </summary>
    internal sealed class ShakeTweener : Tweener
    {
        private readonly Func<Vector3> _getter;
        private readonly Action<Vector3> _setter;
        private readonly float _strength;
        private readonly int _vibrato;
        private readonly float _randomness;
        private readonly bool _fadeOut;
        private readonly bool _planar;
        private Vector3 _origin;
        private Vector3[] _points;

        internal ShakeTweener(object target, Func<Vector3> getter, Action<Vector3> setter, float duration, float strength, int vibrato, float randomness, bool fadeOut, bool planar)
            : base(duration, target)
        {
            _getter = getter;
            _setter = setter;
            _strength = strength;
            _vibrato = vibrato;
            _randomness = randomness;
            _fadeOut = fadeOut;
            _planar = planar;
            ease = Ease.Linear;
        }

        internal override void Startup()
        {
            if (!HasDestroyedTarget())
            {
                _origin = _getter();
            }

            int count = Math.Max(2, (int)Math.Round(_vibrato * duration));
            _points = new Vector3[count + 1];
            System.Random random = DOTween.ShakeRandom;
            double angle = random.NextDouble() * 360.0;
            double elevation = 0.0;
            for (int i = 0; i < count; i++)
            {
                if (i > 0)
                {
                    angle += 180.0 + (random.NextDouble() * 2.0 - 1.0) * _randomness;
                }

                if (!_planar)
                {
                    elevation = (random.NextDouble() * 2.0 - 1.0) * Math.Min(90.0, _randomness);
                }

                float size = _strength * (_fadeOut ? 1f - (float)i / count : 1f);
                double radians = angle * Math.PI / 180.0;
                double tilt = elevation * Math.PI / 180.0;
                _points[i] = new Vector3(
                    (float)(Math.Cos(radians) * Math.Cos(tilt)) * size,
                    (float)(Math.Sin(radians) * Math.Cos(tilt)) * size,
                    (float)Math.Sin(tilt) * size);
            }

            _points[count] = Vector3.zero;
        }

        internal override void Apply(float easedProgress)
        {
            int segments = _points.Length - 1;
            float scaled = Math.Min(Math.Max(easedProgress, 0f), 1f) * segments;
            int index = Math.Min((int)scaled, segments - 1);
            Vector3 offset = DOTween.LerpVector3(_points[index], _points[index + 1], scaled - index);
            _setter(new Vector3(_origin.x + offset.x, _origin.y + offset.y, _origin.z + offset.z));
        }
    }

    /// <summary>
    /// Nested tweens and callbacks placed on one timeline. Append goes after everything so far, Join
    /// starts with the item added last, AppendCallback runs at the current end. The sequence owns
    /// its nested tweens: they play only as it moves and die with it.
    /// </summary>
    public sealed class Sequence : Tween
    {
        private sealed class Item
        {
            public float time;
            public Tween tween;
            public TweenCallback callback;
            public bool fired;
        }

        private readonly List<Item> _items = new List<Item>();
        private float _lastStart;

        internal Sequence()
            : base(0f, null)
        {
            ease = Ease.Linear;
        }

        internal void AddTween(float time, Tween tween)
        {
            if (tween == null || tween.parent != null || tween.started || tween.killed)
            {
                Debug.LogWarning("DOTween: a tween that is nested, started or killed cannot be added to a Sequence");
                return;
            }

            DOTween.Remove(tween);
            tween.parent = this;
            Insert(new Item { time = time, tween = tween });
            duration = Math.Max(duration, time + tween.delay + tween.duration);
        }

        internal void AddCallback(float time, TweenCallback callback)
        {
            Insert(new Item { time = time, callback = callback });
            duration = Math.Max(duration, time);
        }

        internal float LastStart
        {
            get { return _lastStart; }
        }

        private void Insert(Item item)
        {
            _lastStart = item.time;
            // Kept in time order; items at one time keep the order they were added in.
            int index = _items.Count;
            while (index > 0 && _items[index - 1].time > item.time)
            {
                index--;
            }

            _items.Insert(index, item);
        }

        internal override void Startup()
        {
        }

        internal override void Render(float bodyPosition)
        {
            for (int i = 0; i < _items.Count && !killed; i++)
            {
                Item item = _items[i];
                if (item.callback != null)
                {
                    if (!item.fired && bodyPosition >= item.time)
                    {
                        item.fired = true;
                        DOTween.Invoke(item.callback);
                    }

                    continue;
                }

                Tween tween = item.tween;
                float local = bodyPosition - item.time - tween.delay;
                if (tween.completed || tween.killed || local < 0f)
                {
                    continue;
                }

                tween.Goto(local);
            }
        }

        internal override void MarkKilled()
        {
            killed = true;
            foreach (Item item in _items)
            {
                if (item.tween != null)
                {
                    item.tween.MarkKilled();
                }
            }
        }

        internal override bool HasDestroyedTarget()
        {
            foreach (Item item in _items)
            {
                if (item.tween != null && !item.tween.completed && item.tween.HasDestroyedTarget())
                {
                    return true;
                }
            }

            return false;
        }
    }
}
