using System.Drawing;

namespace Dalrivex.GraphicsMill
{
    /// <summary>
    /// Represents an abstract <see cref="Image"/> class.
    /// </summary>
    public abstract class Image : PipelineElement, IImageParams
    {

        /// <summary>
        /// The flags describe how this element takes part in a pipeline and are passed unchanged to
        /// PipelineElement.
        /// </summary>
        public Image(string name, bool isSource, bool isReceiver, bool canStartPipeline) : base(name, isSource, isReceiver, canStartPipeline)
        {
        }

        /// <summary>
        /// Gets a pipeline that starts with the image.
        /// </summary>
        public static implicit operator Pipeline(Image image)
        {
            return image == null ? null : new Pipeline(image);
        }

        /// <summary>
        /// Gets the width, in pixels, of this image.
        /// </summary>
        public abstract int Width { get; }

        /// <summary>
        /// Gets the height, in pixels, of this image.
        /// </summary>
        public abstract int Height { get; }

        /// <summary>
        /// Gets the format of the pixels in this image.
        /// </summary>
        public abstract PixelFormat PixelFormat { get; }

        /// <summary>
        /// Gets or sets a horizontal resolution, in dots per inch, of this image.
        /// </summary>
        public abstract float DpiX { get; set; }

        /// <summary>
        /// Gets or sets a vertical resolution, in dots per inch, of this image.
        /// </summary>
        public abstract float DpiY { get; set; }

        /// <summary>
        /// Gets or sets a colour profile of this image.
        /// </summary>
        public abstract ColorProfile ColorProfile { get; set; }

        /// <summary>
        /// Gets this image palette.
        /// </summary>
        public abstract ColorPalette Palette { get; protected set; }

        /// <summary>
        /// Gets or sets this image ink.
        /// </summary>
        public abstract Ink Ink { get; set; }
    }
}
