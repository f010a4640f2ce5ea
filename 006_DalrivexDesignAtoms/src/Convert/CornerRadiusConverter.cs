/*
 * Turns a border-radius style string into four corner radii in points for a given rectangle. Each
 * SizeF holds a horizontal radius as Width and a vertical one as Height. Convert uses the text
 * before a "/" for horizontal radii and the text after it for vertical ones, and without a slash
 * the same text serves both. GetRadiuses parses one to four space-separated tokens in points, px
 * or %, and expands shorthand to four values. CombineRadiuses pairs the two lists, and Normalize
 * shrinks radii that overflow an edge. Malformed text yields null; only a null argument throws.
 */
using System;
using System.Drawing;
using System.Globalization;
using Dalrivex.DesignAtoms.Model.Math;

namespace Dalrivex.DesignAtoms.Convert
{
    public class CornerRadiusConverter
    {
        enum MeasureKind
        {
            Point,
            Pixel,
            Percent
        }

        /// <summary>
        /// Supplies the width and height that percentages and overflow checks are measured against.
        /// </summary>
        private RectangleF _rectangle;
        /// <summary>
        /// DPI used only to turn px values into points.
        /// </summary>
        private float _targetDpi;

        public CornerRadiusConverter(RectangleF rectangle, float targetDpi)
        {
            _rectangle = rectangle;
            _targetDpi = targetDpi;
        }

        public SizeF[] Convert(string radiusString)
        {
            if (radiusString == null)
                throw new ArgumentNullException(nameof(radiusString));

            if (!radiusString.Contains("/"))
            {
                return Normalize(
                    CombineRadiuses(
                            GetRadiuses(radiusString, true),
                            GetRadiuses(radiusString, false)));
            }
            else
            {
                // Only the first two segments are read, and any text after a second "/" is
                // ignored. An empty side such as "10/" makes GetRadiuses return null, so the whole
                // result is null.
                var items = radiusString.Split('/');
                return Normalize(
                    CombineRadiuses(
                        GetRadiuses(items[0], true),
                        GetRadiuses(items[1], false)));
            }
        }

        /// <summary>
        /// Corners 0 and 1 share one horizontal edge and 2 and 3 the other. Corners 0 and 3 share
        /// one vertical edge and 1 and 2 the other. Each edge whose radius sum exceeds the
        /// rectangle side is scaled on its own. Example: width 100 with r0.Width 80 and r1.Width 40
        /// gives coefficient 1.2, so they become about 66.7 and 33.3. The array is changed in place
        /// and returned.
        /// </summary>
        private SizeF[] Normalize(SizeF[] radiuses)
        {
            if (radiuses == null)
                return radiuses;

            var r = radiuses;

            var w1 = r[0].Width + r[1].Width;
            var w2 = r[2].Width + r[3].Width;
            var h1 = r[0].Height + r[3].Height;
            var h2 = r[1].Height + r[2].Height;

            var coefW1 = w1 / _rectangle.Width;
            var coefW2 = w2 / _rectangle.Width;
            var coefH1 = h1 / _rectangle.Height;
            var coefH2 = h2 / _rectangle.Height;

            if (coefW1 > 1)
            {
                r[0].Width /= coefW1;
                r[1].Width /= coefW1;
            }
            if (coefW2 > 1)
            {
                r[2].Width /= coefW2;
                r[3].Width /= coefW2;
            }
            if (coefH2 > 1)
            {
                r[1].Height /= coefH2;
                r[2].Height /= coefH2;
            }
            if (coefH1 > 1)
            {
                r[3].Height /= coefH1;
                r[0].Height /= coefH1;
            }

            return radiuses;
        }

        /// <summary>
        /// Returns null unless both lists exist and already hold four values, which GetRadiuses
        /// guarantees on success.
        /// </summary>
        private SizeF[] CombineRadiuses(float[] r1, float[] r2)
        {
            if (r1 == null || r1.Length != 4)
                return null;
            if (r2 == null || r2.Length != 4)
                return null;
            return new[] {new SizeF(r1[0], r2[0]), new SizeF(r1[1], r2[1]), new SizeF(r1[2], r2[2]), new SizeF(r1[3], r2[3])};
        }

        /// <summary>
        /// Shorthand expands like CSS, so "10 20 30" becomes [10, 20, 30, 20] and "10 20" becomes
        /// [10, 20, 10, 20]. Zero tokens, more than four tokens, or any token that fails to parse
        /// returns null.
        /// </summary>
        private float[] GetRadiuses(string numbers, bool isWidth)
        {
            if (string.IsNullOrEmpty(numbers))
                return null;

            var items = numbers.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (items.Length < 1)
                return null;
            if (items.Length > 4)
                return null;

            var result = new float[items.Length];
            for (var i = 0; i < items.Length; i++)
            {
                Tuple<float, MeasureKind> value;
                if (TryParseNumberPart(items[i], out value))
                    result[i] = ToPoints(value, isWidth);
                else
                    return null;
            }

            switch (result.Length)
            {
                case 1:
                    return new[] { result[0], result[0], result[0], result[0] };
                case 2:
                    return new[] { result[0], result[1], result[0], result[1] };
                case 3:
                    return new[] { result[0], result[1], result[2], result[1] };
                default:
                    return result;
            }
        }

        /// <summary>
        /// Percent uses the rectangle width for horizontal radii and the height for vertical ones,
        /// so 50% of a 200-wide rectangle is 100. Point values pass through unchanged.
        /// </summary>
        private float ToPoints(Tuple<float, MeasureKind> value, bool isWidth)
        {
            switch (value.Item2)
            {
                case MeasureKind.Pixel:
                    return Dalrivex.DesignAtoms.Model.Math.Utils.ConvertPixelsToPoints(_targetDpi, value.Item1);
                case MeasureKind.Percent:
                    return (isWidth ? _rectangle.Width : _rectangle.Height)*value.Item1/100;
            }
            return value.Item1;
        }

        /// <summary>
        /// "%" is checked before "px", and the px suffix matches case-insensitively. Invariant
        /// culture means "." is the decimal separator, and NumberStyles.Float also admits a sign,
        /// an exponent and surrounding whitespace.
        /// </summary>
        private bool TryParseNumberPart(string numberString, out Tuple<float, MeasureKind> result)
        {
            result = null;
            if (numberString.EndsWith("%"))
            {
                float value;
                if (float.TryParse(numberString.TrimEnd('%'), NumberStyles.Float,
                        CultureInfo.InvariantCulture, out value))
                {
                    result = new Tuple<float, MeasureKind>(value, MeasureKind.Percent);
                    return true;
                }
                return false;
            }
            if (numberString.EndsWith("px", StringComparison.CurrentCultureIgnoreCase))
            {
                float value;
                if (float.TryParse(numberString.Substring(0, numberString.Length - 2), NumberStyles.Float,
                        CultureInfo.InvariantCulture, out value))
                {
                    result = new Tuple<float, MeasureKind>(value, MeasureKind.Pixel);
                    return true;
                }
                return false;
            }
            else
            {
                float value;
                if (float.TryParse(numberString, NumberStyles.Float,
                        CultureInfo.InvariantCulture, out value))
                {
                    result = new Tuple<float, MeasureKind>(value, MeasureKind.Point);
                    return true;
                }
                return false;
            }
        }
    }
}
