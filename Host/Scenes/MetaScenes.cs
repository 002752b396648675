// The master scene "Main" (session manager, pools, cinematics, dialogue stage, backgrounds, console, story UI) and the
// empty scene "Empty" the story runs in; AddSessionManager for every content scene.
using System.Collections.Generic;
using SYVILIO.Console;
using SYVILIO.Exploration.Dialogue;
using SYVILIO.Meta;
using SYVILIO.Shared;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        public const string MainScenePath = "Assets/Scenes/Main.unity";
        public const string EmptyScenePath = "Assets/Scenes/Empty.unity";

        /// <summary>
        /// The game's GameSessionManager (with its SceneLoadHandler) in the scene being built, as every content
        /// scene holds one; returns its GameObject.
        /// </summary>
        public static GameObject AddSessionManager()
        {
            GameObject go = Build.Go("GameSessionManager");
            go.AddComponent<SceneLoadHandler>();
            Build.Add<GameSessionManager>(go,
                ("masterScene", new SceneReference(MainScenePath)),
                ("emptyScene", new SceneReference(EmptyScenePath)),
                ("debugPlayerData", Resources.Load<PlayerDataAsset>("DebugPlayerData")));
            return go;
        }

        static partial void RegisterMeta()
        {
            // Pools made on demand for each Poolable prefab are clones of this.
            Pool poolPrefab = Build.Prefab("Pool").AddComponent<Pool>();

            Build.Scene("Main", () =>
            {
                // The session manager comes first: BackgroundManager's Awake reaches its SceneLoadHandler.
                AddSessionManager();
                Build.Add<PoolManager>(Build.Go("PoolManager"), ("poolPrefab", poolPrefab));
                Build.Go("CinematicManager").AddComponent<CinematicManager>();
                Build.Go("QuitGameOnKeypress").AddComponent<QuitGameOnKeypress>();
                BuildDialogueStage();

                GameObject backgrounds = Build.Go("BackgroundManager");
                BackgroundManager backgroundManager = backgrounds.AddComponent<BackgroundManager>();
                var list = new List<BackgroundManager.Background>();
                foreach (string name in BackgroundNames)
                {
                    list.Add(new BackgroundManager.Background { name = name, scene = new SceneReference($"Assets/Scenes/{name}.unity") });
                }

                // The console comes before the story UI, so typed text goes to it while it is open.
                Transform consoleCanvas = Build.Canvas("ConsoleCanvas").transform;
                GameObject consoleGo = Build.Ui("DevConsole", consoleCanvas);
                DevConsole console = Build.Add<DevConsole>(consoleGo,
                    ("output", Build.Text(consoleGo.transform, "ConsoleOutput")),
                    ("input", Build.InputField(consoleGo.transform, "ConsoleInput")));
                Build.Add<DevConsoleOpener>(consoleCanvas.gameObject, ("console", console));

                Transform storyCanvas = Build.Canvas("StoryCanvas").transform;
                GameObject storyGo = Build.Ui("StoryUi", storyCanvas);
                StoryUi story = storyGo.AddComponent<StoryUi>();
                // The stage view stays active (its Start subscribes to the tags); its name plate sits in the panel.
                GameObject stageGo = Build.Ui("DialogueStageView", storyCanvas);
                stageGo.AddComponent<CanvasGroup>().alpha = 0f;
                GameObject panel = Build.Ui("Panel", storyCanvas);
                var choices = new List<ChoiceUi>();
                TextMeshProUGUI actorName = Build.Text(panel.transform, "ActorName");
                TextMeshProUGUI line = Build.Text(panel.transform, "Line");
                for (int i = 0; i < 3; i++)
                {
                    choices.Add(ChoiceSlot(panel.transform, $"Choice{i}"));
                }

                DialogueStageUI stageUi = Build.Add<DialogueStageUI>(stageGo,
                    ("actorNameText", actorName),
                    ("storyUi", story),
                    ("image", stageGo.AddComponent<RawImage>()));
                Build.Set(story, "story", Resources.Load<TextAsset>("Story"));
                Build.Set(story, "panel", panel);
                Build.Set(story, "text", line);
                Build.Set(story, "choices", choices);
                Build.Set(story, "stageUi", stageUi);
                Build.Set(backgroundManager, "storyUi", story);
                Build.Set(backgroundManager, "backgrounds", list);
                Build.Set(backgroundManager, "fadeOutDirector", Build.Director(backgrounds.transform, "FadeOut", 0.5));
                Build.Set(backgroundManager, "fadeInDirector", Build.Director(backgrounds.transform, "FadeIn", 0.5));
            });

            Build.Scene("Empty", () =>
            {
                AddSessionManager();
                Build.TopDownCamera(Vector3.zero, 5f);
                Build.Add<DebugStoryInitializer>(Build.Go("DebugStoryInitializer"),
                    ("story", Resources.Load<TextAsset>("Story")),
                    ("storyTag", "Opening"));
            });
        }

        // A choice slot: a button that is either a choice (its Label) or a text input (its Input field).
        static ChoiceUi ChoiceSlot(Transform parent, string name)
        {
            Button button = Build.Button(parent, name, "");
            button.gameObject.AddComponent<CanvasGroup>();
            Build.InputField(button.transform, "Input");
            return button.gameObject.AddComponent<ChoiceUi>();
        }
    }
}
