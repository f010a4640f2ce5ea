/*
 * Wraps an optional vector path used as an item mask, with cloning, equality within the default
 * tolerance, and a hash taken from the path.
 */
namespace Dalrivex.DesignAtoms.Model
{
    using Dalrivex.DesignAtoms.Model.Math;

    public class ItemMask
    {
        public Path VectorMask { get; set; }

        public ItemMask Clone()
        {
            // A null mask stays null; otherwise the path's clone is kept only if it is a Path.
            return new ItemMask { VectorMask = this.VectorMask?.Clone() as Path };
        }

        protected bool Equals(ItemMask other)
        {
            // Compares the paths using the shared default tolerance; when this mask has no path,
            // the two masks are equal only if the other has none either.
            return VectorMask?.Equals(other.VectorMask, Math.Utils.DefaultTolerance) ?? other.VectorMask == null;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((ItemMask)obj);
        }

        public override int GetHashCode()
        {
            return VectorMask?.GetHashCode() ?? 0;
        }
    }
}
