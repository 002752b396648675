// Stand-in for UnityEngine.Timeline.TimelineClip (Unity Timeline): a span of a track that plays an asset, written from the game's callers.
using System;

namespace UnityEngine.Timeline
{
    [Serializable]
    public class TimelineClip
    {
        [SerializeField]
        private Object _asset;

        [SerializeField]
        private double _start;

        [SerializeField]
        private double _duration;

        public TimelineClip()
        {
        }

        internal TimelineClip(Object asset, double start, double duration)
        {
            _asset = asset;
            _start = start;
            _duration = duration;
        }

        public Object asset
        {
            get { return _asset; }
        }

        public double end
        {
            get { return _start + _duration; }
        }
    }
}
