// Stand-in for UnityEngine.Playables.PlayableBinding (Unity engine): one output of a PlayableAsset and the object (track) that produces it, written from the game's callers.
namespace UnityEngine.Playables
{
    public struct PlayableBinding
    {
        private readonly Object _sourceObject;

        internal PlayableBinding(Object sourceObject)
        {
            _sourceObject = sourceObject;
        }

        public Object sourceObject
        {
            get { return _sourceObject; }
        }
    }
}
