/*
 * Small LINQ helpers: appending one element to a sequence, and folding a sequence's element hash
 * codes into one nullable value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Dalrivex.DesignAtoms.ExtensionMethods
{
    public static class CollectionExtensionMethods
    {
        public static IEnumerable<T> Concat<T>(this IEnumerable<T> collection, T element)
        {
            return collection.Concat(new [] { element });
        }

        /// <summary>
        /// Null or empty input gives null rather than 0. The sequence is enumerated up to three
        /// times (Count, First, foreach), and an item that is null throws on GetHashCode.
        /// </summary>
        public static int? GetCollectionHashCode<T>(this IEnumerable<T> collection)
        {
            if (collection == null || collection.Count() == 0)
                return null;

            var hashValue = collection.First().GetHashCode();

            foreach (var item in collection)
                hashValue = CombineHashCodes(hashValue, item.GetHashCode());

            return hashValue;
        }

        private static int CombineHashCodes(int h1, int h2) 
        {
            // Computes h1 * 33 XOR h2; e.g. h1 = 1, h2 = 2 gives (32 + 1) ^ 2 = 35.
            return ((h1 << 5) + h1) ^ h2;
        }
    }
}
