/*
 * Converts point-based bounds to pixel bounds, and rounds fractional pixel values up while
 * tolerating tiny float error just above a whole number.
 */
using System;
using System.Drawing;

namespace Dalrivex.DesignAtoms.Rendering
{
    public static class RenderingSizeCalculator
    {
        public static RectangleF CalculatePixelBounds(RectangleF bounds, float dpi)
        {
            // Points are 1/72 inch, so at 300 dpi a 72-point width becomes 300 pixels.
            return new RectangleF(bounds.Left * dpi / 72f, bounds.Top * dpi / 72f, bounds.Width * dpi / 72f, bounds.Height * dpi / 72f);
        }

        public static int GetRoundedBounds(this float value, float delta = 0.001f)
        {
            var lowerDoubleValue = Math.Floor(value);
            var upperDoubleValue = Math.Ceiling(value);

            // With the default delta, 100.0004 rounds down to 100, but 100.2 rounds up to 101.
            if (value - lowerDoubleValue < delta)
            {
                return System.Convert.ToInt32(lowerDoubleValue);
            }
            else
            {
                return System.Convert.ToInt32(upperDoubleValue);
            }
        }
    }
}
