using System;
using System.Drawing;

namespace Dalrivex.DesignAtoms.Model.Math
{
    /// <summary>
    /// Number helpers of the model: tolerant comparisons and conversions between points (1/72
    /// inch) and pixels at a given resolution.
    /// </summary>
    public static class Utils
    {
        public const double DefaultTolerance = 0.0001;

        public static bool EqualsOfFloatNumbers(double a, double b, double tolerance = DefaultTolerance)
        {
            return System.Math.Abs(a - b) < tolerance;
        }

        public static bool EqualsOfNullableFloats(double? a, double? b, double tolerance = DefaultTolerance)
        {
            if (a == null || b == null)
                return a == null && b == null;
            return EqualsOfFloatNumbers(a.Value, b.Value, tolerance);
        }

        public static bool EqualsOfRectangleF(RectangleF a, RectangleF b, double tolerance = DefaultTolerance)
        {
            return EqualsOfFloatNumbers(a.X, b.X, tolerance) && EqualsOfFloatNumbers(a.Y, b.Y, tolerance)
                && EqualsOfFloatNumbers(a.Width, b.Width, tolerance) && EqualsOfFloatNumbers(a.Height, b.Height, tolerance);
        }

        public static bool EqualsOfPointF(System.Drawing.PointF a, System.Drawing.PointF b, double tolerance = DefaultTolerance)
        {
            return EqualsOfFloatNumbers(a.X, b.X, tolerance) && EqualsOfFloatNumbers(a.Y, b.Y, tolerance);
        }

        public static bool EqualsOfPointF(PointF a, PointF b, double tolerance = DefaultTolerance)
        {
            return EqualsOfFloatNumbers(a.X, b.X, tolerance) && EqualsOfFloatNumbers(a.Y, b.Y, tolerance);
        }

        public static double ConvertDegreeToRadian(double angle)
        {
            return angle * System.Math.PI / 180.0;
        }

        public static float ConvertPixelsToPoints(float dpi, float pixels)
        {
            return pixels * 72f / dpi;
        }

        public static RectangleF ConvertPixelsToPoints(float dpi, RectangleF rectangle)
        {
            return new RectangleF(ConvertPixelsToPoints(dpi, rectangle.X), ConvertPixelsToPoints(dpi, rectangle.Y),
                ConvertPixelsToPoints(dpi, rectangle.Width), ConvertPixelsToPoints(dpi, rectangle.Height));
        }

        /// <summary>
        /// Converts each value; null gives null.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<float> ConvertPixelsToPoints(float dpi, System.Collections.Generic.IEnumerable<float> pixels)
        {
            return pixels == null ? null : System.Linq.Enumerable.Select(pixels, value => ConvertPixelsToPoints(dpi, value));
        }

        public static float ConvertPointsToPixels(float dpi, float points)
        {
            return points * dpi / 72f;
        }

        public static RectangleF ConvertPointsToPixels(float dpi, RectangleF rectangle)
        {
            return new RectangleF(ConvertPointsToPixels(dpi, rectangle.X), ConvertPointsToPixels(dpi, rectangle.Y),
                ConvertPointsToPixels(dpi, rectangle.Width), ConvertPointsToPixels(dpi, rectangle.Height));
        }

        public static RotatedRectangleF ConvertPointsToPixels(float dpi, RotatedRectangleF rectangle)
        {
            var result = rectangle.Clone();
            result.Scale(dpi / 72f, dpi / 72f);
            return result;
        }

        public static Path ConvertPointsToPixels(float dpi, Path path)
        {
            var result = path.Clone();
            result.Scale(dpi / 72f, dpi / 72f);
            return result;
        }

        public static PointF ConvertPointsToPixelsFloat(float dpi, PointF point)
        {
            return new PointF(ConvertPointsToPixels(dpi, point.X), ConvertPointsToPixels(dpi, point.Y));
        }

        public static float ConvertPointsToPixelsFloat(float dpi, float points)
        {
            return ConvertPointsToPixels(dpi, points);
        }

        /// <summary>
        /// The largest size with the aspect ratio of width by height that fits into maxWidth by
        /// maxHeight.
        /// </summary>
        public static SizeF GetFitSize(float width, float height, float maxWidth, float maxHeight)
        {
            if (width <= 0 || height <= 0)
                return new SizeF(0, 0);
            var scale = System.Math.Min(maxWidth / width, maxHeight / height);
            return new SizeF(width * scale, height * scale);
        }

        public static float RoundFloat(this float value, int digits)
        {
            return (float)System.Math.Round(value, digits);
        }

        /// <summary>
        /// Multiplies the value by the scale and keeps the result within min and max where they are given.
        /// </summary>
        public static float ScaleFloat(this float value, float scale, float? min, float? max)
        {
            var result = value * scale;
            if (result < min) return min.Value;
            if (result > max) return max.Value;
            return result;
        }
    }
}
