using System;

namespace Dalrivex.GraphicsMill
{
    /// <summary>A named ink of a spot colour, with the colour that stands for it on screen and its solidity.</summary>
    [Serializable]
    public sealed class Ink : ICloneable
    {
        public Ink(string name, Color alternativeColor)
            : this(name, alternativeColor, 0f)
        {
        }

        public Ink(string name, Color alternativeColor, float solidity)
        {
            if (name == null)
                throw new ArgumentNullException("name");
            if (alternativeColor == null)
                throw new ArgumentNullException("alternativeColor");
            Name = name;
            AlternativeColor = alternativeColor;
            Solidity = solidity;
        }

        public string Name { get; set; }

        public Color AlternativeColor { get; set; }

        /// <summary>Gets or sets how much the ink hides what lies beneath it, from 0 to 1.</summary>
        public float Solidity { get; set; }

        public object Clone()
        {
            return new Ink(Name, (Color)AlternativeColor.Clone(), Solidity);
        }

        public override bool Equals(object obj)
        {
            Ink other = obj as Ink;
            return other != null && other.Name == Name && other.Solidity == Solidity && Equals(other.AlternativeColor, AlternativeColor);
        }

        public override int GetHashCode()
        {
            return (Name ?? string.Empty).GetHashCode() ^ Solidity.GetHashCode();
        }
    }
}
