using System.Collections.Generic;

namespace ZaldeTia
{
    internal static class HashSetExtension
    {
        /// <summary>
        /// Retrieves value equal to <paramref name="value"/> from <paramref name="hashSet"/> or returns <paramref name="value"/> if it is not present.
        /// </summary>
        /// <typeparam name="T">Element type of <paramref name="hashSet"/>.</typeparam>
        /// <param name="hashSet">Hash set to search in.</param>
        /// <param name="value">Value to search for.</param>
        /// <returns>Value from <paramref name="hashSet"/> if present, <paramref name="value"/> otherwise.</returns>
        public static T GetValueOrGiven<T>(this HashSet<T> hashSet, T value)
        {
            // Useful for getting the instance already stored in the set, which can differ from an
            // equal value passed in, so callers can reuse one shared instance.
            return hashSet.TryGetValue(value, out T? actualValue) ? actualValue : value;
        }
    }
}
