/*
 * Finds a scene's build index from its bare name by going through the scenes in the build
 * settings.
 */
using SYVILIO.Exploration;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SYVILIO.Game
{
    public static class SYVILIOSceneUtility
    {
        public static int GetBuildIndexBySceneName(string sceneName)
        {
            int buildSceneCount = SceneManager.sceneCountInBuildSettings;
            for (int buildIndex = 0; buildIndex < buildSceneCount; buildIndex++)
            {
                string scenePath = SceneUtility.GetScenePathByBuildIndex(buildIndex);
                int slash = scenePath.LastIndexOf('/');
                int dot = scenePath.LastIndexOf('.');
                // The name is the part of the path between the last '/' and the last '.', so
                // "Assets/Scenes/Town.unity" matches "Town"; the match is exact and
                // case-sensitive, and the first match in build order is returned.
                if (scenePath.Substring(slash + 1, dot - slash -1).Equals(sceneName))
                {
                    return buildIndex;
                }
            }

            // -1 means no build scene has that name.
            return -1;
        }
    }
}
