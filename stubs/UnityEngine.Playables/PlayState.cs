// Stand-in for UnityEngine.Playables.PlayState (Unity engine): whether a PlayableDirector is playing, written from the game's callers.
namespace UnityEngine.Playables
{
    public enum PlayState
    {
        Paused = 0,
        Playing = 1,
    }
}
