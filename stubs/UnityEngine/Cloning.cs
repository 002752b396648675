// Stand-in for Unity's serializer as used by Instantiate (Unity engine): serialized fields, deep copies, references remapped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Which fields Unity serializes: public or [SerializeField]/[SerializeReference] instance fields, not readonly,
    /// not [NonSerialized], of a type Unity can store (no delegates, interfaces, dictionaries or other System types).
    /// </summary>
    internal static class SerializedFields
    {
        private static readonly Dictionary<Type, FieldInfo[]> _cache = new Dictionary<Type, FieldInfo[]>();

        internal static FieldInfo[] Of(Type type)
        {
            if (_cache.TryGetValue(type, out FieldInfo[] fields))
            {
                return fields;
            }
            var chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
            {
                chain.Insert(0, t);
            }
            var list = new List<FieldInfo>();
            foreach (Type t in chain)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false))
                    {
                        continue;
                    }
                    bool serRef = IsReference(f);
                    bool marked = f.IsPublic || serRef || f.IsDefined(typeof(SerializeField), false);
                    if (marked && (serRef || IsSerializableType(f.FieldType)))
                    {
                        list.Add(f);
                    }
                }
            }
            fields = list.ToArray();
            _cache[type] = fields;
            return fields;
        }

        internal static bool IsReference(FieldInfo f) => f.IsDefined(typeof(SerializeReference), false);

        internal static bool IsSerializableType(Type t)
        {
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && IsElementType(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsElementType(t.GetGenericArguments()[0]);
            }
            return IsElementType(t);
        }

        private static bool IsElementType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray || t.IsInterface || t.IsAbstract || t.IsPointer || typeof(Delegate).IsAssignableFrom(t)
                || (t.Namespace != null && t.Namespace.StartsWith("System")))
            {
                return false;
            }
            // Structs by value; classes only when [Serializable].
            return t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false);
        }

        internal static void AfterDeserialize(object target)
        {
            if (target is ISerializationCallbackReceiver receiver)
            {
                try
                {
                    receiver.OnAfterDeserialize();
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                }
            }
        }

        /// <summary>New instance through the parameterless constructor (any access) when there is one.</summary>
        internal static object Create(Type t)
        {
            if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                return Activator.CreateInstance(t, true);
            }
            return RuntimeHelpers.GetUninitializedObject(t);
        }
    }

    internal static class Cloning
    {
        private const int MaxDepth = 10;

        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position,
            Quaternion? rotation)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? (original as Component)?._gameObject;
            if (source == null)
            {
                return CloneAsset(original);
            }

            var map = new Dictionary<Object, Object>();
            EngineHost._activationSuspended++;
            GameObject root;
            try
            {
                root = CloneTree(source, null, map);
                root.name = source.name + "(Clone)";
                var copier = new Copier(map);
                // This stub never calls OnBeforeSerialize on the originals before copying them,
                // unlike Unity's Instantiate, which does; only OnAfterDeserialize runs, on the
                // clones.
                foreach (KeyValuePair<Object, Object> pair in map)
                {
                    if (pair.Key is Component)
                    {
                        copier.CopyFields(pair.Key, pair.Value, 0);
                    }
                }
                foreach (Object clone in map.Values)
                {
                    SerializedFields.AfterDeserialize(clone);
                }
                Place(root, source, parent, worldPositionStays, position, rotation);
            }
            finally
            {
                EngineHost._activationSuspended--;
            }
            root.SyncActivation();
            return map[original];
        }

        private static void Place(GameObject root, GameObject source, Transform parent, bool worldPositionStays,
            Vector3? position, Quaternion? rotation)
        {
            Transform t = root.transform;
            if (parent == null)
            {
                SceneManagement.SceneData scene = SceneManagement.SceneManager.TargetScene();
                root._scene = scene;
                scene.roots.Add(root);
                t.position = position ?? source.transform.position;
                t.rotation = rotation ?? source.transform.rotation;
                return;
            }
            if (position.HasValue)
            {
                t.SetParentRaw(parent);
                t.position = position.Value;
                t.rotation = rotation ?? Quaternion.identity;
            }
            else if (worldPositionStays)
            {
                t.position = source.transform.position;
                t.rotation = source.transform.rotation;
                t.localScale = source.transform.lossyScale;
                t.SetParent(parent, true);
            }
            else
            {
                t.SetParentRaw(parent);
            }
        }

        private static GameObject CloneTree(GameObject source, GameObject parentClone, Dictionary<Object, Object> map)
        {
            GameObject go = GameObject.CreateDetached(source.name);
            go._activeSelf = source._activeSelf;
            go.layer = source.layer;
            go.tag = source.tag;
            map[source] = go;
            if (source.transform is RectTransform)
            {
                go.AddComponentRaw(typeof(RectTransform));
            }
            map[source.transform] = go.transform;
            for (int i = 1; i < source._components.Count; i++)
            {
                Component c = source._components[i];
                if (!c._destroyed)
                {
                    map[c] = go.AddComponentRaw(c.GetType());
                }
            }
            if (parentClone != null)
            {
                go.transform.SetParentRaw(parentClone.transform);
            }
            foreach (Transform child in source.transform._children)
            {
                CloneTree(child._gameObject, go, map);
            }
            return go;
        }

        private static Object CloneAsset(Object original)
        {
            Object clone;
            if (original is ScriptableObject)
            {
                clone = (Object)SerializedFields.Create(original.GetType());
                new Copier(new Dictionary<Object, Object> { [original] = clone }).CopyFields(original, clone, 0);
                SerializedFields.AfterDeserialize(clone);
            }
            else if (original is Material material)
            {
                clone = new Material(material);
            }
            else
            {
                clone = original.CloneShallow();
            }
            clone.name = original.name + "(Clone)";
            return clone;
        }

        /// <summary>Copies serialized fields deeply; Object references found in the map point to the clones.</summary>
        private sealed class Copier
        {
            private readonly Dictionary<Object, Object> _map;
            private readonly Dictionary<object, object> _managed = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);

            internal Copier(Dictionary<Object, Object> map)
            {
                _map = map;
            }

            internal void CopyFields(object source, object target, int depth)
            {
                foreach (FieldInfo f in SerializedFields.Of(source.GetType()))
                {
                    f.SetValue(target, CopyValue(f.GetValue(source), SerializedFields.IsReference(f), depth));
                }
            }

            private object CopyValue(object value, bool serRef, int depth)
            {
                // A null is kept as null here, even in a field of a [Serializable] class, array or
                // List type, unlike Unity's serializer, which gives the clone a new default
                // instance or an empty collection there.
                if (value == null)
                {
                    return null;
                }
                if (value is Object o)
                {
                    return _map.TryGetValue(o, out Object mapped) ? mapped : o;
                }
                Type t = value.GetType();
                if (t.IsPrimitive || t.IsEnum || value is string)
                {
                    return value;
                }
                if (value is Array array)
                {
                    Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                    {
                        copy.SetValue(CopyValue(array.GetValue(i), serRef, depth + 1), i);
                    }
                    return copy;
                }
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                {
                    var list = (IList)Activator.CreateInstance(t);
                    foreach (object item in (IList)value)
                    {
                        list.Add(CopyValue(item, serRef, depth + 1));
                    }
                    return list;
                }
                if (t.IsValueType)
                {
                    // A boxed copy keeps every field; serialized ones are then deep-copied.
                    object boxed = RuntimeHelpers.GetObjectValue(value);
                    CopyFields(value, boxed, depth + 1);
                    return boxed;
                }
                if (serRef && _managed.TryGetValue(value, out object shared))
                {
                    return shared;
                }
                if (depth > MaxDepth)
                {
                    return null;
                }
                object instance = SerializedFields.Create(t);
                if (serRef)
                {
                    _managed[value] = instance;
                }
                CopyFields(value, instance, depth + 1);
                SerializedFields.AfterDeserialize(instance);
                return instance;
            }
        }
    }
}
