// Stand-in for UnityEngine.Playables.PlayableDirector (Unity engine): plays a PlayableAsset for its duration, fires a timeline's signals and raises played/stopped, written from the game's callers.
using System;
using System.Collections.Generic;
using UnityEngine.Timeline;

namespace UnityEngine.Playables
{
    /// <summary>
    /// Play puts it in the Playing state and raises <see cref="played"/>; each frame time advances
    /// by Time.deltaTime, and the signals of a TimelineAsset that it passes call their method (with
    /// their string argument) on this GameObject. When time reaches the asset's duration, or on
    /// Stop, or when the component is disabled, it goes back to Paused at time 0 and raises
    /// <see cref="stopped"/>. With playOnAwake it plays each time it is enabled. The asset is
    /// shared between clones; the settings are serialized fields, so Instantiate copies them.
    /// </summary>
    public class PlayableDirector : Behaviour
    {
        [SerializeField]
        private PlayableAsset _playableAsset;

        [SerializeField]
        private bool _playOnAwake = true;

        private bool _playing;
        private double _time;

        /// <summary>Counts Play calls, so a signal callback that restarts the director is noticed.</summary>
        private int _playCount;

        public event Action<PlayableDirector> played;

        public event Action<PlayableDirector> stopped;

        public PlayableAsset playableAsset
        {
            get { return _playableAsset; }
            set { _playableAsset = value; }
        }

        public bool playOnAwake
        {
            get { return _playOnAwake; }
            set { _playOnAwake = value; }
        }

        public PlayState state
        {
            get { return _playing ? PlayState.Playing : PlayState.Paused; }
        }

        public double time
        {
            get { return _time; }
        }

        public double duration
        {
            get { return _playableAsset != null ? _playableAsset.duration : 0.0; }
        }

        /// <summary>Starts from time 0; a director already playing goes on. Needs an asset.</summary>
        public void Play()
        {
            if (_playableAsset == null || _playing)
            {
                return;
            }

            _playing = true;
            _time = 0.0;
            _playCount++;
            played?.Invoke(this);
        }

        public void Stop()
        {
            if (!_playing)
            {
                return;
            }

            _playing = false;
            _time = 0.0;
            stopped?.Invoke(this);
        }

        private void OnEnable()
        {
            if (_playOnAwake)
            {
                Play();
            }
        }

        private void OnDisable()
        {
            Stop();
        }

        private void Update()
        {
            if (!_playing)
            {
                return;
            }

            double from = _time;
            double to = from + Time.deltaTime;
            double end = duration;
            bool reachesEnd = to >= end;
            if (!FireSignals(from, reachesEnd ? end : to, reachesEnd))
            {
                return;
            }

            if (reachesEnd)
            {
                Stop();
            }
            else
            {
                _time = to;
            }
        }

        /// <summary>
        /// Fires the signals with from &lt;= time &lt; end (time == end too at the end of the asset).
        /// Returns false when a callback stopped, restarted or destroyed the director.
        /// </summary>
        private bool FireSignals(double from, double end, bool includeEnd)
        {
            TimelineAsset timeline = _playableAsset as TimelineAsset;
            if (timeline == null)
            {
                return true;
            }

            int playCount = _playCount;
            List<TimelineSignal> signals = timeline.SignalList;
            for (int i = 0; i < signals.Count; i++)
            {
                TimelineSignal signal = signals[i];
                bool inRange = signal.time >= from && (signal.time < end || (includeEnd && signal.time <= end));
                if (!inRange)
                {
                    continue;
                }

                // The time reached so far is visible to the receiver.
                _time = signal.time;
                AnimationMessageSender.Send(gameObject, signal.method, signal.argument, 0, 0f);
                if (this == null || !_playing || _playCount != playCount)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
