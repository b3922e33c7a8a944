/*
 * Lets any collection of key/value pairs, such as a dictionary, take Add(key, value) by wrapping
 * the two in a KeyValuePair.
 */
using System.Collections.Generic;

namespace ZaldeTia
{
    internal static class ICollectionExtension
    {
        public static void Add<TKey, TValue>(
            this ICollection<KeyValuePair<TKey, TValue>> collection,
            TKey key,
            TValue value)
        {
            collection.Add(new KeyValuePair<TKey, TValue>(key, value));
        }
    }
}
