namespace Dalrivex.DesignAtoms.Model.Color
{
    /// <summary>
    /// A named printing ink with the colour that shows it on screen and its solidity (0 to 1,
    /// how much it covers the inks below).
    /// </summary>
    public class Ink
    {
        public Ink(string name, Color alternativeColor, float solidity)
        {
            Name = name;
            AlternativeColor = alternativeColor;
            Solidity = solidity;
        }

        public string Name { get; }

        public Color AlternativeColor { get; }

        public float Solidity { get; }

        protected bool Equals(Ink other)
        {
            return Name == other.Name && Equals(AlternativeColor, other.AlternativeColor) && Solidity.Equals(other.Solidity);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj)) return true;
            return obj != null && obj.GetType() == GetType() && Equals((Ink)obj);
        }

        public override int GetHashCode()
        {
            return Name?.GetHashCode() ?? 0;
        }
    }
}
