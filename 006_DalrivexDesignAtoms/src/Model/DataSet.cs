/*
 * Holds the collection of per-surface data records and derives a hash from it: the seed 71 is
 * combined, in collection order, with each record's hash, and stays 71 when the collection is
 * null.
 */
using Dalrivex.DesignAtoms.Model.CustomData;

namespace Dalrivex.DesignAtoms.Model
{
    public class DataSet
    {
        /// <summary>
        /// Gets or sets a <see cref="SurfaceDataCollection"/>.
        /// </summary>
        public SurfaceDataCollection SurfacesData { get; set; }

        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = 71;
                if (SurfacesData != null)
                {
                    foreach (var surfaceData in SurfacesData)
                    {
                        hashCode = (hashCode * 397) ^ surfaceData.GetHashCode();
                    }
                }

                return hashCode;
            }
        }
    }
}
