/*
 * Thin wrappers over the graphics library's unit converter for moving between points and pixels at
 * a given resolution.
 */
using System.Drawing;
using Dalrivex.GraphicsMill;

namespace Dalrivex.DesignAtoms.Utils
{
    public static class Units
    {
        /// <summary>
        /// The cast drops the fraction, so 41.9 pixels becomes 41. The rectangle overload inherits
        /// this, so its position and size land on whole pixels.
        /// </summary>
        public static int ConvertPointsToPixels(float dpi, float points)
        {
            return (int)UnitConverter.ConvertUnitsToPixels(dpi, points, Dalrivex.GraphicsMill.Unit.Point);
        }

        public static float ConvertPixelsToPoints(float dpi, int pixels)
        {
            return UnitConverter.ConvertPixelsToUnits(dpi, pixels, Dalrivex.GraphicsMill.Unit.Point);
        }

        public static RectangleF ConvertPointsToPixels(float dpi, RectangleF pointRect)
        {
            return new RectangleF(ConvertPointsToPixels(dpi, pointRect.X), ConvertPointsToPixels(dpi, pointRect.Y), ConvertPointsToPixels(dpi, pointRect.Width), ConvertPointsToPixels(dpi, pointRect.Height));
        }
    }
}
