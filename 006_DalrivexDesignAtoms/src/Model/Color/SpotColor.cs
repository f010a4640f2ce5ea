namespace Dalrivex.DesignAtoms.Model.Color
{
    /// <summary>
    /// A colour printed with a spot ink; Tint is the ink's amount (255 is full strength).
    /// </summary>
    public class SpotColor : Color
    {
        public SpotColor(Ink ink, byte tint, byte alpha)
            : base(alpha)
        {
            Ink = ink;
            Tint = tint;
        }

        public override ColorSpace ColorSpace => ColorSpace.Spot;

        public Ink Ink { get; }

        public byte Tint { get; }

        protected bool Equals(SpotColor other)
        {
            return Equals(Ink, other.Ink) && Tint == other.Tint && Alpha == other.Alpha;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj)) return true;
            return obj != null && obj.GetType() == GetType() && Equals((SpotColor)obj);
        }

        public override int ToInt32()
        {
            return (Alpha << 8) | Tint;
        }

        public override int GetHashCode()
        {
            return ToInt32() ^ (Ink?.GetHashCode() ?? 0);
        }

        public override string ToString()
        {
            return $"spot({Ink?.Name},{Tint},{Alpha})";
        }
    }
}
