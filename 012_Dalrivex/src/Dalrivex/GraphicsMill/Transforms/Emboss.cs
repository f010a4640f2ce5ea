using System;

namespace Dalrivex.GraphicsMill.Transforms
{
    /// <summary>
    /// Embosses an image: each colour channel becomes mid-grey plus the difference between the pixels
    /// <see cref="Depth"/> pixels ahead of and behind it along the light's <see cref="Angle"/>, scaled
    /// by <see cref="Strength"/> percent. Alpha is kept.
    /// </summary>
    public sealed class Emboss : MaskTransform
    {
        public Emboss(float angle, int depth, int strength)
            : base("Emboss")
        {
            Angle = angle;
            Depth = depth;
            Strength = strength;
        }

        /// <summary>Gets or sets the direction of the light, in degrees counterclockwise from the x axis.</summary>
        public float Angle { get; set; }

        /// <summary>Gets or sets the height of the relief, in pixels.</summary>
        public int Depth { get; set; }

        /// <summary>Gets or sets the amount of the relief, in percent.</summary>
        public int Strength { get; set; }

        internal override Bitmap Process(Bitmap image)
        {
            Bitmap source = TransformHelper.Direct(image);
            Bitmap result = TransformHelper.CreateLike(source, source.Width, source.Height, source.PixelFormat);
            PixelAccess from = new PixelAccess(source);
            PixelAccess to = new PixelAccess(result);
            int channels = from.Channels, alpha = from.AlphaIndex;
            double radians = Angle * Math.PI / 180.0;
            int dx = (int)Math.Round(Math.Cos(radians) * Depth), dy = -(int)Math.Round(Math.Sin(radians) * Depth);
            double amount = Strength / 100.0;
            ushort[] ahead = new ushort[channels], behind = new ushort[channels], output = new ushort[channels];
            for (int y = 0; y < source.Height; y++)
            {
                for (int x = 0; x < source.Width; x++)
                {
                    from.Get(Clamp(x + dx, source.Width), Clamp(y + dy, source.Height), ahead);
                    from.Get(Clamp(x - dx, source.Width), Clamp(y - dy, source.Height), behind);
                    if (alpha >= 0)
                        from.Get(x, y, output);
                    for (int c = 0; c < channels; c++)
                    {
                        if (c == alpha)
                            continue;
                        double value = 32768 + (ahead[c] - behind[c]) * amount;
                        output[c] = (ushort)Math.Max(0, Math.Min(65535, Math.Round(value)));
                    }
                    to.Set(x, y, output);
                }
            }
            if (!ReferenceEquals(source, image))
                source.Dispose();
            return result;
        }

        private static int Clamp(int value, int size)
        {
            return value < 0 ? 0 : value >= size ? size - 1 : value;
        }
    }
}
