/*
 * Lazily yields the sequence with one item inserted before the first element for which isBefore is
 * false, or appended at the end when there is none.
 */
using System;
using System.Collections.Generic;

namespace ZaldeTia
{
    internal static class IEnumerableExtension
    {
        public static IEnumerable<T> InsertAfter<T>(this IEnumerable<T> enumerable, Predicate<T> isBefore, T itemToAdd)
        {
            bool added = false;
            foreach (T item in enumerable)
            {
                // Example: inserting 5 into 1,3,7 with x < 5 yields 1,3,5,7; an empty source
                // yields just 5.
                if (!added && !isBefore.Invoke(item))
                {
                    yield return itemToAdd;
                    added = true;
                }

                yield return item;
            }

            if (!added)
            {
                yield return itemToAdd;
            }
        }
    }
}
