using Dalrivex.DesignAtoms.Model.Color;

namespace Dalrivex.DesignAtoms.Model.Items
{
    using Color = Dalrivex.DesignAtoms.Model.Color.Color;

    /// <summary>
    /// Outline of text: its colour, width (points) and how its corners are joined.
    /// </summary>
    public class StrokeSettings
    {
        public Color Color { get; set; }

        public float Size { get; set; }

        public LineJoin LineJoin { get; set; }

        public StrokeSettings Clone()
        {
            return (StrokeSettings)MemberwiseClone();
        }

        protected bool Equals(StrokeSettings other)
        {
            return Equals(Color, other.Color)
                && Model.Math.Utils.EqualsOfFloatNumbers(Size, other.Size)
                && LineJoin == other.LineJoin;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj.GetType() == GetType() && Equals((StrokeSettings)obj);
        }

        public override int GetHashCode()
        {
            return Color?.GetHashCode() ?? 0;
        }
    }
}
