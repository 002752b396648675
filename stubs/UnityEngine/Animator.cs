// Stand-in for UnityEngine.Animator and AnimatorControllerParameterType (Unity engine): plays the named clips of a plain RuntimeAnimatorController and fires their events, written from the game's callers.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType
    {
        Float = 1,
        Int = 3,
        Bool = 4,
        Trigger = 9,
    }

    /// <summary>
    /// Plays one clip (state) at a time. Play(state) jumps to the clip of that name; SetTrigger(name)
    /// starts the clip started by that trigger (see RuntimeAnimatorController). Each frame the clip
    /// advances by Time.deltaTime * speed and the events it passes call methods on this GameObject.
    /// Parameters are stored by their hash (StringToHash), so the string and int overloads meet.
    /// </summary>
    public class Animator : Behaviour
    {
        [SerializeField]
        private RuntimeAnimatorController _runtimeAnimatorController;

        [SerializeField]
        private float _speed = 1f;

        [SerializeField]
        private bool _applyRootMotion;

        private readonly Dictionary<int, float> _floats = new Dictionary<int, float>();
        private readonly Dictionary<int, int> _ints = new Dictionary<int, int>();
        private readonly Dictionary<int, bool> _bools = new Dictionary<int, bool>();
        private readonly List<int> _triggers = new List<int>();

        private AnimationClip _current;
        private float _clipTime;
        private bool _holdingEnd;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return _runtimeAnimatorController; }
            set
            {
                if (ReferenceEquals(_runtimeAnimatorController, value))
                {
                    return;
                }

                _runtimeAnimatorController = value;
                _current = null;
                if (isActiveAndEnabled)
                {
                    EnterDefaultState();
                }
            }
        }

        public float speed
        {
            get { return _speed; }
            set { _speed = value; }
        }

        public bool applyRootMotion
        {
            get { return _applyRootMotion; }
            set { _applyRootMotion = value; }
        }

        /// <summary>Stable 32-bit FNV-1a hash of the name; the same name always gives the same id.</summary>
        public static int StringToHash(string name)
        {
            unchecked
            {
                uint hash = 2166136261;
                foreach (char c in name ?? string.Empty)
                {
                    hash ^= c;
                    hash *= 16777619;
                }

                return (int)hash;
            }
        }

        /// <summary>Jumps to the state; an inactive or disabled Animator, or one without a controller, ignores it.</summary>
        public void Play(string stateName)
        {
            if (_runtimeAnimatorController == null || !isActiveAndEnabled)
            {
                return;
            }

            AnimationClip clip = _runtimeAnimatorController.FindState(stateName);
            if (clip == null)
            {
                Debug.LogWarning($"Animator.GotoState: State could not be found: {stateName}");
                return;
            }

            // As in Unity, Play without a normalized time does not restart the state already playing.
            if (clip == _current)
            {
                return;
            }

            StartClip(clip);
        }

        public void SetTrigger(string name)
        {
            SetTrigger(StringToHash(name));
        }

        public void SetTrigger(int id)
        {
            if (!_triggers.Contains(id))
            {
                _triggers.Add(id);
            }

            if (isActiveAndEnabled)
            {
                TryConsumeTrigger(id);
            }
        }

        public void SetInteger(int id, int value)
        {
            _ints[id] = value;
        }

        public int GetInteger(int id)
        {
            return _ints.TryGetValue(id, out int value) ? value : 0;
        }

        public void SetBool(string name, bool value)
        {
            _bools[StringToHash(name)] = value;
        }

        public void SetFloat(string name, float value)
        {
            _floats[StringToHash(name)] = value;
        }

        private void OnEnable()
        {
            if (_current == null)
            {
                EnterDefaultState();
            }
        }

        private void OnDisable()
        {
            // Unity rebinds a disabled Animator: it starts again from the default state.
            _current = null;
        }

        private void Update()
        {
            if (_runtimeAnimatorController == null)
            {
                return;
            }

            // A trigger that matched no clip when set stays set and is tried again each frame.
            for (int i = 0; i < _triggers.Count; i++)
            {
                int count = _triggers.Count;
                TryConsumeTrigger(_triggers[i]);
                if (_triggers.Count < count)
                {
                    i--;
                }
            }

            if (_current != null)
            {
                Advance(Time.deltaTime * _speed);
            }
        }

        private void EnterDefaultState()
        {
            if (_runtimeAnimatorController == null || string.IsNullOrEmpty(_runtimeAnimatorController.defaultState))
            {
                return;
            }

            AnimationClip clip = _runtimeAnimatorController.FindState(_runtimeAnimatorController.defaultState);
            if (clip != null)
            {
                StartClip(clip);
            }
        }

        private void TryConsumeTrigger(int id)
        {
            if (_runtimeAnimatorController == null)
            {
                return;
            }

            AnimationClip clip = _runtimeAnimatorController.FindTriggered(id, GetInteger);
            if (clip != null)
            {
                _triggers.Remove(id);
                StartClip(clip);
            }
        }

        private void StartClip(AnimationClip clip)
        {
            _current = clip;
            _clipTime = 0f;
            _holdingEnd = false;
        }

        private void Advance(float delta)
        {
            AnimationClip clip = _current;
            if (delta <= 0f || _holdingEnd || clip == null)
            {
                return;
            }

            float from = _clipTime;
            float to = from + delta;
            while (true)
            {
                bool reachesEnd = to >= clip.length;
                float end = reachesEnd ? clip.length : to;
                if (!FireEvents(clip, from, end, reachesEnd))
                {
                    // An event changed the state (or destroyed this Animator); the old clip is done.
                    return;
                }

                if (!reachesEnd)
                {
                    _clipTime = to;
                    return;
                }

                if (clip.loop && clip.length > 0f)
                {
                    to -= clip.length;
                    from = 0f;
                    _clipTime = 0f;
                    continue;
                }

                _clipTime = clip.length;
                _holdingEnd = true;
                AnimationClip next = string.IsNullOrEmpty(clip.next) ? null : _runtimeAnimatorController.FindState(clip.next);
                if (next != null)
                {
                    StartClip(next);
                    if (clip.length > 0f)
                    {
                        Advance(to - clip.length);
                    }
                }

                return;
            }
        }

        /// <summary>
        /// Fires the events with from &lt;= time &lt; end (time == end too when the clip ends there).
        /// Returns false when a callback changed the current clip or destroyed this Animator.
        /// </summary>
        private bool FireEvents(AnimationClip clip, float from, float end, bool includeEnd)
        {
            List<AnimationEvent> events = clip.EventList;
            for (int i = 0; i < events.Count; i++)
            {
                AnimationEvent evt = events[i];
                bool inRange = evt.time >= from && (evt.time < end || (includeEnd && evt.time <= end));
                if (!inRange)
                {
                    continue;
                }

                int receivers = AnimationMessageSender.Send(gameObject, evt.functionName, evt.stringParameter, evt.intParameter, evt.floatParameter);
                if (receivers == 0)
                {
                    Debug.LogError($"AnimationEvent '{evt.functionName}' on animation '{clip.name}' has no receiver on '{gameObject.name}'.");
                }

                if (this == null || _current != clip)
                {
                    return false;
                }
            }

            return true;
        }
    }

    /// <summary>
    /// Calls a method by name on every MonoBehaviour of a GameObject, the way animation events and
    /// timeline signals reach their receivers: private methods too, with no argument or the string,
    /// int or float that matches the method's one parameter. Exceptions are logged, as in Unity.
    /// </summary>
    internal static class AnimationMessageSender
    {
        private static readonly Dictionary<(Type, string), MethodInfo> Methods = new Dictionary<(Type, string), MethodInfo>();

        internal static int Send(GameObject target, string functionName, string stringArgument, int intArgument, float floatArgument)
        {
            if (target == null || string.IsNullOrEmpty(functionName))
            {
                return 0;
            }

            int receivers = 0;
            foreach (MonoBehaviour behaviour in target.GetComponents<MonoBehaviour>())
            {
                if (behaviour == null)
                {
                    continue;
                }

                MethodInfo method = Find(behaviour.GetType(), functionName);
                if (method == null)
                {
                    continue;
                }

                receivers++;
                object[] arguments;
                System.Reflection.ParameterInfo[] parameters = method.GetParameters();
                if (parameters.Length == 0)
                {
                    arguments = Array.Empty<object>();
                }
                else if (parameters[0].ParameterType == typeof(string))
                {
                    arguments = new object[] { stringArgument };
                }
                else if (parameters[0].ParameterType == typeof(int))
                {
                    arguments = new object[] { intArgument };
                }
                else
                {
                    arguments = new object[] { floatArgument };
                }

                try
                {
                    method.Invoke(behaviour, arguments);
                }
                catch (TargetInvocationException exception)
                {
                    Debug.LogException(exception.InnerException ?? exception);
                }
            }

            return receivers;
        }

        private static MethodInfo Find(Type type, string name)
        {
            lock (Methods)
            {
                if (Methods.TryGetValue((type, name), out MethodInfo cached))
                {
                    return cached;
                }
            }

            MethodInfo found = null;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type current = type; current != null && found == null; current = current.BaseType)
            {
                foreach (MethodInfo method in current.GetMethods(flags))
                {
                    if (method.Name != name || method.IsGenericMethodDefinition)
                    {
                        continue;
                    }

                    System.Reflection.ParameterInfo[] parameters = method.GetParameters();
                    if (parameters.Length == 0)
                    {
                        found = method;
                        break;
                    }

                    Type parameterType = parameters[0].ParameterType;
                    if (parameters.Length == 1 && (parameterType == typeof(string) || parameterType == typeof(int) || parameterType == typeof(float)))
                    {
                        found = method;
                        break;
                    }
                }
            }

            lock (Methods)
            {
                Methods[(type, name)] = found;
            }

            return found;
        }
    }
}
