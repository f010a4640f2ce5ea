/*
 * Combines hash codes by multiplying the running hash by 37 and adding the next one, starting from
 * StartHash.
 */
using System;

namespace Dalrivex.GraphicsMill
{
    internal class Hash
    {
        private static Int32 Multiplier = 37;
        public static Int32 StartHash = 17;

        private Hash()
        {
        }

        public static Int32 CombineHash(Int32 hash1, Int32 hash2)
        {
            // Example: CombineHash(17, 5) = 17*37+5 = 634.
            return hash1 * Multiplier + hash2;
        }
    }
}
