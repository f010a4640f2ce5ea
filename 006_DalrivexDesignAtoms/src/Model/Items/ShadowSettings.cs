using Dalrivex.DesignAtoms.Model.Color;

namespace Dalrivex.DesignAtoms.Model.Items
{
    using Color = Dalrivex.DesignAtoms.Model.Color.Color;

    /// <summary>
    /// Drop shadow of text: its colour, the direction it falls in (degrees), how far it falls and
    /// how wide it blurs (points).
    /// </summary>
    public class ShadowSettings
    {
        public Color Color { get; set; }

        public float Angle { get; set; }

        public float? Distance { get; set; }

        public float? Size { get; set; }

        public ShadowSettings Clone()
        {
            return (ShadowSettings)MemberwiseClone();
        }

        protected bool Equals(ShadowSettings other)
        {
            return Equals(Color, other.Color)
                && Model.Math.Utils.EqualsOfFloatNumbers(Angle, other.Angle)
                && EqualsOfOptionalFloats(Distance, other.Distance)
                && EqualsOfOptionalFloats(Size, other.Size);
        }

        /// <summary>
        /// Two unset values are equal; a set value equals only a set value within the tolerance.
        /// </summary>
        private static bool EqualsOfOptionalFloats(float? a, float? b)
        {
            return a.HasValue == b.HasValue && (!a.HasValue || Model.Math.Utils.EqualsOfFloatNumbers(a.Value, b.Value));
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj.GetType() == GetType() && Equals((ShadowSettings)obj);
        }

        public override int GetHashCode()
        {
            return Color?.GetHashCode() ?? 0;
        }
    }
}
