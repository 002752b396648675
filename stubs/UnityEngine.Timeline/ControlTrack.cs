// Stand-in for UnityEngine.Timeline.ControlTrack (Unity Timeline): a track of ControlPlayableAsset clips, written from the game's callers.
namespace UnityEngine.Timeline
{
    /// <summary>Holds the clips; the stand-in does not drive the objects they control.</summary>
    public class ControlTrack : TrackAsset
    {
    }
}
