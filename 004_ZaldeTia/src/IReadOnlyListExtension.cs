using System.Collections.Generic;

namespace ZaldeTia
{
    /// <summary>
    /// Reverse iteration that reads by index lazily without copying the list.
    /// </summary>
    internal static class IReadOnlyListExtension
    {
        /// <summary>
        /// Returns elements of the list in reversed order.
        /// </summary>
        /// <typeparam name="T">Type of elements stored in the list.</typeparam>
        /// <param name="list">The list to iterate over.</param>
        /// <returns>Elements of the list in reversed order.</returns>
        public static IEnumerable<T> ReverseView<T>(this IReadOnlyList<T> list)
        {
            // An empty list yields nothing; the count is read once, when enumeration starts.
            for (int i = list.Count - 1; i >= 0; i--)
            {
                yield return list[i];
            }
        }
    }
}
