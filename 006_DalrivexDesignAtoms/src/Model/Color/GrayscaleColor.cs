/*
 * Immutable 8-bit grayscale color with alpha and an optional profile name; equality compares gray
 * level, alpha and profile, while the hash packs only gray and alpha into an int.
 */
namespace Dalrivex.DesignAtoms.Model.Color
{
    public class GrayscaleColor : Color
    {
        public GrayscaleColor(byte l, byte alpha, string profile = null)
            : base(alpha, profile)
        {
            L = l;
        }

        public override ColorSpace ColorSpace => ColorSpace.Grayscale;

        public byte L { get; }

        protected bool Equals(GrayscaleColor other)
        {
            return L == other.L && Alpha == other.Alpha && Profile == other.Profile;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj)) return true;
            return obj != null && obj.GetType() == GetType() && Equals((GrayscaleColor)obj);
        }

        public override int ToInt32()
        {
            // Alpha goes to bits 8-15 and L to bits 0-7, e.g. Alpha 255 and L 128 give 0xFF80.
            return (Alpha << 8) | L;
        }

        public override int GetHashCode()
        {
            return ToInt32();
        }

        public override string ToString()
        {
            return $"graya({L},{Alpha})";
        }
    }
}
