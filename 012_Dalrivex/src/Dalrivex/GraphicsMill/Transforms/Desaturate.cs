namespace Dalrivex.GraphicsMill.Transforms
{
    /// <summary>
    /// Represents a transform intended to convert a color image into grayscale one.
    /// </summary>
    /// <remarks>
    /// <para>This transform removes all color from the image converting it into grayscale one.</para>
    /// </remarks>
    public sealed class Desaturate : MaskTransform
    {
        /// <summary>
        /// Initializes a new instance of the Desaturate class.
        /// </summary>
        public Desaturate()
            : base("Desaturate")
        {
        }
    
        /// <summary>Replaces the colour of each pixel by its luminosity; alpha is kept.</summary>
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
                    int l = (r * 299 + g * 587 + b * 114) / 1000;
                    access.SetRgba(x, y, buffer, l, l, l, a);
                }
            }
            if (!ReferenceEquals(image, source))
            {
                image.Dispose();
            }
            return result;
        }
    }
}
