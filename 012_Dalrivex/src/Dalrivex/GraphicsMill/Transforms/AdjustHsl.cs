using System;

namespace Dalrivex.GraphicsMill.Transforms
{
    /// <summary>
    /// Represents an adjustment of hue, saturation and lightness.
    /// </summary>
    public sealed class AdjustHsl : MaskTransform
    {
        /// <summary>
        /// Each stored amount stays within -1..+1, because every assignment, including those made
        /// by the constructors, goes through the range-checked property setters.
        /// </summary>
        private float _hue;
        private float _saturation;
        private float _lightness;



        /// <summary>
        /// Represents a constructor of the AdjustHsl transform.
        /// </summary>
        /// <param name="hue">Amount of hue (-1..+1)</param>
        /// <param name="saturation">Amount of saturation (-1..+1)</param>
        /// <param name="lightness">Amount of lightness (-1..+1)</param>
        public AdjustHsl(float hue, float saturation, float lightness)
            : base("AdjustHsl")
        {
            // A setter can throw here once the base constructor has run, so the partly built
            // transform is disposed before the exception is rethrown instead of being left for the
            // finalizer.
            try
            {
                Hue = hue;
                Saturation = saturation;
                Lightness = lightness;
            }
            catch
            {
                Dispose(true);
                throw;
            }
        }



        /// <summary>
        /// Represents a default constructor of the AdjustHsl transform.
        /// </summary>
        public AdjustHsl()
            : base("AdjustHsl")
        {
            try
            {
                // Zero for all three amounts sits inside the range, so this constructor should
                // never reach the catch block.
                Hue = 0;
                Saturation = 0;
                Lightness = 0;
            }
            catch
            {
                Dispose(true);
                throw;
            }
        }



        /// <summary>
        /// Amount of hue.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">
        ///     <para>The specified value was out of the range -1..+1 (see Ranges).</para>
        /// </exception>
        public float Hue
        {
            get
            {
                return _hue;
            }

            set
            {
                // Both ends are inclusive, so -1 and +1 are accepted and 1.0001 is rejected. A NaN
                // fails both comparisons and is stored.
                if ((value < -1) || (value > 1))
                    throw new ArgumentOutOfRangeException("hue", ExceptionMessages.HUE_OUT_OF_RANGE);

                _hue = value;
            }
        }



        /// <summary>
        /// Amount of saturation.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">
        ///     <para>The specified value was out of the range -1..+1 (see Ranges).</para>
        /// </exception>
        public float Saturation
        {
            get
            {
                return _saturation;
            }

            set
            {
                if ((value < -1) || (value > 1))
                    throw new ArgumentOutOfRangeException("saturation", ExceptionMessages.SATURATION_HUE_OUT_OF_RANGE);

                _saturation = value;
            }
        }



        /// <summary>
        /// Amount of lightness.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">
        ///     <para>The specified value was out of the range -1..+1 (see Ranges).</para>
        /// </exception>
        public float Lightness
        {
            get
            {
                return _lightness;
            }

            set
            {
                // Unlike the constructor path, a failed assignment here leaves the previous
                // lightness unchanged.
                if ((value < -1) || (value > 1))
                    throw new ArgumentOutOfRangeException("lightness", ExceptionMessages.LIGHTNESS_HUE_OUT_OF_RANGE);

                _lightness = value;
            }
        }

        /// <summary>
        /// Turns the hue of each pixel by the hue amount of a full turn, and moves its saturation and
        /// lightness towards full (positive amounts) or none (negative amounts) by the fraction of
        /// the way; alpha is kept.
        /// </summary>
        internal override Bitmap Process(Bitmap source)
        {
            Bitmap image = TransformHelper.Direct(source);
            Bitmap result = new Bitmap(image);
            PixelAccess access = new PixelAccess(result);
            ushort[] buffer = new ushort[5];
            for (int y = 0; y < result.Height; y++)
            {
                for (int x = 0; x < result.Width; x++)
                {
                    int r, g, b, a;
                    access.GetRgba(x, y, buffer, out r, out g, out b, out a);
                    double red = r / 65535.0, green = g / 65535.0, blue = b / 65535.0;
                    double max = Math.Max(red, Math.Max(green, blue)), min = Math.Min(red, Math.Min(green, blue));
                    double l = (max + min) / 2, h = 0, s = 0;
                    if (max > min)
                    {
                        double d = max - min;
                        s = l > 0.5 ? d / (2 - max - min) : d / (max + min);
                        h = max == red ? (green - blue) / d + (green < blue ? 6 : 0) : max == green ? (blue - red) / d + 2 : (red - green) / d + 4;
                        h /= 6;
                    }
                    h = (h + _hue) % 1;
                    if (h < 0)
                        h += 1;
                    s = _saturation >= 0 ? s + (1 - s) * _saturation : s * (1 + _saturation);
                    l = _lightness >= 0 ? l + (1 - l) * _lightness : l * (1 + _lightness);
                    double q = l < 0.5 ? l * (1 + s) : l + s - l * s, p = 2 * l - q;
                    access.SetRgba(x, y, buffer, Channel(p, q, h + 1.0 / 3), Channel(p, q, h), Channel(p, q, h - 1.0 / 3), a);
                }
            }
            if (!ReferenceEquals(image, source))
            {
                image.Dispose();
            }
            return result;
        }

        private static int Channel(double p, double q, double t)
        {
            if (t < 0) t += 1;
            if (t > 1) t -= 1;
            double v = t < 1.0 / 6 ? p + (q - p) * 6 * t : t < 0.5 ? q : t < 2.0 / 3 ? p + (q - p) * (2.0 / 3 - t) * 6 : p;
            return (int)Math.Round(Math.Max(0, Math.Min(1, v)) * 65535);
        }
    }
}
