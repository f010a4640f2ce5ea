using System;

namespace Dalrivex.GraphicsMill.Transforms
{
    /// <summary>
    /// Lays a solid colour over the image by a blend mode; the colour's alpha is the strength of
    /// the overlay, and the image keeps its own alpha.
    /// </summary>
    public sealed class ColorOverlay : MaskTransform
    {
        public ColorOverlay(Color color, BlendMode blendMode)
            : base("ColorOverlay")
        {
            if (color == null)
                throw new ArgumentNullException("color");
            Color = color;
            BlendMode = blendMode;
        }

        public Color Color { get; set; }

        public BlendMode BlendMode { get; set; }

        internal override Bitmap Process(Bitmap image)
        {
            Bitmap direct = TransformHelper.Direct(image);
            Bitmap result = ReferenceEquals(direct, image) ? new Bitmap(image) : direct;
            PixelAccess access = new PixelAccess(result);
            System.Drawing.Color c = Color.ToGdiplusColor();
            double[] top = { c.R / 255.0, c.G / 255.0, c.B / 255.0 };
            double strength = c.A / 255.0;
            ushort[] buffer = new ushort[5];
            double[] bottom = new double[3];
            using (Blender mixer = new Blender(BlendMode, null))
            {
                for (int y = 0; y < result.Height; y++)
                {
                    for (int x = 0; x < result.Width; x++)
                    {
                        int r, g, b, a;
                        access.GetRgba(x, y, buffer, out r, out g, out b, out a);
                        bottom[0] = r / 65535.0; bottom[1] = g / 65535.0; bottom[2] = b / 65535.0;
                        double[] mixed = NonSeparable(top, bottom);
                        if (mixed == null)
                            mixed = new[] { mixer.Mix(top[0], bottom[0]), mixer.Mix(top[1], bottom[1]), mixer.Mix(top[2], bottom[2]) };
                        Func<int, int> channel = i => (int)Math.Round((mixed[i] * strength + bottom[i] * (1 - strength)) * 65535);
                        access.SetRgba(x, y, buffer, channel(0), channel(1), channel(2), a);
                    }
                }
            }
            return result;
        }

        /// <summary>Mixes by the modes that take hue, saturation and luminosity apart; null for the other modes.</summary>
        private double[] NonSeparable(double[] top, double[] bottom)
        {
            switch (BlendMode)
            {
                case BlendMode.Color: return SetLum(top, Lum(bottom));
                case BlendMode.Luminosity: return SetLum(bottom, Lum(top));
                case BlendMode.Hue: return SetLum(SetSat(top, Sat(bottom)), Lum(bottom));
                case BlendMode.Saturation: return SetLum(SetSat(bottom, Sat(top)), Lum(bottom));
                default: return null;
            }
        }

        private static double Lum(double[] c)
        {
            return 0.3 * c[0] + 0.59 * c[1] + 0.11 * c[2];
        }

        private static double Sat(double[] c)
        {
            return Math.Max(c[0], Math.Max(c[1], c[2])) - Math.Min(c[0], Math.Min(c[1], c[2]));
        }

        private static double[] SetLum(double[] c, double l)
        {
            double d = l - Lum(c);
            double[] o = { c[0] + d, c[1] + d, c[2] + d };
            double lum = Lum(o), n = Math.Min(o[0], Math.Min(o[1], o[2])), x = Math.Max(o[0], Math.Max(o[1], o[2]));
            for (int i = 0; i < 3; i++)
            {
                if (n < 0)
                    o[i] = lum + (o[i] - lum) * lum / (lum - n);
                if (x > 1)
                    o[i] = lum + (o[i] - lum) * (1 - lum) / (x - lum);
            }
            return o;
        }

        private static double[] SetSat(double[] c, double s)
        {
            double max = Math.Max(c[0], Math.Max(c[1], c[2])), min = Math.Min(c[0], Math.Min(c[1], c[2]));
            double[] o = new double[3];
            for (int i = 0; i < 3; i++)
                o[i] = max > min ? (c[i] - min) * s / (max - min) : 0;
            return o;
        }
    }
}
