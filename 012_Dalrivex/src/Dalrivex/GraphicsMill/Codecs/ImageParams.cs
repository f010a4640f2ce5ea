namespace Dalrivex.GraphicsMill.Codecs
{
    /// <summary>The parameters of an image a custom reader or writer exchanges: size, pixel format, resolution, palette, profile and ink.</summary>
    public sealed class ImageParams : IImageParams
    {
        public ImageParams(int width, int height, PixelFormat pixelFormat)
        {
            Width = width;
            Height = height;
            PixelFormat = pixelFormat;
            DpiX = 72f;
            DpiY = 72f;
        }

        public int Width { get; set; }

        public int Height { get; set; }

        public PixelFormat PixelFormat { get; set; }

        public float DpiX { get; set; }

        public float DpiY { get; set; }

        public ColorPalette Palette { get; set; }

        public ColorProfile ColorProfile { get; set; }

        public Ink Ink { get; set; }
    }
}
