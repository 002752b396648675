using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One value per enum key, stored as a serialized list of key/value entries. In a JSON data file a
/// map is an object holding that list, with keys written as enum names:
/// {"entries": [{"key": "RightHand", "value": {"id": "sword_iron"}}, ...]}
/// Keys are compared by value, so enum aliases share one entry.
/// </summary>
[Serializable]
public class EnumMap<K, V> where K : struct, Enum
{
    [Serializable]
    public struct Entry
    {
        public K key;
        public V value;
    }

    [SerializeField]
    private List<Entry> entries = new List<Entry>();

    /// <summary>
    /// A key with no entry gets one: a new V for a class value, so callers can fill it in place,
    /// and default(V) for a struct value.
    /// </summary>
    public V GetValue(K key)
    {
        int index = IndexOf(key);
        if (index >= 0) return entries[index].value;

        V value = typeof(V).IsValueType ? default : Activator.CreateInstance<V>();
        entries.Add(new Entry { key = key, value = value });
        return value;
    }

    public void SetValue(K key, V value)
    {
        int index = IndexOf(key);
        if (index >= 0) entries[index] = new Entry { key = key, value = value };
        else entries.Add(new Entry { key = key, value = value });
    }

    private int IndexOf(K key)
    {
        for (int i = 0; i < entries.Count; i++)
        {
            if (EqualityComparer<K>.Default.Equals(entries[i].key, key)) return i;
        }

        return -1;
    }
}
