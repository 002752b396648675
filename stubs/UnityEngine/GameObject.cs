// Stand-in for UnityEngine.GameObject (Unity engine): components, activation, layer/tag and scene, written from the game's callers.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        // Meaningful on root objects only: their scene, or the prefab-asset flag.
        internal SceneData _scene;
        internal bool _isAsset;
        internal bool _destroying;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, Array.Empty<Type>())
        {
        }

        public GameObject(string name, params Type[] components)
        {
            InitDetached(name);
            EngineHost.PlaceNewRoot(this);
            foreach (Type t in components)
            {
                AddComponent(t);
            }
        }

        private GameObject(bool detached)
        {
        }

        /// <summary>A GameObject in no scene (no messages) until placed; used for clones and prefab assets.</summary>
        internal static GameObject CreateDetached(string name)
        {
            var go = new GameObject(true);
            go.InitDetached(name);
            return go;
        }

        private void InitDetached(string name)
        {
            this.name = name;
            var t = new Transform();
            t._gameObject = this;
            _components.Add(t);
        }

        public Transform transform => (Transform)_components[0];
        /// <summary>
        /// Any int is stored here, while Unity accepts only layers 0 to 31 and reports an error for
        /// any other value.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string can be set here, whereas Unity throws when the tag is not one defined in the
        /// project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && (transform._parent == null || transform._parent._gameObject.activeInHierarchy);

        public Scene scene
        {
            get
            {
                SceneData s = Root._scene;
                return s == null ? default : new Scene(s.handle);
            }
        }

        internal GameObject Root
        {
            get
            {
                Transform t = transform;
                while (t._parent != null)
                {
                    t = t._parent;
                }
                return t._gameObject;
            }
        }

        /// <summary>Messages wait: prefab asset, unplaced clone, scene still being built, or destroyed.</summary>
        internal bool IsDeferred
        {
            get
            {
                if (_destroyed || EngineHost._activationSuspended > 0)
                {
                    return true;
                }
                GameObject root = Root;
                return root._isAsset || root._scene == null || root._scene.building;
            }
        }

        /// <summary>
        /// A plain string comparison: an undefined tag simply gives false here, while Unity also
        /// reports that the tag is not defined.
        /// </summary>
        public bool CompareTag(string tag) => this.tag == tag;

        public void SetActive(bool value)
        {
            if (_activeSelf == value)
            {
                return;
            }
            _activeSelf = value;
            SyncActivation();
        }

        /// <summary>
        /// Brings this subtree's components in line with activeInHierarchy: Awake once, OnEnable/OnDisable
        /// on changes. Safe to call at any time.
        /// </summary>
        internal void SyncActivation()
        {
            if (IsDeferred)
            {
                return;
            }
            foreach (Component c in _components.ToArray())
            {
                SyncComponent(c);
            }
            foreach (Transform child in transform._children.ToArray())
            {
                if (child._parent == transform)
                {
                    child._gameObject.SyncActivation();
                }
            }
        }

        internal void SyncComponent(Component c)
        {
            if (c._destroyed || c._gameObject != this || IsDeferred)
            {
                return;
            }
            if (activeInHierarchy)
            {
                if (!c._awoken)
                {
                    c._awoken = true;
                    Messages.Send(c, "Awake");
                }
                if (!c._enabledCalled && c.IsEnabledFlag && activeInHierarchy && !c._destroyed && !IsDeferred)
                {
                    c._enabledCalled = true;
                    Messages.Send(c, "OnEnable");
                }
            }
            else if (c._enabledCalled)
            {
                c._enabledCalled = false;
                if (c is MonoBehaviour mb)
                {
                    mb.StopAllCoroutines();
                }
                Messages.Send(c, "OnDisable");
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            Component c = AddComponentRaw(componentType);
            SyncComponent(c);
            return c;
        }

        internal Component AddComponentRaw(Type componentType)
        {
            if (componentType == typeof(Transform))
            {
                return transform;
            }
            if (componentType == typeof(RectTransform))
            {
                return transform as RectTransform ?? ReplaceTransformWithRect();
            }
            // Component attributes are not read here: unlike Unity, types named by
            // RequireComponent are not added first, and DisallowMultipleComponent does not stop a
            // second copy of the same type.
            var c = (Component)Activator.CreateInstance(componentType, true);
            c._gameObject = this;
            _components.Add(c);
            return c;
        }

        private RectTransform ReplaceTransformWithRect()
        {
            Transform old = transform;
            var rt = new RectTransform();
            rt._gameObject = this;
            rt.CopyPoseFrom(old);
            rt._parent = old._parent;
            if (old._parent != null)
            {
                old._parent._children[old._parent._children.IndexOf(old)] = rt;
            }
            rt._children.AddRange(old._children);
            foreach (Transform child in rt._children)
            {
                child._parent = rt;
            }
            _components[0] = rt;
            old._destroyed = true;
            return rt;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in _components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in _components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            GetComponents(list);
            return list.ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (Component c in _components)
            {
                if (c is T t)
                {
                    results.Add(t);
                }
            }
        }

        /// <summary>Self first, then children depth-first; only active objects unless includeInactive.</summary>
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list, true);
            return list.Count > 0 ? list[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list, false);
            return list.ToArray();
        }

        public void GetComponentsInChildren<T>(List<T> results) => GetComponentsInChildren(false, results);

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
        {
            result.Clear();
            Collect(this, includeInactive, result, false);
        }

        private static bool Collect<T>(GameObject go, bool includeInactive, List<T> into, bool firstOnly, Type type = null)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                return false;
            }
            foreach (Component c in go._components)
            {
                if (type != null ? type.IsInstanceOfType(c) : c is T)
                {
                    into.Add((T)(object)c);
                    if (firstOnly)
                    {
                        return true;
                    }
                }
            }
            foreach (Transform child in go.transform._children)
            {
                if (Collect(child._gameObject, includeInactive, into, firstOnly, type) && firstOnly)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>Self first, then the parents; only active objects unless includeInactive.</summary>
        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInParent<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            GetComponentsInParent(includeInactive, list);
            return list.ToArray();
        }

        public void GetComponentsInParent<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            for (Transform t = transform; t != null; t = t._parent)
            {
                if (!includeInactive && !t._gameObject.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in t._gameObject._components)
                {
                    if (c is T found)
                    {
                        results.Add(found);
                    }
                }
            }
        }
    }

    /// <summary>Engine messages found by name through reflection (private and base-class methods too), cached per type.</summary>
    internal static class Messages
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static bool Has(Component c, string name) => Find(c.GetType(), name) != null;

        internal static void Send(Component c, string name)
        {
            MethodInfo m = Find(c.GetType(), name);
            if (m != null)
            {
                Invoke(c, m, null);
            }
        }

        private static void Invoke(Component c, MethodInfo m, object[] args)
        {
            try
            {
                object result = m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null);
                // Any message method that returns an IEnumerator is started as a coroutine here,
                // while Unity allows this only for Start and some event messages and reports an
                // error when Awake or Update is written as a coroutine.
                if (result is System.Collections.IEnumerator routine && c is MonoBehaviour mb)
                {
                    mb.StartCoroutine(routine);
                }
            }
            catch (Exception ex)
            {
                Debug.LogException(ex, c);
            }
        }

        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> _byType = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        private static MethodInfo Find(Type type, string name)
        {
            if (!_byType.TryGetValue(type, out Dictionary<string, MethodInfo> methods))
            {
                methods = new Dictionary<string, MethodInfo>();
                _byType[type] = methods;
            }
            if (methods.TryGetValue(name, out MethodInfo found))
            {
                return found;
            }
            for (Type t = type; t != null && !IsEngineBase(t) && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Flags))
                {
                    if (m.Name == name && m.GetParameters().Length == 0 && !m.IsGenericMethodDefinition)
                    {
                        found = m;
                        break;
                    }
                }
            }
            methods[name] = found;
            return found;
        }

        private static bool IsEngineBase(Type t) =>
            t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(Object) || t == typeof(object);
    }
}
