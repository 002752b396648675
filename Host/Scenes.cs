// The build settings: every scene and prefab of the game, registered in code by the domain files under Host/Scenes/.
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;

namespace Host
{
    /// <summary>
    /// Each domain implements its own partial method in its own file (Host/Scenes/CombatScenes.cs:
    /// <c>static partial class Scenes { static partial void RegisterCombat() { ... } }</c>) and registers there its
    /// prefabs (EngineHost.RegisterPrefab), scenes (Build.Scene), show sections (Show.AddSection) and, for combat, the
    /// cell resolver (Session.CellToWorld). Build index = registration order, in the order of the calls below.
    /// </summary>
    public static partial class Scenes
    {
        static partial void RegisterMenus();               // Title
        static partial void RegisterMeta();                // Master (session manager, pools, cinematics, story UI, console), Empty
        static partial void RegisterDialogue();            // dialogue stage, backgrounds and background scenes
        static partial void RegisterMap();                 // town map
        static partial void RegisterCombat();              // combat scenes, one per mission
        static partial void RegisterCombatEffects();       // ability effect prefabs
        static partial void RegisterPartyConfiguration();  // party configuration

        public static void Register()
        {
            RegisterMenus();
            RegisterMeta();
            RegisterDialogue();
            RegisterMap();
            RegisterCombat();
            RegisterCombatEffects();
            RegisterPartyConfiguration();
        }

        /// <summary>Scene names of the build settings, in build index order.</summary>
        public static List<string> Names()
        {
            var names = new List<string>();
            for (int i = 0; i < SceneManager.sceneCountInBuildSettings; i++)
            {
                names.Add(Path.GetFileNameWithoutExtension(SceneUtility.GetScenePathByBuildIndex(i)));
            }

            return names;
        }

        public static bool Exists(string nameOrPath)
        {
            return Names().Contains(Path.GetFileNameWithoutExtension(nameOrPath));
        }
    }
}
