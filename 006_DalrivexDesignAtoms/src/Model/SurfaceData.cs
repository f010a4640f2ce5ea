/*
 * Pairs a binding that picks target surfaces by name or index with a list of item data and a flag
 * that chooses whether iteration runs over surfaces first. Its hash mixes the binding, then each
 * data entry in order, then the flag, starting from seed 79.
 */
namespace Dalrivex.DesignAtoms.Model
{
    public class SurfaceData
    {
        /// <summary>
        /// indexes or names
        /// </summary>
        public SurfaceBinding SurfaceBinding { get; set; }

        public System.Collections.Generic.List<ItemsData> Data { get; set; }

        public bool IterateOverSurfacesFirst { get; set; }

        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = 79;
                hashCode = (hashCode * 397) ^ this.SurfaceBinding?.GetHashCode() ?? 0;
                if (Data != null)
                {
                    foreach (var itemsData in Data)
                    {
                        hashCode = (hashCode * 397) ^ itemsData?.GetHashCode() ?? 0;
                    }
                }

                hashCode = (hashCode * 397) ^ IterateOverSurfacesFirst.GetHashCode();
                return hashCode;
            }
        }
    }
}
