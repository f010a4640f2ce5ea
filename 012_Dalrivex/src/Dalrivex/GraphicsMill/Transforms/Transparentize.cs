using System;

namespace Dalrivex.GraphicsMill.Transforms
{
    /// <summary>
    /// Makes the pixels of a colour transparent: a pixel whose red, green and blue each differ from
    /// the colour's by at most <see cref="Threshold"/> (0 to 1) of the full range gets alpha 0. The
    /// result is 32-bit ARGB.
    /// </summary>
    public sealed class Transparentize : MaskTransform
    {
        public Transparentize(Color color)
            : base("Transparentize")
        {
            if (color == null)
                throw new ArgumentNullException("color");
            Color = color;
        }

        /// <summary>Gets or sets the colour made transparent.</summary>
        public Color Color { get; set; }

        /// <summary>Gets or sets how far, from 0 to 1, a pixel may differ from the colour and still be made transparent.</summary>
        public float Threshold { get; set; }

        internal override Bitmap Process(Bitmap image)
        {
            Bitmap result = new ColorConverter(PixelFormat.Format32bppArgb).Process(image);
            PixelAccess access = new PixelAccess(result);
            System.Drawing.Color key = Color.ToGdiplusColor();
            int limit = (int)Math.Round(Math.Max(0, Math.Min(1, Threshold)) * 65535);
            ushort[] buffer = new ushort[5];
            for (int y = 0; y < result.Height; y++)
            {
                for (int x = 0; x < result.Width; x++)
                {
                    int r, g, b, a;
                    access.GetRgba(x, y, buffer, out r, out g, out b, out a);
                    if (Math.Abs(r - key.R * 257) <= limit && Math.Abs(g - key.G * 257) <= limit && Math.Abs(b - key.B * 257) <= limit)
                        access.SetRgba(x, y, buffer, r, g, b, 0);
                }
            }
            return result;
        }
    }
}
