// Stand-in for UnityEngine.Timeline.ControlPlayableAsset (Unity Timeline): a control clip's asset, carrying the particle random seed, written from the game's callers.
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    public class ControlPlayableAsset : PlayableAsset
    {
        public uint particleRandomSeed;
    }
}
