using System;
using System.Collections.Generic;

namespace Quavarel.Extensions
{
    /// <summary>
    /// Visits a dictionary's entries in its enumeration order; the action must not add or remove
    /// keys.
    /// </summary>
    public static class ExtendedDictionary
    {
        public static void ForEach<K, V>(this Dictionary<K, V> dictionary, Action<K, V> action)
        {
            foreach (KeyValuePair<K, V> pair in dictionary)
            {
                action(pair.Key, pair.Value);
            }
        }

        public static void ForEachKey<K, V>(this Dictionary<K, V> dictionary, Action<K> action)
        {
            foreach (K key in dictionary.Keys)
            {
                action(key);
            }
        }

        public static void ForEachValue<K, V>(this Dictionary<K, V> dictionary, Action<V> action)
        {
            foreach (V value in dictionary.Values)
            {
                action(value);
            }
        }
    }
}
