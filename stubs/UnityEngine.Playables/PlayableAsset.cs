// Stand-in for UnityEngine.Playables.PlayableAsset (Unity engine): an asset a PlayableDirector can play, with a duration and output bindings, written from the game's callers.
using System.Collections.Generic;

namespace UnityEngine.Playables
{
    public abstract class PlayableAsset : ScriptableObject
    {
        /// <summary>Length in seconds; an asset without a natural end lasts forever.</summary>
        public virtual double duration
        {
            get { return double.PositiveInfinity; }
        }

        /// <summary>One binding per output (for a timeline: per track).</summary>
        public virtual IEnumerable<PlayableBinding> outputs
        {
            get { yield break; }
        }
    }
}
