namespace Dalrivex.DesignAtoms.Model.Color
{
    /// <summary>
    /// A CIE Lab colour: L from 0 to 100 (stored in a byte), a and b as signed bytes.
    /// </summary>
    public class LabColor : Color
    {
        public LabColor(byte l, sbyte a, sbyte b, byte alpha, string profile = null)
            : base(alpha, profile)
        {
            L = l;
            A = a;
            B = b;
        }

        public override ColorSpace ColorSpace => ColorSpace.Lab;

        public byte L { get; }

        public sbyte A { get; }

        public sbyte B { get; }

        protected bool Equals(LabColor other)
        {
            return L == other.L && A == other.A && B == other.B && Alpha == other.Alpha && Profile == other.Profile;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj)) return true;
            return obj != null && obj.GetType() == GetType() && Equals((LabColor)obj);
        }

        public override int ToInt32()
        {
            return (Alpha << 24) | (L << 16) | ((byte)A << 8) | (byte)B;
        }

        public override int GetHashCode()
        {
            return ToInt32();
        }

        public override string ToString()
        {
            return $"laba({L},{A},{B},{Alpha})";
        }
    }
}
