namespace Dalrivex.DesignAtoms.Model.Color
{
    public class CmykColor : Color
    {
        public CmykColor(byte c, byte m, byte y, byte k, byte alpha, string profile = null)
            : base(alpha, profile)
        {
            C = c;
            M = m;
            Y = y;
            K = k;
        }

        public override ColorSpace ColorSpace => ColorSpace.Cmyk;

        public byte C { get; }

        public byte M { get; }

        public byte Y { get; }

        public byte K { get; }

        protected bool Equals(CmykColor other)
        {
            return C == other.C && M == other.M && Y == other.Y && K == other.K && Alpha == other.Alpha && Profile == other.Profile;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj)) return true;
            return obj != null && obj.GetType() == GetType() && Equals((CmykColor)obj);
        }

        public override int ToInt32()
        {
            return (C << 24) | (M << 16) | (Y << 8) | K;
        }

        public override int GetHashCode()
        {
            return ToInt32();
        }

        public override string ToString()
        {
            return $"cmyka({C},{M},{Y},{K},{Alpha})";
        }
    }
}
