namespace Dalrivex.DesignAtoms.Model.Color
{
    public class RgbColor : Color
    {
        /// <summary>
        /// Opaque black.
        /// </summary>
        public RgbColor()
            : this(0, 0, 0, 255)
        {
        }

        public RgbColor(byte r, byte g, byte b, byte alpha, string profile = null)
            : base(alpha, profile)
        {
            R = r;
            G = g;
            B = b;
        }

        public override ColorSpace ColorSpace => ColorSpace.Rgb;

        public byte R { get; }

        public byte G { get; }

        public byte B { get; }

        public System.Drawing.Color ToGdiPlusColor()
        {
            return System.Drawing.Color.FromArgb(Alpha, R, G, B);
        }

        protected bool Equals(RgbColor other)
        {
            return R == other.R && G == other.G && B == other.B && Alpha == other.Alpha && Profile == other.Profile;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj)) return true;
            return obj != null && obj.GetType() == GetType() && Equals((RgbColor)obj);
        }

        public override int GetHashCode()
        {
            return (R << 24) | (G << 16) | (B << 8) | Alpha;
        }

        public override string ToString()
        {
            return $"rgba({R},{G},{B},{Alpha})";
        }
    }
}
