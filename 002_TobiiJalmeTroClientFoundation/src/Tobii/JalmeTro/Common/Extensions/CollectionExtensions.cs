using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Tobii.JalmeTro.Common.Extensions
{
    /// <summary>
    /// Extensions for sequences and dictionaries.
    /// </summary>
    public static class CollectionExtensions
    {
        /// <summary>
        /// Splits a sequence into groups by key, each in the order of the sequence.
        /// </summary>
        public static IDictionary<TKey, List<T>> Partition<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector)
        {
            var partitions = new Dictionary<TKey, List<T>>();
            foreach (T item in source)
            {
                TKey key = keySelector(item);
                List<T> partition;
                if (!partitions.TryGetValue(key, out partition))
                {
                    partitions[key] = partition = new List<T>();
                }

                partition.Add(item);
            }

            return partitions;
        }

        public static HashSet<T> ToSet<T>(this IEnumerable<T> source)
        {
            return new HashSet<T>(source);
        }

        /// <summary>
        /// Removes the key; removing a key that isn't there does nothing.
        /// </summary>
        public static bool Remove<TKey, TValue>(this ConcurrentDictionary<TKey, TValue> dictionary, TKey key)
        {
            TValue removed;
            return dictionary.TryRemove(key, out removed);
        }

        /// <summary>
        /// Gets the value of the key, adding the one that the factory creates when the key isn't there.
        /// </summary>
        public static TValue GetValue<TKey, TValue>(this ConcurrentDictionary<TKey, TValue> dictionary, TKey key, Func<TValue> factory)
        {
            return dictionary.GetOrAdd(key, k => factory());
        }
    }
}
