// Stand-in for UnityEngine.Timeline.TimelineAsset (Unity Timeline): tracks of clips plus signals (time -> method name and string argument), written from the game's callers and the start program's needs.
using System;
using System.Collections.Generic;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    /// <summary>
    /// A timeline a PlayableDirector plays. Its duration is <see cref="fixedDuration"/> when that is
    /// positive, else the end of its last clip or signal. Signals stand in for Unity's signal
    /// emitters and receivers: when the director passes one, the named method is called with the
    /// string argument on the director's GameObject (e.g. EmitAnimationEvent("damage")).
    /// </summary>
    public class TimelineAsset : PlayableAsset
    {
        [SerializeField]
        private double _fixedDuration;

        [SerializeField]
        private List<TrackAsset> _tracks = new List<TrackAsset>();

        [SerializeField]
        private List<TimelineSignal> _signals = new List<TimelineSignal>();

        public double fixedDuration
        {
            get { return _fixedDuration; }
            set { _fixedDuration = value; }
        }

        public override double duration
        {
            get
            {
                if (_fixedDuration > 0.0)
                {
                    return _fixedDuration;
                }

                double end = 0.0;
                foreach (TrackAsset track in _tracks)
                {
                    foreach (TimelineClip clip in track.GetClips())
                    {
                        end = Math.Max(end, clip.end);
                    }
                }

                foreach (TimelineSignal signal in _signals)
                {
                    end = Math.Max(end, signal.time);
                }

                return end;
            }
        }

        public override IEnumerable<PlayableBinding> outputs
        {
            get
            {
                foreach (TrackAsset track in _tracks)
                {
                    yield return new PlayableBinding(track);
                }
            }
        }

        public T CreateTrack<T>(string name = null) where T : TrackAsset
        {
            T track = ScriptableObject.CreateInstance<T>();
            track.name = name ?? typeof(T).Name;
            _tracks.Add(track);
            return track;
        }

        /// <summary>Adds a signal: at <paramref name="time"/> seconds, call <paramref name="method"/>(argument).</summary>
        public void AddSignal(double time, string method, string argument = null)
        {
            TimelineSignal signal = new TimelineSignal { time = time, method = method, argument = argument };
            int index = _signals.Count;
            while (index > 0 && _signals[index - 1].time > time)
            {
                index--;
            }

            _signals.Insert(index, signal);
        }

        internal List<TimelineSignal> SignalList
        {
            get { return _signals; }
        }
    }

    /// <summary>A call made when a director passes <see cref="time"/> (seconds).</summary>
    [Serializable]
    public class TimelineSignal
    {
        public double time;
        public string method;
        public string argument;
    }
}
