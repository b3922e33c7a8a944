/*
 * Returns the index of the first element matching the predicate, scanning from 0, or -1 when none
 * match or the list is empty.
 */
using System;
using System.Collections.Generic;

namespace ZaldeTia
{
    internal static class IListExtension
    {
        public static int FindIndex<T>(this IList<T> list, Predicate<T> predicate)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (predicate.Invoke(list[i])) 
                {
                    return i;
                }
            }

            return -1;
        }
    }
}
