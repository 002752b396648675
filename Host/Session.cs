// One run of the game driven by typed commands, as a player would: used by Program (standard input) and by the tests.
using System;
using System.Collections.Generic;
using System.Globalization;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Only Ended is per instance; the engine, the Show sections and CellToWorld are static, so
    /// every Start resets state that all sessions share.
    /// </summary>
    public class Session
    {
        public const string Help =
            "commands: mouse X Y | cell X Y | ground X Z | click [right] | scroll | key KeyCodeName | press Name |\n" +
            "          hover Name | unhover Name | type TEXT | wait SECONDS | show | quit";

        /// <summary>Frames run after each input command, so its effect is visible.</summary>
        public const int FramesAfterInput = 2;

        /// <summary>
        /// World point at the centre of combat cell (x, y). The combat scenes may replace it in their registration;
        /// it is set back to the default on every Start.
        /// </summary>
        public static Func<int, int, Vector3> CellToWorld = DefaultCellToWorld;

        /// <summary>
        /// Set by the quit command, or when EngineHost reports a quit request after Start or after
        /// a command in Do; only Start clears it.
        /// </summary>
        public bool Ended { get; private set; }

        public static Vector3 DefaultCellToWorld(int x, int y)
        {
            // Cell (x, y) maps to the centre of a unit square on the ground plane, with the cell's
            // y as world z: cell (2, 3) gives (2.5, 0, 3.5).
            return new Vector3(x + 0.5f, 0f, y + 0.5f);
        }

        /// <summary>Starts fresh: clears the engine, registers every scene and prefab, then plays the named scene.</summary>
        public void Start(string scene, int verbose = 0)
        {
            // Everything is cleared and CellToWorld is restored before Scenes.Register runs, so a
            // scene's registration can add Show sections or replace CellToWorld without losing
            // them.
            EngineHost.Reset();
            Build.Clear();
            Show.Clear();
            CellToWorld = DefaultCellToWorld;
            Logger.verbosity = verbose;
            Scenes.Register();
            // An unknown scene throws before Ended is reset or anything plays, and the message
            // lists the registered names.
            if (!Scenes.Exists(scene))
            {
                throw new ArgumentException($"no build scene named {scene}; scenes: {string.Join(", ", Scenes.Names())}");
            }

            Ended = false;
            EngineHost.Play(scene);
            // Scenes loaded by the first frame (the master scene on a direct open) start before the first command.
            EngineHost.RunFrames(FramesAfterInput);
            // A scene that asks to quit during these first frames leaves the session ended before
            // any command runs.
            Ended = EngineHost.QuitRequested;
        }

        /// <summary>Runs one typed command and returns its answer (may be empty).</summary>
        public string Do(string commandLine)
        {
            // Null counts as empty; blank lines and lines starting with # answer empty without
            // touching the engine.
            string line = (commandLine ?? "").Trim();
            if (line.Length == 0 || line.StartsWith('#'))
            {
                return "";
            }

            // Only the first space splits the line: "type hello world" gives the word "type" and
            // the rest "hello world", so TypeText gets the whole text.
            int space = line.IndexOf(' ');
            string word = space < 0 ? line : line.Substring(0, space);
            string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            string answer;
            // Any exception from a command, such as a missing or malformed number, becomes an
            // error answer instead of ending the run.
            try
            {
                answer = Run(word.ToLowerInvariant(), rest);
            }
            catch (Exception e)
            {
                answer = $"error: {e.GetType().Name}: {e.Message}";
            }

            // The note is added once, because Ended then stays true; after the quit command Ended
            // is already true, so no note is added.
            if (EngineHost.QuitRequested && !Ended)
            {
                Ended = true;
                answer += (answer.Length > 0 ? "\n" : "") + "(the game quit)";
            }

            return answer;
        }

        string Run(string word, string rest)
        {
            // Empty entries are dropped, so "mouse 10   20" reads 10 and 20.
            string[] args = rest.Length == 0 ? new string[0] : rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            switch (word)
            {
                case "mouse":
                    // The Number calls run first, so a missing argument throws before args[0] or
                    // args[1] is read for the answer.
                    return MoveMouse(new Vector3(Number(args, 0), Number(args, 1), 0f), $"mouse at ({args[0]}, {args[1]})");
                case "cell":
                    // Cell numbers are parsed as floats and cast to int, which truncates toward
                    // zero: "cell 2.7 -1.5" asks CellToWorld for (2, -1).
                    return MouseOverWorld(CellToWorld((int)Number(args, 0), (int)Number(args, 1)), $"cell ({args[0]}, {args[1]})");
                case "ground":
                    return MouseOverWorld(new Vector3(Number(args, 0), 0f, Number(args, 1)), $"ground ({args[0]}, {args[1]})");
                case "click":
                    // Only a rest of exactly "right" gives a right click (button 1); any other
                    // argument gives a left click (button 0).
                    bool right = rest == "right";
                    EngineHost.ClickMouse(right ? 1 : 0);
                    EngineHost.RunFrames(FramesAfterInput);
                    return right ? "right click" : "click";
                case "scroll":
                    // The unit placement state takes any scroll movement as "next".
                    EngineHost.Scroll(new Vector2(0f, 1f));
                    EngineHost.RunFrames(FramesAfterInput);
                    return "scrolled";
                case "key":
                    // Names parse case-insensitively; a numeric string also parses, but it passes
                    // only if it equals a defined KeyCode value.
                    if (!Enum.TryParse(rest, true, out KeyCode key) || !Enum.IsDefined(key))
                    {
                        return $"error: unknown key {rest}";
                    }
                    EngineHost.PressKey(key);
                    EngineHost.RunFrames(FramesAfterInput);
                    return $"key {key}";
                case "press":
                    return Press(rest);
                case "hover":
                    return Hover(rest, true);
                case "unhover":
                    return Hover(rest, false);
                case "type":
                    return TypeText(rest);
                case "wait":
                    // The answer prints the seconds in the invariant culture, so "wait 0.5"
                    // answers "waited 0.5 s".
                    float seconds = Number(args, 0);
                    EngineHost.RunSeconds(seconds);
                    return $"waited {seconds.ToString(CultureInfo.InvariantCulture)} s";
                case "show":
                    return Show.Screen();
                case "quit":
                    // quit only marks the session ended; the engine is not told.
                    Ended = true;
                    return "";
                case "help":
                    return Help;
                default:
                    return $"error: unknown command {word} (try help)";
            }
        }

        static float Number(string[] args, int index)
        {
            if (index >= args.Length)
            {
                throw new ArgumentException("missing number");
            }

            // The invariant culture makes '.' the decimal point; a non-number throws
            // FormatException, which Do turns into an error answer.
            return float.Parse(args[index], CultureInfo.InvariantCulture);
        }

        static string MoveMouse(Vector3 screen, string answer)
        {
            EngineHost.SetMousePosition(screen);
            EngineHost.RunFrames(FramesAfterInput);
            return answer;
        }

        static string MouseOverWorld(Vector3 world, string what)
        {
            Camera camera = Camera.main;
            if (camera == null)
            {
                return "error: no main camera";
            }

            // The world point becomes pixel coordinates; z, the depth from the camera, is dropped
            // before the mouse is set, and the answer rounds x and y to one decimal.
            Vector3 screen = camera.WorldToScreenPoint(world);
            screen.z = 0f;
            return MoveMouse(screen, $"mouse over {what} at screen ({screen.x:0.#}, {screen.y:0.#})");
        }

        string Press(string name)
        {
            // The checks run in order: an active object with an enabled Button, then visible by
            // Show.IsVisible, then interactable; only then is onClick invoked directly, with no
            // pointer events or raycast.
            Button button = FindActive<Button>(name);
            if (button == null)
            {
                return $"no active button named {name}";
            }

            if (!Show.IsVisible(button.gameObject))
            {
                return $"{name} is hidden";
            }

            if (!button.IsInteractable())
            {
                return $"{name} is not interactable";
            }

            button.onClick.Invoke();
            EngineHost.RunFrames(FramesAfterInput);
            return $"pressed {name}";
        }

        static string Hover(string name, bool enter)
        {
            GameObject target = null;
            // The first active object with that name in ActiveObjects order is used, even if it
            // has no handlers, and its visibility is not checked.
            foreach (GameObject go in ActiveObjects())
            {
                if (go.name == name)
                {
                    target = go;
                    break;
                }
            }

            if (target == null)
            {
                return $"no active object named {name}";
            }

            int handlers = 0;
            // One PointerEventData instance is passed to every handler on the object.
            var data = new PointerEventData();
            foreach (Component component in target.GetComponents<Component>())
            {
                // Disabled behaviours are skipped; components that are not Behaviours have no
                // enabled flag and are always tried.
                if (component is Behaviour behaviour && !behaviour.enabled)
                {
                    continue;
                }

                if (enter && component is IPointerEnterHandler enterHandler)
                {
                    enterHandler.OnPointerEnter(data);
                    handlers++;
                }
                else if (!enter && component is IPointerExitHandler exitHandler)
                {
                    exitHandler.OnPointerExit(data);
                    handlers++;
                }
            }

            EngineHost.RunFrames(FramesAfterInput);
            // A tooltip with one enter handler answers, for example, "hovered Tooltip (1
            // handler)".
            return $"{(enter ? "hovered" : "unhovered")} {name} ({handlers} handler{(handlers == 1 ? "" : "s")})";
        }

        string TypeText(string text)
        {
            // The first enabled input field in ActiveObjects order gets the text, and its
            // visibility is not checked; the text is set before onSubmit so listeners read the new
            // value.
            foreach (GameObject go in ActiveObjects())
            {
                TMP_InputField field = go.GetComponent<TMP_InputField>();
                if (field != null && field.enabled)
                {
                    field.text = text;
                    field.onSubmit.Invoke(text);
                    EngineHost.RunFrames(FramesAfterInput);
                    return $"typed into {go.name}";
                }
            }

            return "no active input field";
        }

        /// <summary>The first object active in hierarchy named name with an enabled component T, else null.</summary>
        public static T FindActive<T>(string name) where T : Behaviour
        {
            // Objects that share a name are tried in turn, so a match without an enabled T does
            // not stop the search.
            foreach (GameObject go in ActiveObjects())
            {
                if (go.name == name)
                {
                    T component = go.GetComponent<T>();
                    if (component != null && component.enabled)
                    {
                        return component;
                    }
                }
            }

            return null;
        }

        /// <summary>Every object active in hierarchy in the loaded scenes, depth first in hierarchy order.</summary>
        public static IEnumerable<GameObject> ActiveObjects()
        {
            var stack = new Stack<Transform>();
            // Roots are pushed in reverse so the first root pops first; children are pushed the
            // same way, which keeps hierarchy order.
            var roots = new List<GameObject>(EngineHost.LoadedRoots());
            for (int i = roots.Count - 1; i >= 0; i--)
            {
                stack.Push(roots[i].transform);
            }

            while (stack.Count > 0)
            {
                Transform t = stack.Pop();
                // Skipping an inactive object also skips its whole subtree, since its children are
                // never pushed; the null check covers a transform destroyed while the caller holds
                // the enumeration between yields.
                if (t == null || !t.gameObject.activeSelf)
                {
                    continue;
                }

                yield return t.gameObject;
                for (int i = t.childCount - 1; i >= 0; i--)
                {
                    stack.Push(t.GetChild(i));
                }
            }
        }
    }
}
