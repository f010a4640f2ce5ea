using System;
using System.Drawing;

namespace Dalrivex.GraphicsMill
{
    /// <summary>A pipeline source that produces an image of a size, pixel format and colour.</summary>
    public sealed class ImageGenerator : Image
    {
        private readonly int _width;
        private readonly int _height;
        private readonly PixelFormat _pixelFormat;
        private readonly Color _color;

        public ImageGenerator(int width, int height, PixelFormat pixelFormat, Color color)
            : base("ImageGenerator", true, false, true)
        {
            if (width < 0 || height < 0)
                throw new ArgumentOutOfRangeException(width < 0 ? "width" : "height", ExceptionMessages.NEGATIVE_IMAGE_SIZE);
            _width = width;
            _height = height;
            _pixelFormat = pixelFormat;
            _color = color;
            DpiX = 72f;
            DpiY = 72f;
        }

        public ImageGenerator(Size size, PixelFormat pixelFormat, Color color)
            : this(size.Width, size.Height, pixelFormat, color)
        {
        }

        /// <summary>Creates a generator of the image of what is drawn in the container, on a background of the colour.</summary>
        public ImageGenerator(AdvancedDrawing.GraphicsContainer graphicsContainer, PixelFormat pixelFormat, Color color)
            : this((int)Math.Ceiling(graphicsContainer.Width), (int)Math.Ceiling(graphicsContainer.Height), pixelFormat, color)
        {
            GraphicsContainer = graphicsContainer;
            DpiX = graphicsContainer.DpiX;
            DpiY = graphicsContainer.DpiY;
        }

        /// <summary>Gets the container whose drawing the generator renders, or null for a plain image.</summary>
        public AdvancedDrawing.GraphicsContainer GraphicsContainer { get; private set; }

        /// <summary>Gets or sets the fonts the text of the container is drawn with; null means the installed fonts.</summary>
        public AdvancedDrawing.FontRegistry FontRegistry { get; set; }

        public ImageGenerator(IImageParams imageParams, PixelFormat pixelFormat, Color color)
            : this(imageParams.Width, imageParams.Height, pixelFormat, color)
        {
            DpiX = imageParams.DpiX;
            DpiY = imageParams.DpiY;
        }

        public override int Width { get { return _width; } }

        public override int Height { get { return _height; } }

        public override PixelFormat PixelFormat { get { return _pixelFormat; } }

        public override float DpiX { get; set; }

        public override float DpiY { get; set; }

        public override ColorProfile ColorProfile { get; set; }

        public override ColorPalette Palette { get; protected set; }

        public override Ink Ink { get; set; }

        internal override Bitmap Produce()
        {
            Bitmap bitmap = _color == null
                ? new Bitmap(_width, _height, _pixelFormat)
                : new Bitmap(_width, _height, _pixelFormat, _color);
            bitmap.DpiX = DpiX;
            bitmap.DpiY = DpiY;
            bitmap.ColorProfile = ColorProfile;
            if (GraphicsContainer != null)
            {
                using (var graphics = bitmap.GetAdvancedGraphics())
                {
                    graphics.FontRegistry = FontRegistry;
                    graphics.DrawContainer(GraphicsContainer, 0, 0);
                }
            }
            return bitmap;
        }
    }
}
