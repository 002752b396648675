// Stand-in for UnityEngine.Timeline.TrackAsset (Unity Timeline): a timeline track holding clips, written from the game's callers.
using System;
using System.Collections.Generic;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    public abstract class TrackAsset : PlayableAsset
    {
        [SerializeField]
        private List<TimelineClip> _clips = new List<TimelineClip>();

        public IEnumerable<TimelineClip> GetClips()
        {
            return _clips;
        }

        /// <summary>
        /// Adds a clip playing a new asset of type T, placed after the track's last clip; it lasts
        /// the asset's duration, or <paramref name="clipDuration"/> when the asset has no finite one.
        /// </summary>
        public TimelineClip CreateClip<T>(double clipDuration = 5.0) where T : PlayableAsset
        {
            T asset = ScriptableObject.CreateInstance<T>();
            double start = 0.0;
            foreach (TimelineClip existing in _clips)
            {
                start = Math.Max(start, existing.end);
            }

            double assetDuration = asset.duration;
            bool finite = !double.IsInfinity(assetDuration) && !double.IsNaN(assetDuration) && assetDuration > 0.0;
            TimelineClip clip = new TimelineClip(asset, start, finite ? assetDuration : clipDuration);
            _clips.Add(clip);
            return clip;
        }
    }
}
