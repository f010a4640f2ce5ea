/*
 * A list of surface data records whose hash folds each record's hash, in order, into the seed 73;
 * an empty list hashes to 73.
 */
using System.Collections.Generic;

namespace Dalrivex.DesignAtoms.Model
{
    public class SurfaceDataCollection : List<SurfaceData>
    {
        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = 73;
                foreach (var surfaceData in this)
                {
                    hashCode = (hashCode * 397) ^ surfaceData.GetHashCode();
                }
                return hashCode;
            }
        }
    }
}
