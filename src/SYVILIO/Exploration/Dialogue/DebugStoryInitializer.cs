using UnityEngine;

using SYVILIO.Ink;
using SYVILIO.Meta;

namespace SYVILIO.Exploration.Dialogue
{
    /// <summary>
    /// A MonoBehaviour that starts a story when the scene was loaded directly.
    /// </summary>
    public class DebugStoryInitializer : MonoBehaviour, IGameSessionCallbacks
    {
        StoryUi storyUi;
        public TextAsset story;
        [InkKnot(nameof(story))]
        public string storyTag;


        /// <summary>
        /// Starts the configured knot only when this scene was opened directly rather than reached
        /// through play.
        /// </summary>
        public void Ready()
        {
            if (GameSessionManager.Instance.directSceneLoad)
            {
                StoryUi.Instance.SetPathString(storyTag);
            }
        }
    }
}
