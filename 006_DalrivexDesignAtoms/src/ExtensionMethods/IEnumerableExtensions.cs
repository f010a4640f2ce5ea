/*
 * LINQ-style helpers. SliceWhile lazily yields elements until the first one that fails the
 * predicate, optionally including that element. Empty negates Any, and ForEach runs an action on
 * every element at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalrivex.DesignAtoms.ExtensionMethods
{
    public static class IEnumerableExtensions
    {
        /// <summary>
        /// Example: [1, 2, 5, 3] with x &lt; 3 yields 1, 2, and with includeThreshold it yields 1,
        /// 2, 5. Elements after the stopping one are never read, and nothing runs until
        /// enumeration.
        /// </summary>
        public static IEnumerable<T> SliceWhile<T>(this IEnumerable<T> collection, Func<T, bool> include,
            bool includeThreshold = false)
        {
            foreach (var element in collection)
            {
                if (include(element))
                {
                    yield return element;
                }
                else
                {
                    if (includeThreshold)
                    {
                        yield return element;
                        yield break;
                    }
                    yield break;
                }
            }
        }

        public static bool Empty<T>(this IEnumerable<T> source)
        {
            return !source.Any();
        }

        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
                action(item);
        }
    }
}
