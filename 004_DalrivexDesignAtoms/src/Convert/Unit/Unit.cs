using System;
using System.Globalization;

namespace Dalrivex.DesignAtoms.Convert.Unit
{
    /// <summary>
    /// A length with its unit, for example "12pt", "3mm" or "50%". A number without a unit is in
    /// pixels. Empty is no length at all.
    /// </summary>
    public struct Unit
    {
        public static readonly Unit Empty = new Unit();

        private static readonly (string Suffix, UnitType Type)[] _suffixes =
        {
            ("px", UnitType.Pixel), ("pt", UnitType.Point), ("pc", UnitType.Pica), ("in", UnitType.Inch),
            ("mm", UnitType.Mm), ("cm", UnitType.Cm), ("%", UnitType.Percentage), ("em", UnitType.Em),
            ("ex", UnitType.Ex)
        };

        public Unit(double value, UnitType type)
        {
            Value = value;
            Type = type;
        }

        public double Value { get; }

        /// <summary>
        /// The unit; an empty length has none (0).
        /// </summary>
        public UnitType Type { get; }

        public bool IsEmpty => Type == 0;

        public static Unit Point(int n)
        {
            return new Unit(n, UnitType.Point);
        }

        public static Unit Percentage(double n)
        {
            return new Unit(n, UnitType.Percentage);
        }

        public static Unit Parse(string s)
        {
            return Parse(s, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Reads a number followed by an optional unit suffix (px, pt, pc, in, mm, cm, %, em, ex),
        /// ignoring case and surrounding blanks. An empty string gives Empty.
        /// </summary>
        public static Unit Parse(string s, CultureInfo culture)
        {
            var text = (s ?? string.Empty).Trim();
            if (text.Length == 0)
                return Empty;

            var type = UnitType.Pixel;
            foreach (var suffix in _suffixes)
            {
                if (text.EndsWith(suffix.Suffix, StringComparison.OrdinalIgnoreCase))
                {
                    type = suffix.Type;
                    text = text.Substring(0, text.Length - suffix.Suffix.Length).Trim();
                    break;
                }
            }

            if (!double.TryParse(text, NumberStyles.Float, culture, out var value))
                throw new FormatException($"'{s}' is not a valid length.");

            return new Unit(value, type);
        }

        public string ToString(CultureInfo culture)
        {
            if (IsEmpty)
                return string.Empty;

            foreach (var suffix in _suffixes)
            {
                if (suffix.Type == Type)
                    return Value.ToString(culture) + suffix.Suffix;
            }

            return Value.ToString(culture);
        }

        public override string ToString()
        {
            return ToString(CultureInfo.CurrentCulture);
        }

        public override bool Equals(object obj)
        {
            return obj is Unit other && other.Type == Type && other.Value.Equals(Value);
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode() ^ (int)Type;
        }
    }
}
