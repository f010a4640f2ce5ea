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

        public RgbColor(byte r, byte g, byte b, byte alpha = 255, string profile = null)
            : base(alpha, profile)
        {
            R = r;
            G = g;
            B = b;
        }

        /// <summary>
        /// A copy of an RGB colour. Other colour spaces need colour management to become RGB and
        /// are refused.
        /// </summary>
        public RgbColor(Color color)
            : this(AsRgb(color).R, AsRgb(color).G, AsRgb(color).B, color.Alpha, color.Profile)
        {
        }

        private static RgbColor AsRgb(Color color)
        {
            return color as RgbColor ?? throw new System.NotSupportedException($"A {color.ColorSpace} colour cannot be copied as RGB.");
        }

        public static RgbColor White => RgbColors.White;

        public static RgbColor Transparent => RgbColors.Transparent;

        public static RgbColor Black => RgbColors.Black;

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

        public override int ToInt32()
        {
            return (Alpha << 24) | (R << 16) | (G << 8) | B;
        }

        public override int GetHashCode()
        {
            return ToInt32();
        }

        public override string ToString()
        {
            return $"rgba({R},{G},{B},{Alpha})";
        }
    }
}
