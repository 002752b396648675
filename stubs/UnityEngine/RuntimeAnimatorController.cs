// Stand-in for UnityEngine.RuntimeAnimatorController, AnimationClip and AnimationEvent (Unity engine): a plain list of named clips with a length and events, written from the game's callers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// The states an Animator can play. Each clip is a state (found by its name for Animator.Play) and
    /// is also started by a trigger (its name unless <see cref="AnimationClip.trigger"/> says
    /// otherwise), optionally only while some int parameters hold given values. The start program
    /// builds controllers with <see cref="AddClip"/>; every Animator using a controller shares it.
    /// </summary>
    public class RuntimeAnimatorController : Object
    {
        /// <summary>State played when an Animator using this controller is enabled; null = none.</summary>
        public string defaultState;

        [SerializeField]
        private List<AnimationClip> _clips = new List<AnimationClip>();

        /// <summary>Adds a clip (state) of the given length in seconds with its events.</summary>
        public AnimationClip AddClip(string name, float length, params AnimationEvent[] events)
        {
            AnimationClip clip = new AnimationClip();
            clip.name = name;
            clip.length = length;
            if (events != null)
            {
                foreach (AnimationEvent animationEvent in events)
                {
                    clip.AddEvent(animationEvent);
                }
            }

            _clips.Add(clip);
            return clip;
        }

        internal AnimationClip FindState(string stateName)
        {
            foreach (AnimationClip clip in _clips)
            {
                if (clip.name == stateName)
                {
                    return clip;
                }
            }

            return null;
        }

        internal AnimationClip FindTriggered(int triggerId, Func<int, int> getInteger)
        {
            foreach (AnimationClip clip in _clips)
            {
                if (Animator.StringToHash(clip.trigger ?? clip.name) != triggerId)
                {
                    continue;
                }

                bool conditionsHold = true;
                foreach (AnimationClip.Condition condition in clip.conditions)
                {
                    if (getInteger(Animator.StringToHash(condition.parameter)) != condition.value)
                    {
                        conditionsHold = false;
                        break;
                    }
                }

                if (conditionsHold)
                {
                    return clip;
                }
            }

            return null;
        }
    }

    /// <summary>
    /// One animation state: a name, a length in seconds and events fired as playback passes them.
    /// A looping clip wraps around; otherwise at its end the Animator goes to <see cref="next"/>, or
    /// holds the last frame when that is null.
    /// </summary>
    [Serializable]
    public class AnimationClip
    {
        [Serializable]
        public struct Condition
        {
            public string parameter;
            public int value;
        }

        public string name;
        public float length;
        public bool loop;
        public string next;

        /// <summary>Trigger that starts this clip; null = the clip's name.</summary>
        public string trigger;

        public List<Condition> conditions = new List<Condition>();

        [SerializeField]
        private List<AnimationEvent> _events = new List<AnimationEvent>();

        public void AddEvent(AnimationEvent evt)
        {
            // Kept sorted by time so playback fires them in order.
            int index = _events.Count;
            while (index > 0 && _events[index - 1].time > evt.time)
            {
                index--;
            }

            _events.Insert(index, evt);
        }

        /// <summary>The trigger starts this clip only while the int parameter has this value.</summary>
        public AnimationClip When(string intParameter, int value)
        {
            conditions.Add(new Condition { parameter = intParameter, value = value });
            return this;
        }

        internal List<AnimationEvent> EventList
        {
            get { return _events; }
        }
    }

    /// <summary>
    /// A call made when playback passes <see cref="time"/>: the method <see cref="functionName"/> on
    /// every MonoBehaviour of the Animator's GameObject, with no argument or with the string, int or
    /// float parameter that matches the method's single parameter.
    /// </summary>
    [Serializable]
    public class AnimationEvent
    {
        public float time;
        public string functionName;
        public string stringParameter;
        public int intParameter;
        public float floatParameter;

        public AnimationEvent()
        {
        }

        public AnimationEvent(float time, string functionName)
        {
            this.time = time;
            this.functionName = functionName;
        }
    }
}
