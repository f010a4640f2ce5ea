using System;

namespace Dalrivex.GraphicsMill.Transforms
{
    /// <summary>Replaces each channel of each pixel with the median of that channel over the square of the given radius around it.</summary>
    public sealed class Median : MaskTransform
    {
        public Median(int radius)
            : base("Median")
        {
            Radius = radius;
        }

        /// <summary>Gets or sets the radius, in pixels, of the square the median is taken over.</summary>
        public int Radius { get; set; }

        internal override Bitmap Process(Bitmap image)
        {
            Bitmap source = TransformHelper.Direct(image);
            Bitmap result = TransformHelper.CreateLike(source, source.Width, source.Height, source.PixelFormat);
            PixelAccess from = new PixelAccess(source);
            PixelAccess to = new PixelAccess(result);
            int channels = from.Channels, radius = Math.Max(0, Radius), side = 2 * radius + 1;
            ushort[] pixel = new ushort[channels], output = new ushort[channels];
            ushort[][] samples = new ushort[channels][];
            for (int c = 0; c < channels; c++)
                samples[c] = new ushort[side * side];
            for (int y = 0; y < source.Height; y++)
            {
                for (int x = 0; x < source.Width; x++)
                {
                    int n = 0;
                    for (int dy = -radius; dy <= radius; dy++)
                    {
                        int sy = y + dy;
                        if (sy < 0 || sy >= source.Height)
                            continue;
                        for (int dx = -radius; dx <= radius; dx++)
                        {
                            int sx = x + dx;
                            if (sx < 0 || sx >= source.Width)
                                continue;
                            from.Get(sx, sy, pixel);
                            for (int c = 0; c < channels; c++)
                                samples[c][n] = pixel[c];
                            n++;
                        }
                    }
                    for (int c = 0; c < channels; c++)
                    {
                        Array.Sort(samples[c], 0, n);
                        output[c] = samples[c][n / 2];
                    }
                    to.Set(x, y, output);
                }
            }
            if (!ReferenceEquals(source, image))
                source.Dispose();
            return result;
        }
    }
}
