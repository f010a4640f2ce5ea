namespace Dalrivex.DesignAtoms.Model
{
    /// <summary>
    /// surface names or surface indexes
    /// </summary>
    public class SurfaceBinding
    {
        /// <summary>
        /// Each constructor sets either names or indexes and leaves the other null.
        /// </summary>
        public SurfaceBinding()
        {
        }

        public SurfaceBinding(string name)
        {
            this.SurfaceNames = new[] { name };
        }

        public SurfaceBinding(string[] names)
        {
            this.SurfaceNames = names;
        }

        public SurfaceBinding(int surfaceIndex)
        {
            this.SurfaceIndexes = new[] { surfaceIndex };
        }

        public SurfaceBinding(int[] surfaceIndexes)
        {
            this.SurfaceIndexes = surfaceIndexes;
        }

        /// <summary>
        /// Gets or sets a surface names
        /// </summary>
        public string[] SurfaceNames { get; set; }

        /// <summary>
        /// Gets or sets a surface indexes
        /// </summary>
        public int[] SurfaceIndexes { get; set; }

        /// <summary>
        /// Gets a flag that indicates if the one surface is used
        /// </summary>
        public bool IsSingleBinding => (SurfaceNames != null && SurfaceNames.Length == 1) || (SurfaceIndexes != null && SurfaceIndexes.Length == 1);

        /// <summary>
        /// Names are folded before indexes, each in order, so reordering changes the hash. Null
        /// arrays are skipped. Unchecked lets the multiplication wrap.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = 83;
                if (SurfaceNames != null)
                {
                    foreach (var surfaceName in SurfaceNames)
                    {
                        hashCode = (hashCode * 397) ^ surfaceName?.GetHashCode() ?? 0;
                    }
                }

                if (SurfaceIndexes != null)
                {
                    foreach (var surfaceIndex in SurfaceIndexes)
                    {
                        hashCode = (hashCode * 397) ^ surfaceIndex.GetHashCode();
                    }
                }

                return hashCode;
            }
        }
    }
}
