/*
 * Compares two collections element by element with a comparer, treating a compare result of zero
 * as equal, and keeps one shared float comparer for the float overload.
 */
using System.Collections.Generic;
using Dalrivex.DesignAtoms.Model.Math;

namespace Dalrivex.DesignAtoms.Model.Utils
{
    class CollectionUtils
    {
        private static IComparer<float> _floatComparer;
  
        public static bool EqualsOfCollection(ICollection<float> a, ICollection<float> b)
        {
            return EqualsOfCollection(a, b, GetFloatComparer());
        }

        public static bool EqualsOfCollection<T>(ICollection<T> a, ICollection<T> b, IComparer<T> comparer)
        {
            // Two nulls are equal, a single null is not, and differing counts fail before any
            // element is compared.
            if (a == null && b == null)
            {
                return true;
            }

            if (a == null || b == null)
            {
                return false;
            }

            if (a.Count != b.Count)
            {
                return false;
            }

            // Both collections are walked in enumeration order; the counts already match, so b
            // never runs out before a.
            using var bEnumerator = b.GetEnumerator();
            foreach (var item in a)
            {
                bEnumerator.MoveNext();
                var other = bEnumerator.Current;
                    
                if (comparer.Compare(item, other) != 0)
                {
                    return false;
                }
            }

            return true;
        }

        public static IComparer<float> GetFloatComparer()
        {
            // Created on first use and reused afterwards.
            return _floatComparer ?? (_floatComparer = new FloatComparer());
        }
    }
}
