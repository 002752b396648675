// Short helpers for the scene and prefab writers: objects, components with serialized fields, UI parts, the main camera.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using UnityEngine.UI;

namespace Host
{
    public static class Build
    {
        static readonly HashSet<GameObject> prefabRoots = new HashSet<GameObject>();

        public static void Clear()
        {
            prefabRoots.Clear();
        }

        /// <summary>Registers the build scene "Assets/Scenes/{name}.unity"; build creates its objects.</summary>
        public static void Scene(string name, Action build)
        {
            EngineHost.RegisterScene($"Assets/Scenes/{name}.unity", build);
        }

        /// <summary>
        /// A prefab asset (in no scene; objects made with Go/Ui under it stay assets). With a resources path it is
        /// registered for Resources.Load.
        /// </summary>
        public static GameObject Prefab(string name, string resourcesPath = null)
        {
            GameObject root = EngineHost.CreatePrefab(name);
            prefabRoots.Add(root);
            if (resourcesPath != null)
            {
                EngineHost.RegisterPrefab(resourcesPath, root);
            }

            return root;
        }

        /// <summary>A new GameObject under parent (world pose kept local), in the building scene or in parent's prefab.</summary>
        public static GameObject Go(string name, Transform parent = null)
        {
            if (parent != null && IsPrefab(parent))
            {
                return EngineHost.CreatePrefab(name, parent);
            }

            var go = new GameObject(name);
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }

            return go;
        }

        /// <summary>A GameObject with a RectTransform, for UI.</summary>
        public static GameObject Ui(string name, Transform parent = null)
        {
            GameObject go = Go(name, parent);
            go.AddComponent<RectTransform>();
            return go;
        }

        /// <summary>Adds T and sets serialized fields by name (private ones too).</summary>
        public static T Add<T>(GameObject go, params (string field, object value)[] fields) where T : Component
        {
            T component = go.AddComponent<T>();
            foreach ((string field, object value) in fields)
            {
                EngineHost.SetField(component, field, value);
            }

            return component;
        }

        /// <summary>Sets a serialized field by name (private ones too, walking base types); returns target.</summary>
        public static T Set<T>(T target, string field, object value)
        {
            EngineHost.SetField(target, field, value);
            return target;
        }

        /// <summary>A director under parent playing, on demand, an empty timeline of that length (a cutscene or fade).</summary>
        public static PlayableDirector Director(Transform parent, string name, double seconds)
        {
            PlayableDirector director = Go(name, parent).AddComponent<PlayableDirector>();
            director.playOnAwake = false;
            TimelineAsset timeline = ScriptableObject.CreateInstance<TimelineAsset>();
            timeline.fixedDuration = seconds;
            director.playableAsset = timeline;
            return director;
        }

        /// <summary>The main camera: orthographic, straight down at lookAt from height, halfHeight world units above and below.</summary>
        public static Camera TopDownCamera(Vector3 lookAt, float halfHeight, float height = 20f, Transform parent = null)
        {
            GameObject go = Go("Main Camera", parent);
            go.tag = "MainCamera";
            go.transform.position = lookAt + Vector3.up * height;
            go.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
            Camera camera = go.AddComponent<Camera>();
            camera.orthographic = true;
            camera.orthographicSize = halfHeight;
            return camera;
        }

        public static Canvas Canvas(string name = "Canvas", Transform parent = null)
        {
            return Ui(name, parent).AddComponent<Canvas>();
        }

        public static TextMeshProUGUI Text(Transform parent, string name, string text = "")
        {
            TextMeshProUGUI label = Ui(name, parent).AddComponent<TextMeshProUGUI>();
            label.text = text;
            return label;
        }

        /// <summary>A button with an Image and a child "Label" text.</summary>
        public static Button Button(Transform parent, string name, string label = null)
        {
            GameObject go = Ui(name, parent);
            go.AddComponent<Image>();
            Button button = go.AddComponent<Button>();
            if (label != null)
            {
                Text(go.transform, "Label", label);
            }

            return button;
        }

        public static TMP_InputField InputField(Transform parent, string name)
        {
            GameObject go = Ui(name, parent);
            go.AddComponent<Image>();
            return go.AddComponent<TMP_InputField>();
        }

        static bool IsPrefab(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                if (prefabRoots.Contains(t.gameObject))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
