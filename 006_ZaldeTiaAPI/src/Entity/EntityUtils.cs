using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace ZaldeTia.API.Entity
{
    /// <summary>
    /// Class containing extension methods used by entity classes.
    ///</summary>
    internal static class EntityUtils {

        /// <summary>
        /// Retrieves entity corresponding to the id if held in memory, generates new one if not.
        ///</summary>
        ///<param name="dictionary">dictionary to query</param>
        ///<param name="key">entity id</param>
        ///<param name="generator">method to generate the entity</param>
        public static TValue GetValueOrAdd<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, Func<TValue> generator){
            // The generator runs only on a miss, so each key gets at most one generated value and
            // later calls return that same instance; the dictionary is not locked, so concurrent
            // callers could both miss and the second Add would throw.
            if(!dictionary.TryGetValue(key, out var x)) {
                x = generator();
                dictionary.Add(key, x);
            }
            return x;
        }

    }
}
