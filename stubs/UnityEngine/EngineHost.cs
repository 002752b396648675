// Stand-in for the Unity engine's player loop (no Unity counterpart): the host-facing API that runs frames, scenes and input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal sealed class BuildScene
        {
            internal string path;
            internal Action build;
        }

        /// <summary>
        /// Each frame advances game time by exactly this 1/60 s, unlike Unity, where the step
        /// depends on how long the real frame took.
        /// </summary>
        internal const float FrameDeltaTime = 1f / 60f;

        internal static readonly List<BuildScene> _buildScenes = new List<BuildScene>();
        internal static readonly Dictionary<string, Object> _prefabs = new Dictionary<string, Object>();
        private static readonly List<GameObject> _prefabAssets = new List<GameObject>();
        private static readonly List<Object> _pendingDestroy = new List<Object>();
        private static List<(MethodInfo method, RuntimeInitializeLoadType when)> _initializers;
        private static bool _initialized;
        internal static int _activationSuspended;

        /// <summary>Raised every frame after Update and coroutines, before LateUpdate.</summary>
        public static event Action FrameTick;

        /// <summary>Set by Application.Quit().</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Folder of the JSON/text resources; default "Resources" beside the running assembly.</summary>
        public static string ResourcesRoot { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>Destroys everything and clears scenes, prefabs, time, input and the resource cache.</summary>
        public static void Reset()
        {
            foreach (GameObject root in LoadedRoots().ToArray())
            {
                DestroyNow(root);
            }
            foreach (GameObject asset in _prefabAssets)
            {
                DestroyNow(asset);
            }
            foreach (Object asset in _prefabs.Values.ToArray())
            {
                DestroyNow(asset);
            }
            Resources.ClearCache();
            _prefabAssets.Clear();
            _prefabs.Clear();
            _buildScenes.Clear();
            _pendingDestroy.Clear();
            _activationSuspended = 0;
            _initialized = false;
            CoroutineRunner.Clear();
            DG.Tweening.DOTween.Clear();
            SceneManager.Reset();
            Time.Reset();
            Input.Reset();
            Shader.Reset();
            // The generator gets the fixed seed 0, so runs after Reset draw the same numbers;
            // Unity seeds it with a different value at each start.
            Random.InitState(0);
            QuitRequested = false;
        }

        /// <summary>Appends a scene to the build list; build runs while that scene is being loaded.</summary>
        public static void RegisterScene(string path, Action build)
        {
            _buildScenes.Add(new BuildScene { path = path, build = build });
        }

        /// <summary>Resources.Load(path) returns this asset (or its component).</summary>
        public static void RegisterPrefab(string resourcesPath, Object asset)
        {
            _prefabs[resourcesPath] = asset;
        }

        /// <summary>A prefab asset: in no scene, never gets messages, not found by Find*.</summary>
        public static GameObject CreatePrefab(string name, Transform parent = null)
        {
            GameObject go = GameObject.CreateDetached(name);
            go._isAsset = true;
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            else
            {
                _prefabAssets.Add(go);
            }
            return go;
        }

        /// <summary>Loads that build scene alone, as the Play button does, then runs one frame.</summary>
        public static void Play(string sceneNameOrPath)
        {
            int index = BuildIndexOf(sceneNameOrPath);
            if (index < 0)
            {
                throw new ArgumentException($"No registered scene '{sceneNameOrPath}'.");
            }
            // Initializers run only on the first Play after start-up or Reset, as Unity runs them
            // once per session; later Play calls only load the scene and run a frame.
            bool first = !_initialized;
            _initialized = true;
            if (first)
            {
                RunInitializers(false);
            }
            SceneManager.LoadNow(index, LoadSceneMode.Single);
            if (first)
            {
                RunInitializers(true);
            }
            RunFrame();
        }

        internal static int BuildIndexOf(string sceneNameOrPath)
        {
            int index = SceneUtility.GetBuildIndexByScenePath(sceneNameOrPath);
            if (index >= 0)
            {
                return index;
            }
            return _buildScenes.FindIndex(s =>
                string.Equals(Path.GetFileNameWithoutExtension(s.path), sceneNameOrPath, StringComparison.OrdinalIgnoreCase));
        }

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++)
            {
                RunFrame();
            }
        }

        public static void RunSeconds(float seconds) => RunFrames((int)Math.Ceiling(seconds / FrameDeltaTime - 1e-4));

        /// <summary>
        /// One frame: time, input, Start, FixedUpdate, Update, coroutines, FrameTick, LateUpdate, then end of frame
        /// (pending Destroy, scene loads/unloads, one-frame input cleared).
        /// </summary>
        public static void RunFrame()
        {
            Time.Advance(FrameDeltaTime);
            Input.BeginFrame();
            RunStarts();
            // Components added after this point have not started, so they get no update this frame anyway.
            List<Component> live = LiveComponents();
            while (Time.NextFixedStep())
            {
                Time._inFixedStep = true;
                try
                {
                    Broadcast(live, "FixedUpdate");
                }
                finally
                {
                    Time._inFixedStep = false;
                }
            }
            Broadcast(live, "Update");
            CoroutineRunner.Tick();
            try
            {
                FrameTick?.Invoke();
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
            Broadcast(live, "LateUpdate");
            ProcessDestroys();
            SceneManager.ProcessPending();
            ProcessDestroys();
            Input.EndFrame();
        }

        private static void RunStarts()
        {
            // Objects made by a Start also start in this frame.
            for (int pass = 0; pass < 16; pass++)
            {
                bool any = false;
                foreach (Component c in LiveComponents())
                {
                    if (!c._started && c._enabledCalled && !c._destroyed)
                    {
                        c._started = true;
                        any = true;
                        Messages.Send(c, "Start");
                    }
                }
                if (!any)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Components get each message in the order LiveComponents lists them, depth first through
        /// each loaded scene's hierarchy and then DontDestroyOnLoad; Unity fixes no such order
        /// between scripts unless an execution order is set.
        /// </summary>
        private static void Broadcast(List<Component> live, string message)
        {
            foreach (Component c in live)
            {
                if (c._started && c._enabledCalled && !c._destroyed && Messages.Has(c, message))
                {
                    Messages.Send(c, message);
                }
            }
        }

        private static List<Component> LiveComponents()
        {
            var list = new List<Component>();
            foreach (GameObject go in AllSceneObjects())
            {
                for (int i = 1; i < go._components.Count; i++)
                {
                    list.Add(go._components[i]);
                }
            }
            return list;
        }

        /// <summary>Every GameObject of the loaded scenes and DontDestroyOnLoad, depth-first in hierarchy order.</summary>
        internal static IEnumerable<GameObject> AllSceneObjects()
        {
            var stack = new Stack<GameObject>();
            foreach (GameObject root in LoadedRoots().Reverse())
            {
                stack.Push(root);
            }
            while (stack.Count > 0)
            {
                GameObject go = stack.Pop();
                yield return go;
                List<Transform> children = go.transform._children;
                for (int i = children.Count - 1; i >= 0; i--)
                {
                    stack.Push(children[i]._gameObject);
                }
            }
        }

        /// <summary>Root objects of all loaded scenes, then of DontDestroyOnLoad, in order.</summary>
        public static IEnumerable<GameObject> LoadedRoots()
        {
            var roots = new List<GameObject>();
            foreach (SceneData s in SceneManager._loaded)
            {
                roots.AddRange(s.roots);
            }
            if (SceneManager._dontDestroyOnLoad != null)
            {
                roots.AddRange(SceneManager._dontDestroyOnLoad.roots);
            }
            return roots;
        }

        public static void SetMousePosition(Vector3 screen) => Input.mousePosition = screen;
        public static void ClickMouse(int button) => Input.QueueClick(button);
        public static void PressKey(KeyCode key) => Input.QueueKey(key);
        public static void Scroll(Vector2 delta) => Input.QueueScroll(delta);

        /// <summary>Sets a field of any access, looked up through the base types; numbers and enums are converted.</summary>
        public static void SetField(object target, string fieldName, object value)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(fieldName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    ?? t.GetField($"<{fieldName}>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (f != null)
                {
                    f.SetValue(target, Convert(value, f.FieldType));
                    return;
                }
            }
            throw new ArgumentException($"{target.GetType().Name} has no field '{fieldName}'.");
        }

        private static object Convert(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
            {
                return value;
            }
            if (type.IsEnum)
            {
                return value is string s ? Enum.Parse(type, s, true) : Enum.ToObject(type, value);
            }
            if (value is IConvertible && (type.IsPrimitive || type == typeof(string)))
            {
                return System.Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
            }
            return value;
        }

        internal static void PlaceNewRoot(GameObject go)
        {
            SceneData scene = SceneManager.TargetScene();
            go._scene = scene;
            scene.roots.Add(go);
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?._gameObject;
            if (go == null || go.transform._parent != null || go.Root._isAsset)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go._scene?.roots.Remove(go);
            go._scene = SceneManager.DontDestroyOnLoadScene;
            go._scene.roots.Add(go);
        }

        internal static void DestroyLater(Object obj)
        {
            if (obj == null || _pendingDestroy.Contains(obj))
            {
                return;
            }
            _pendingDestroy.Add(obj);
        }

        private static void ProcessDestroys()
        {
            while (_pendingDestroy.Count > 0)
            {
                Object[] batch = _pendingDestroy.ToArray();
                _pendingDestroy.Clear();
                foreach (Object o in batch)
                {
                    DestroyNow(o);
                }
            }
        }

        /// <summary>OnDisable then OnDestroy (only for awoken components), children included; then the object is null.</summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            switch (obj)
            {
                case GameObject go:
                    DestroyGameObject(go);
                    break;
                case Transform t:
                    Debug.LogError($"Destroying the Transform of '{t.name}' is not allowed; destroy the GameObject.");
                    break;
                case Component c:
                    DestroyComponent(c);
                    break;
                default:
                    obj._destroyed = true;
                    break;
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c._enabledCalled)
            {
                c._enabledCalled = false;
                Messages.Send(c, "OnDisable");
            }
            if (c is MonoBehaviour mb)
            {
                mb.StopAllCoroutines();
            }
            if (c._awoken)
            {
                Messages.Send(c, "OnDestroy");
            }
            c._gameObject?._components.Remove(c);
            c._destroyed = true;
        }

        private static void DestroyGameObject(GameObject go)
        {
            if (go._destroying)
            {
                return;
            }
            var all = new List<GameObject>();
            Collect(go, all);
            foreach (GameObject g in all)
            {
                g._destroying = true;
            }
            foreach (GameObject g in all)
            {
                foreach (Component c in g._components.ToArray())
                {
                    if (c._enabledCalled)
                    {
                        c._enabledCalled = false;
                        Messages.Send(c, "OnDisable");
                    }
                    if (c is MonoBehaviour mb)
                    {
                        mb.StopAllCoroutines();
                    }
                }
            }
            foreach (GameObject g in all)
            {
                foreach (Component c in g._components.ToArray())
                {
                    if (c._awoken && !c._destroyed)
                    {
                        Messages.Send(c, "OnDestroy");
                    }
                }
            }
            Transform t = go.transform;
            if (t._parent != null)
            {
                t._parent._children.Remove(t);
                t._parent = null;
            }
            else
            {
                go._scene?.roots.Remove(go);
            }
            foreach (GameObject g in all)
            {
                foreach (Component c in g._components)
                {
                    c._destroyed = true;
                }
                g._destroyed = true;
            }
        }

        private static void Collect(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform child in go.transform._children.ToArray())
            {
                Collect(child._gameObject, into);
            }
        }

        /// <summary>Static methods marked [RuntimeInitializeOnLoadMethod] in the game's assemblies, before or after the scene load.</summary>
        private static void RunInitializers(bool afterSceneLoad)
        {
            _initializers ??= FindInitializers();
            foreach ((MethodInfo method, RuntimeInitializeLoadType when) in _initializers)
            {
                // Every load type other than AfterSceneLoad runs here before the scene loads,
                // mixed in one name order, unlike Unity, which runs SubsystemRegistration,
                // AfterAssembliesLoaded, BeforeSplashScreen and BeforeSceneLoad as separate steps
                // in that order.
                if ((when == RuntimeInitializeLoadType.AfterSceneLoad) != afterSceneLoad)
                {
                    continue;
                }
                try
                {
                    method.Invoke(null, BindingFlags.DoNotWrapExceptions, null, null, null);
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                }
            }
        }

        private static List<(MethodInfo, RuntimeInitializeLoadType)> FindInitializers()
        {
            Assembly engine = typeof(EngineHost).Assembly;
            var assemblies = new Dictionary<string, Assembly>();
            var queue = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
            while (queue.Count > 0)
            {
                Assembly a = queue.Dequeue();
                string name = a.GetName().Name;
                if (assemblies.ContainsKey(name) || IsFramework(name))
                {
                    continue;
                }
                assemblies[name] = a;
                foreach (AssemblyName reference in a.GetReferencedAssemblies())
                {
                    if (!assemblies.ContainsKey(reference.Name) && !IsFramework(reference.Name))
                    {
                        try
                        {
                            queue.Enqueue(Assembly.Load(reference));
                        }
                        catch (Exception)
                        {
                            // Not loadable here: it holds no game code.
                        }
                    }
                }
            }
            var found = new List<(MethodInfo, RuntimeInitializeLoadType)>();
            foreach (Assembly a in assemblies.Values)
            {
                if (a != engine && !a.GetReferencedAssemblies().Any(r => r.Name == engine.GetName().Name))
                {
                    continue;
                }
                Type[] types;
                try
                {
                    types = a.GetTypes();
                }
                catch (ReflectionTypeLoadException ex)
                {
                    types = ex.Types.Where(t => t != null).ToArray();
                }
                foreach (Type type in types)
                {
                    foreach (MethodInfo m in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var attr = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                        if (attr != null && m.GetParameters().Length == 0 && !type.ContainsGenericParameters)
                        {
                            found.Add((m, attr.loadType));
                        }
                    }
                }
            }
            // Initializers are sorted by the declaring type's full name, then method name,
            // ordinally; Unity sets no fixed order among them.
            return found.OrderBy(f => f.Item1.DeclaringType.FullName, StringComparer.Ordinal)
                .ThenBy(f => f.Item1.Name, StringComparer.Ordinal).ToList();
        }

        private static bool IsFramework(string name) =>
            name.StartsWith("System") || name.StartsWith("Microsoft") || name == "netstandard" || name == "mscorlib"
            || name.StartsWith("xunit") || name.StartsWith("testhost") || name.StartsWith("NuGet");
    }
}
