/*
 * Lazily yields each element whose key has not been seen before, keeping the first occurrence and
 * the source order.
 */
using System;
using System.Collections.Generic;

namespace velridex.VelteLin
{
    public static class LINQFunctions
    {
        public static IEnumerable<TSource> DistinctBy<TSource, TKey>
            (this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            HashSet<TKey> knownKeys = new HashSet<TKey>();
            foreach (TSource element in source)
            {
                // HashSet.Add returns false for a repeated key, so later duplicates are skipped
                // under the key type's default equality.
                if (knownKeys.Add(keySelector(element)))
                {
                    yield return element;
                }
            }
        }
    }
}
