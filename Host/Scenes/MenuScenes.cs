// The title scene: the start button loads the master scene and begins a new game at the opening knot.
using SYVILIO.Menus;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        static partial void RegisterMenus()
        {
            Build.Scene("Title", () =>
            {
                Build.TopDownCamera(Vector3.zero, 5f);
                Transform canvas = Build.Canvas().transform;
                Build.Text(canvas, "Heading", "SYVILIO");
                Button start = Build.Button(canvas, "StartButton", "New Game");
                Build.Add<TitleScreenUI>(canvas.gameObject,
                    ("story", Resources.Load<TextAsset>("Story")),
                    ("initialStoryPath", "Opening"),
                    ("mainScene", new SceneReference(MainScenePath)),
                    ("startButton", start));
            });
        }
    }
}
