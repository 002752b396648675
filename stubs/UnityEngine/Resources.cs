// Stand-in for UnityEngine.Resources (Unity engine): registered prefabs, JSON-filled ScriptableObjects and text assets by path.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine.Serialization;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();
        private static readonly Dictionary<string, TextAsset> _texts = new Dictionary<string, TextAsset>();

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path) => Load(path, typeof(Object));

        /// <summary>
        /// A registered asset (or its component), else &lt;root&gt;/path.json read into a new ScriptableObject, else
        /// &lt;root&gt;/path.* as a TextAsset, else null. Loaded assets are cached per path.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance;
            if (EngineHost._prefabs.TryGetValue(path, out Object registered))
            {
                if (type.IsInstanceOfType(registered))
                {
                    return registered;
                }
                return registered is GameObject go && (typeof(Component).IsAssignableFrom(type) || type.IsInterface)
                    ? go.GetComponent(type)
                    : null;
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                if (!_assets.TryGetValue(path, out Object asset) || asset == null)
                {
                    string file = Path.Combine(EngineHost.ResourcesRoot, path + ".json");
                    asset = File.Exists(file) ? ReadJson(path, file, type) : null;
                }
                if (asset != null)
                {
                    return type.IsInstanceOfType(asset) ? asset : null;
                }
            }
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                if (!_texts.TryGetValue(path, out TextAsset text) || text == null)
                {
                    text = ReadText(path);
                    if (text != null)
                    {
                        _texts[path] = text;
                    }
                }
                return text;
            }
            return null;
        }

        private static Object ReadJson(string path, string file, Type type)
        {
            try
            {
                return JsonAssetReader.Read(path, file, type);
            }
            catch (Exception ex)
            {
                _assets.Remove(path);
                Debug.LogError($"Resources.Load(\"{path}\"): {ex.Message}");
                return null;
            }
        }

        private static TextAsset ReadText(string path)
        {
            string dir = Path.GetDirectoryName(Path.Combine(EngineHost.ResourcesRoot, path));
            string name = Path.GetFileName(path);
            if (!Directory.Exists(dir))
            {
                return null;
            }
            // Unity imports only certain text extensions as TextAsset, but here a file with any
            // extension matches. When several files share the name, the first in ordinal order
            // wins, so "a.json" is taken before "a.txt".
            string file = Directory.GetFiles(dir, name + ".*").Where(f => Path.GetFileNameWithoutExtension(f) == name)
                .OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault();
            return file == null ? null : new TextAsset(File.ReadAllText(file)) { name = name };
        }

        internal static void Remember(string path, Object asset) => _assets[path] = asset;

        internal static void ClearCache()
        {
            foreach (Object asset in _assets.Values.Concat(_texts.Values))
            {
                if (!ReferenceEquals(asset, null))
                {
                    asset._destroyed = true;
                }
            }
            _assets.Clear();
            _texts.Clear();
        }
    }

    /// <summary>
    /// Fills serialized fields by name from JSON: objects for [Serializable] classes/structs, arrays for lists,
    /// "$type" picks the concrete class, a string in an Object-typed field is another Resources path.
    /// </summary>
    internal static class JsonAssetReader
    {
        private static readonly Dictionary<string, Type> _typesByName = new Dictionary<string, Type>();

        internal static Object Read(string path, string file, Type requested)
        {
            var options = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
            using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), options);
            Type type = ResolveType(doc.RootElement, requested);
            ScriptableObject asset = ScriptableObject.CreateInstance(type);
            if (asset == null)
            {
                return null;
            }
            asset.name = Path.GetFileName(path);
            // Cached before filling, so assets that refer back to this one get it.
            Resources.Remember(path, asset);
            Fill(asset, doc.RootElement, file);
            return asset;
        }

        private static void Fill(object target, JsonElement json, string file)
        {
            FieldInfo[] fields = SerializedFields.Of(target.GetType());
            foreach (JsonProperty property in json.EnumerateObject())
            {
                if (property.Name == "$type")
                {
                    continue;
                }
                FieldInfo field = FindField(fields, property.Name);
                if (field == null && target is Object named && (property.Name == "name" || property.Name == "m_Name"))
                {
                    named.name = property.Value.GetString();
                    continue;
                }
                if (field == null)
                {
                    // Unity's serializer silently drops data for fields that no longer exist,
                    // while this reader logs a warning for each unmatched property and goes on.
                    Debug.LogWarning($"{Path.GetFileName(file)}: {target.GetType().Name} has no serialized field '{property.Name}'.");
                    continue;
                }
                object value = ReadValue(property.Value, field.FieldType, field.GetValue(target), file);
                field.SetValue(target, value);
            }
            SerializedFields.AfterDeserialize(target);
        }

        /// <summary>Exact name, then a FormerlySerializedAs name, then the name without "m_"/"_" in any case.</summary>
        private static FieldInfo FindField(FieldInfo[] fields, string name)
        {
            foreach (FieldInfo f in fields)
            {
                if (f.Name == name)
                {
                    return f;
                }
            }
            foreach (FieldInfo f in fields)
            {
                if (f.GetCustomAttributes<FormerlySerializedAsAttribute>().Any(a => a.oldName == name))
                {
                    return f;
                }
            }
            // Unity matches a field only by its exact name or a FormerlySerializedAs name. This
            // last, looser step also accepts "m_speed", "_speed" or "Speed" for a field named
            // speed, and an auto-property's backing field by the property's name, since Plain
            // reduces all of them to "speed".
            string plain = Plain(name);
            return fields.FirstOrDefault(f => Plain(f.Name) == plain);
        }

        private static string Plain(string name)
        {
            if (name.StartsWith("<") && name.Contains(">k__BackingField"))
            {
                name = name.Substring(1, name.IndexOf('>') - 1);
            }
            if (name.StartsWith("m_"))
            {
                name = name.Substring(2);
            }
            return name.TrimStart('_').ToLowerInvariant();
        }

        private static object ReadValue(JsonElement json, Type type, object existing, string file)
        {
            if (json.ValueKind == JsonValueKind.Null)
            {
                // A JSON null leaves a serializable class field null here, whereas Unity's
                // serializer always gives plain [Serializable] class fields an instance.
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                if (json.ValueKind == JsonValueKind.String)
                {
                    string path = json.GetString();
                    if (string.IsNullOrEmpty(path))
                    {
                        return null;
                    }
                    Object loaded = Resources.Load(path, type);
                    if (loaded == null)
                    {
                        Debug.LogWarning($"{Path.GetFileName(file)}: no {type.Name} at Resources path '{path}'.");
                    }
                    return loaded;
                }
                if (json.ValueKind == JsonValueKind.Object && typeof(ScriptableObject).IsAssignableFrom(type))
                {
                    // An inline asset.
                    ScriptableObject inline = ScriptableObject.CreateInstance(ResolveType(json, type));
                    Fill(inline, json, file);
                    return inline;
                }
                throw new FormatException($"{Path.GetFileName(file)}: a {type.Name} reference must be a Resources path string.");
            }
            if (type == typeof(string))
            {
                return json.ValueKind == JsonValueKind.String ? json.GetString() : json.GetRawText();
            }
            if (type.IsEnum)
            {
                return json.ValueKind == JsonValueKind.String
                    ? Enum.Parse(type, json.GetString(), true)
                    : Enum.ToObject(type, json.GetInt64());
            }
            if (type == typeof(bool))
            {
                return json.GetBoolean();
            }
            if (type.IsPrimitive)
            {
                bool integral = type != typeof(float) && type != typeof(double);
                object number = integral && json.TryGetInt64(out long l) ? l : json.GetDouble();
                return Convert.ChangeType(number, type, CultureInfo.InvariantCulture);
            }
            if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var items = json.EnumerateArray().Select(e => ReadValue(e, element, null, file)).ToList();
                if (type.IsArray)
                {
                    Array array = Array.CreateInstance(element, items.Count);
                    for (int i = 0; i < items.Count; i++)
                    {
                        array.SetValue(items[i], i);
                    }
                    return array;
                }
                var list = (IList)Activator.CreateInstance(type);
                foreach (object item in items)
                {
                    list.Add(item);
                }
                return list;
            }
            if (json.ValueKind == JsonValueKind.Object)
            {
                // Picking a subclass from "$type" for any object-valued field goes beyond Unity,
                // whose plain field serialization always stores the declared type and lets only
                // [SerializeReference] fields hold subclasses.
                Type actual = ResolveType(json, type);
                object instance = actual.IsValueType && existing != null ? existing : SerializedFields.Create(actual);
                Fill(instance, json, file);
                return instance;
            }
            throw new FormatException($"{Path.GetFileName(file)}: cannot read {json.ValueKind} as {type.Name}.");
        }

        /// <summary>The class named by "$type" (simple or full name, assignable to the declared type), else the declared one.</summary>
        private static Type ResolveType(JsonElement json, Type declared)
        {
            if (json.ValueKind != JsonValueKind.Object || !json.TryGetProperty("$type", out JsonElement typeName))
            {
                return declared;
            }
            string name = typeName.GetString();
            string key = declared.FullName + "|" + name;
            if (!_typesByName.TryGetValue(key, out Type found))
            {
                found = AppDomain.CurrentDomain.GetAssemblies()
                    .SelectMany(a =>
                    {
                        try
                        {
                            return a.GetTypes();
                        }
                        catch (ReflectionTypeLoadException ex)
                        {
                            return ex.Types.Where(t => t != null).ToArray();
                        }
                    })
                    .Where(t => (t.Name == name || t.FullName == name) && declared.IsAssignableFrom(t) && !t.IsAbstract)
                    .OrderBy(t => t.FullName, StringComparer.Ordinal)
                    .FirstOrDefault();
                if (found == null)
                {
                    throw new FormatException($"No class '{name}' that is a {declared.Name}.");
                }
                _typesByName[key] = found;
            }
            return found;
        }
    }
}
