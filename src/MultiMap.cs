/*
 * Maps each key to a list of values, enumerating as flat key-value pairs, one per stored value.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class MultiMap<K, V> : IEnumerable<KeyValuePair<K, V>>
{
    Dictionary<K, List<V>> _dictionary = new Dictionary<K, List<V>>();

    public void Add(K key, V value)
    {
        if (_dictionary.TryGetValue(key, out var values))
        {
            values.Add(value);
        }
        else
        {
            values = new List<V>();
            values.Add(value);
            _dictionary[key] = values;
        }
    }

    /// <summary>
    /// Empties every value list but keeps the keys, so Keys still lists them while they enumerate
    /// nothing.
    /// </summary>
    public void Clear()
    {
        foreach (var kvp in _dictionary)
        {
            kvp.Value.Clear();
        }
    }

    public IEnumerable<K> Keys
    {
        get
        {
            return _dictionary.Keys;
        }
    }

    /// <summary>
    /// Reading a missing key inserts and returns a new empty list, so lookups add keys and the
    /// returned list can be edited directly.
    /// </summary>
    public List<V> this[K key]
    {
        get
        {
            if (!_dictionary.TryGetValue(key, out var result))
            {
                result = new List<V>();
                _dictionary[key] = result;
            }

            return result;
        }
    }

    public IEnumerator<KeyValuePair<K, V>> GetEnumerator()
    {
        foreach (KeyValuePair<K, List<V>> pair in _dictionary)
        {
            foreach (var item in pair.Value)
            {
                yield return new KeyValuePair<K, V>(pair.Key, item);
            }
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    /// <summary>
    /// Sums list lengths on each call, so it counts values, not keys.
    /// </summary>
    public int Count => _dictionary.Aggregate(0, (acc, pair) => acc + pair.Value.Count);
}
