// Stand-in for UnityEngine.SceneManagement (Unity engine): scenes built from EngineHost's build list, loaded at the end of a frame.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene : IEquatable<Scene>
    {
        private readonly int m_Handle;

        internal Scene(int handle)
        {
            m_Handle = handle;
        }

        internal SceneData Data => SceneData.Get(m_Handle);

        public string name => Data?.name;
        public int buildIndex => Data?.buildIndex ?? -1;
        public bool isLoaded => Data?.loaded ?? false;

        /// <summary>True while the scene is loaded.</summary>
        public bool IsValid() => isLoaded;

        /// <summary>
        /// An invalid Scene gives an empty array in this stub, whereas Unity throws an
        /// ArgumentException when the scene is not loaded.
        /// </summary>
        public GameObject[] GetRootGameObjects() => Data?.roots.ToArray() ?? Array.Empty<GameObject>();

        public bool Equals(Scene other) => m_Handle == other.m_Handle;
        public override bool Equals(object other) => other is Scene s && Equals(s);
        public override int GetHashCode() => m_Handle;
        public override string ToString() => name ?? "(invalid scene)";
    }

    /// <summary>Engine-side record of a scene: its root objects in order.</summary>
    internal sealed class SceneData
    {
        private static readonly Dictionary<int, SceneData> _all = new Dictionary<int, SceneData>();
        private static int _nextHandle;

        internal readonly int handle = ++_nextHandle;
        internal string name;
        internal string path;
        internal int buildIndex = -1;
        internal bool loaded;
        internal bool building;
        internal readonly List<GameObject> roots = new List<GameObject>();

        internal SceneData(string name, string path, int buildIndex)
        {
            this.name = name;
            this.path = path;
            this.buildIndex = buildIndex;
            _all[handle] = this;
        }

        internal static SceneData Get(int handle) => _all.TryGetValue(handle, out SceneData s) ? s : null;

        internal static void ClearAll() => _all.Clear();
    }

    public static class SceneManager
    {
        private sealed class PendingOp
        {
            internal bool unload;
            internal int buildIndex;
            internal SceneData scene;
            internal LoadSceneMode mode;
            internal AsyncOperation op;
        }

        internal static readonly List<SceneData> _loaded = new List<SceneData>();
        internal static SceneData _active;
        internal static SceneData _building;
        internal static SceneData _dontDestroyOnLoad;
        private static readonly List<PendingOp> _pending = new List<PendingOp>();

        public static int sceneCountInBuildSettings => EngineHost._buildScenes.Count;

        public static Scene GetActiveScene() => _active == null ? default : new Scene(_active.handle);

        public static bool SetActiveScene(Scene scene)
        {
            SceneData data = scene.Data;
            if (data == null || !data.loaded || data == _dontDestroyOnLoad)
            {
                return false;
            }
            SetActive(data);
            return true;
        }

        private static void SetActive(SceneData data) => _active = data;

        /// <summary>The loaded scene with that build index, else an invalid Scene.</summary>
        public static Scene GetSceneByBuildIndex(int buildIndex)
        {
            SceneData s = _loaded.Find(d => d.buildIndex == buildIndex && buildIndex >= 0);
            return s == null ? default : new Scene(s.handle);
        }

        /// <summary>A new empty loaded scene (not active).</summary>
        public static Scene CreateScene(string sceneName)
        {
            // Names are not checked for duplicates, so this stub adds a second scene of the same
            // name, whereas Unity throws an ArgumentException when a scene with that name already
            // exists.
            var data = new SceneData(sceneName, string.Empty, -1) { loaded = true };
            _loaded.Add(data);
            return new Scene(data.handle);
        }

        /// <summary>Moves a root object (with its children) into another loaded scene.</summary>
        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            SceneData data = scene.Data;
            if (go == null || data == null || !data.loaded)
            {
                throw new ArgumentException("MoveGameObjectToScene needs a live object and a loaded scene.");
            }
            if (go.transform.parent != null)
            {
                throw new ArgumentException("Gameobject is not a root in a scene");
            }
            go._scene?.roots.Remove(go);
            go._scene = data;
            data.roots.Add(go);
        }

        /// <summary>Loads at the end of the frame it was asked in (or once allowSceneActivation turns true).</summary>
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= EngineHost._buildScenes.Count)
            {
                Debug.LogError($"Scene with build index {sceneBuildIndex} couldn't be loaded because it is not in the build settings.");
                return null;
            }
            // The request only waits in _pending until the end-of-frame ProcessPending, whereas
            // Unity spreads a load over later frames and, while allowSceneActivation is false,
            // holds it at progress 0.9.
            var op = new AsyncOperation();
            _pending.Add(new PendingOp { buildIndex = sceneBuildIndex, mode = mode, op = op });
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) => UnloadSceneAsync(GetSceneByBuildIndex(sceneBuildIndex));

        /// <summary>Unloads at the end of the frame; null when the scene is not loaded.</summary>
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            SceneData data = scene.Data;
            if (data == null || !data.loaded)
            {
                return null;
            }
            // This stub queues the unload of any loaded scene, including the only one left; after
            // that no scene is loaded until TargetScene makes an Untitled one. Unity instead
            // refuses to unload the last loaded scene and returns null.
            var op = new AsyncOperation { allowSceneActivation = true };
            _pending.Add(new PendingOp { unload = true, scene = data, op = op });
            return op;
        }

        /// <summary>End of frame: runs the requests made so far, in order; loads held by allowSceneActivation wait.</summary>
        internal static void ProcessPending()
        {
            foreach (PendingOp p in _pending.ToArray())
            {
                if (!p.unload && !p.op.allowSceneActivation)
                {
                    continue;
                }
                _pending.Remove(p);
                if (p.unload)
                {
                    if (p.scene.loaded)
                    {
                        UnloadNow(p.scene);
                    }
                }
                else
                {
                    LoadNow(p.buildIndex, p.mode);
                }
                p.op.Complete();
            }
        }

        /// <summary>Builds the scene, then sends Awake/OnEnable to its objects in hierarchy order.</summary>
        internal static SceneData LoadNow(int buildIndex, LoadSceneMode mode)
        {
            EngineHost.BuildScene entry = EngineHost._buildScenes[buildIndex];
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneData s in _loaded.ToArray())
                {
                    UnloadNow(s);
                }
            }
            var data = new SceneData(Path.GetFileNameWithoutExtension(entry.path), entry.path, buildIndex) { loaded = true };
            _loaded.Add(data);
            if (mode == LoadSceneMode.Single || _active == null)
            {
                SetActive(data);
            }
            SceneData previousBuilding = _building;
            _building = data;
            data.building = true;
            try
            {
                entry.build?.Invoke();
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
            finally
            {
                data.building = false;
                _building = previousBuilding;
            }
            foreach (GameObject root in data.roots.ToArray())
            {
                root.SyncActivation();
            }
            if (mode == LoadSceneMode.Single)
            {
                Time.MarkLevelLoad();
            }
            return data;
        }

        internal static void UnloadNow(SceneData data)
        {
            foreach (GameObject root in data.roots.ToArray())
            {
                EngineHost.DestroyNow(root);
            }
            data.loaded = false;
            _loaded.Remove(data);
            if (_active == data)
            {
                SetActive(_loaded.Count > 0 ? _loaded[0] : null);
            }
        }

        /// <summary>Where a new GameObject goes: the scene being built, else the active scene.</summary>
        internal static SceneData TargetScene()
        {
            if (_building != null)
            {
                return _building;
            }
            if (_active == null)
            {
                var data = new SceneData("Untitled", string.Empty, -1) { loaded = true };
                _loaded.Add(data);
                SetActive(data);
            }
            return _active;
        }

        internal static SceneData DontDestroyOnLoadScene
        {
            get
            {
                if (_dontDestroyOnLoad == null)
                {
                    _dontDestroyOnLoad = new SceneData("DontDestroyOnLoad", string.Empty, -1) { loaded = true };
                }
                return _dontDestroyOnLoad;
            }
        }

        internal static void Reset()
        {
            _loaded.Clear();
            _pending.Clear();
            _active = null;
            _building = null;
            _dontDestroyOnLoad = null;
            SceneData.ClearAll();
        }
    }

    public static class SceneUtility
    {
        /// <summary>Path as registered (e.g. "Assets/Scenes/Map.unity"), or "" when out of range.</summary>
        public static string GetScenePathByBuildIndex(int buildIndex) =>
            buildIndex >= 0 && buildIndex < EngineHost._buildScenes.Count ? EngineHost._buildScenes[buildIndex].path : string.Empty;

        /// <summary>-1 when the path is not in the build list.</summary>
        public static int GetBuildIndexByScenePath(string scenePath)
        {
            for (int i = 0; i < EngineHost._buildScenes.Count; i++)
            {
                if (string.Equals(EngineHost._buildScenes[i].path, scenePath, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
