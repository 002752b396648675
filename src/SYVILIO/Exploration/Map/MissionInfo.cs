using SYVILIO.Meta;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.Timeline;
using UnityEngine.UI;

namespace SYVILIO.Exploration.Map
{
    internal struct MissionInfo
    {
        public string mainText;
        public string subText;
        public SceneReference scene;

        /// <summary>
        /// Builds localization keys from a name and number. For example ("Guards", 2) gives
        /// "mission/name/Guards-2" and "mission/description/Guards-2". The scene is the build scene
        /// "Assets/Scenes/Combat/Guards-2.unity".
        /// </summary>
        public static MissionInfo From(string main, int number)
        {
            return new MissionInfo()
            {
                mainText = $"mission/name/{main}-{number}",
                subText = $"mission/description/{main}-{number}",
                scene = new SceneReference($"Assets/Scenes/Combat/{main}-{number}.unity"),
            };
        }
    }
}
