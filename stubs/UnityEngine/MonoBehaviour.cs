// Stand-in for UnityEngine.MonoBehaviour and its coroutines (Unity engine), written from the game's callers.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        /// <summary>Runs the first step at once, then once per frame after Update when its wait is over.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                return null;
            }
            if (_gameObject == null || _destroyed || !_gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            CoroutineRunner.Start(co);
            return co;
        }

        /// <summary>
        /// Only the Coroutine-handle overload exists here. Unity can also stop a coroutine by its
        /// IEnumerator or by its method name, and it has a StartCoroutine overload that takes a
        /// string, which this stub lacks too.
        /// </summary>
        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine._owner == this)
            {
                routine.Stop();
            }
        }

        public void StopAllCoroutines() => CoroutineRunner.Stop(this, null);
    }

    public class YieldInstruction
    {
    }

    /// <summary>Handle returned by StartCoroutine; yielding it waits until that coroutine ends.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour _owner;
        internal readonly IEnumerator _root;
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal bool _done;
        // Wait state for the next step.
        private int _yieldFrame;
        private double _resumeTime = double.NegativeInfinity;
        private AsyncOperation _waitOp;
        private Coroutine _waitCo;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner;
            _root = routine;
            _stack.Push(routine);
        }

        internal void Stop() => _done = true;

        internal bool IsDue()
        {
            if (Time.frameCount <= _yieldFrame)
            {
                return false;
            }
            if (_waitOp != null && !_waitOp.isDone)
            {
                return false;
            }
            if (_waitCo != null && !_waitCo._done)
            {
                return false;
            }
            return Time.time >= _resumeTime;
        }

        /// <summary>Advances until the routine yields something to wait for, or ends.</summary>
        internal void Step()
        {
            _waitOp = null;
            _waitCo = null;
            _resumeTime = double.NegativeInfinity;
            while (!_done)
            {
                if (_owner == null || !_owner.gameObject.activeInHierarchy)
                {
                    _done = true;
                    return;
                }
                IEnumerator top = _stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (System.Exception ex)
                {
                    Debug.LogException(ex, _owner);
                    _done = true;
                    return;
                }
                if (!moved)
                {
                    _stack.Pop();
                    if (_stack.Count == 0)
                    {
                        _done = true;
                    }
                    continue;
                }
                _yieldFrame = Time.frameCount;
                switch (top.Current)
                {
                    case WaitForSeconds wait:
                        _resumeTime = Time.time + wait._seconds;
                        return;
                    case AsyncOperation op:
                        if (op.isDone)
                        {
                            continue;
                        }
                        _waitOp = op;
                        return;
                    case Coroutine co:
                        if (co._done)
                        {
                            continue;
                        }
                        _waitCo = co;
                        return;
                    case IEnumerator nested:
                        // Nested routines (and CustomYieldInstruction) run inside this coroutine.
                        _stack.Push(nested);
                        continue;
                    default:
                        // null and anything else: the next frame.
                        return;
                }
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;

        public WaitForSeconds(float seconds)
        {
            _seconds = seconds;
        }
    }

    /// <summary>Polled once per frame; the coroutine resumes when keepWaiting is false.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public virtual void Reset()
        {
        }
    }

    /// <summary>All running coroutines, stepped by the frame loop after Update.</summary>
    internal static class CoroutineRunner
    {
        private static readonly List<Coroutine> _running = new List<Coroutine>();

        internal static void Start(Coroutine co)
        {
            _running.Add(co);
            co.Step();
        }

        internal static void Tick()
        {
            // Repeated so a coroutine waiting on one that just ended resumes in the same frame; each steps once.
            bool stepped = true;
            while (stepped)
            {
                stepped = false;
                foreach (Coroutine co in _running.ToArray())
                {
                    if (!co._done && co.IsDue())
                    {
                        co.Step();
                        stepped = true;
                    }
                }
            }
            _running.RemoveAll(c => c._done);
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine co in _running)
            {
                if (co._owner == (object)owner && (routine == null || co._root == routine))
                {
                    co.Stop();
                }
            }
        }

        internal static void Clear() => _running.Clear();
    }
}
