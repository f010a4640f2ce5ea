using System;

namespace Dalrivex.GraphicsMill
{
    /// <summary>Converts lengths between units and pixels at a resolution.</summary>
    public static class UnitConverter
    {
        /// <summary>Converts a length in the unit to pixels at the resolution in dots per inch.</summary>
        public static float ConvertUnitsToPixels(float dpi, float value, Unit unit)
        {
            return unit == Unit.Pixel ? value : value / UnitsPerInch(unit) * dpi;
        }

        /// <summary>Converts a length in pixels at the resolution in dots per inch to the unit.</summary>
        public static float ConvertPixelsToUnits(float dpi, float pixels, Unit unit)
        {
            return unit == Unit.Pixel ? pixels : pixels / dpi * UnitsPerInch(unit);
        }

        private static float UnitsPerInch(Unit unit)
        {
            switch (unit)
            {
                case Unit.Inch: return 1f;
                case Unit.Mm: return 25.4f;
                case Unit.Cm: return 2.54f;
                case Unit.M: return 0.0254f;
                case Unit.Point: return 72f;
                case Unit.Pica: return 6f;
                case Unit.Twip: return 1440f;
                case Unit.Document: return 300f;
                default: throw new ArgumentException(ExceptionMessages.ENUM_WRONG_VALUE, "unit");
            }
        }
    }
}
