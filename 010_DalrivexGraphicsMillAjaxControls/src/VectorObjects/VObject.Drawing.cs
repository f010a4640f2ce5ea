using Dalrivex.GraphicsMill.Transforms;

namespace Dalrivex.GraphicsMill.AjaxControls.VectorObjects
{
    /// <summary>
    /// Drawing members of the vector objects. Surfaces are sized to the object's bounds at the
    /// given resolution; pixel positions on the canvas come from GetDrawingSurfaceBounds.
    /// </summary>
    public abstract partial class VObject
    {
        /// <summary>
        /// Draws the object on a bitmap that covers the canvas at the bitmap's resolution.
        /// </summary>
        public abstract void Draw(Bitmap bitmap);

        /// <summary>
        /// A pipeline element that draws the object over the image the generator makes.
        /// </summary>
        public abstract PipelineElement GetDrawElement(ImageGenerator bitmapGenerator, ColorManagement colorManagement);

        /// <summary>
        /// Renders the object for display at dpi * zoom into the public file cache as PNG and keeps
        /// its path in PreviewFileName.
        /// </summary>
        public virtual void Update(float dpi, float zoom)
        {
            float previewDpi = dpi * zoom;
            System.Drawing.Rectangle surface = GetDrawingSurfaceBounds(previewDpi, Bounds);
            using (Bitmap canvasBitmap = new Bitmap(System.Math.Max(1, surface.Right), System.Math.Max(1, surface.Bottom), PixelFormat.Format32bppArgb, RgbColor.Transparent))
            {
                canvasBitmap.DpiX = previewDpi;
                canvasBitmap.DpiY = previewDpi;
                Draw(canvasBitmap);
                SavePreview(canvasBitmap, surface);
            }
        }

        /// <summary>
        /// Saves the part of the canvas bitmap the object covers as the object's preview.
        /// </summary>
        protected void SavePreview(Bitmap canvasBitmap, System.Drawing.Rectangle surface)
        {
            IFileCache fileCache = FileCache.GetInstance();
            string fileName = fileCache.GetPublicTempFileName(".png");
            System.Drawing.Rectangle crop = System.Drawing.Rectangle.Intersect(surface, new System.Drawing.Rectangle(0, 0, canvasBitmap.Width, canvasBitmap.Height));
            if (crop.Width > 0 && crop.Height > 0)
                canvasBitmap.Transforms.Crop(crop);
            canvasBitmap.Save(fileCache.GetAbsolutePublicCachePath(fileName));
            PreviewFileName = fileCache.GetRelativePublicCachePath(fileName);
        }

        /// <summary>
        /// An empty bitmap of the object's bounds at the given resolution, filled with the color.
        /// </summary>
        protected virtual Bitmap GetBitmap(float dpi, Color backgroundColor)
        {
            System.Drawing.Rectangle surface = GetDrawingSurfaceBounds(dpi, Bounds);
            Bitmap bitmap = new Bitmap(System.Math.Max(1, surface.Width), System.Math.Max(1, surface.Height), PixelFormat.Format32bppArgb, backgroundColor);
            bitmap.DpiX = dpi;
            bitmap.DpiY = dpi;
            return bitmap;
        }

        protected Bitmap GetBitmap(float dpi)
        {
            return GetBitmap(dpi, RgbColor.Transparent);
        }

        /// <summary>
        /// A generator of an image of the object's bounds at the given resolution, filled with the
        /// color.
        /// </summary>
        protected virtual ImageGenerator GetBitmapGenerator(float dpi, Color color)
        {
            System.Drawing.Rectangle surface = GetDrawingSurfaceBounds(dpi, Bounds);
            ImageGenerator generator = new ImageGenerator(System.Math.Max(1, surface.Width), System.Math.Max(1, surface.Height), PixelFormat.Format32bppArgb, color);
            generator.DpiX = dpi;
            generator.DpiY = dpi;
            return generator;
        }

        protected ImageGenerator GetBitmapProducer(float dpi)
        {
            return GetBitmapGenerator(dpi, RgbColor.Transparent);
        }

        /// <summary>
        /// A conversion from the source's pixel format to the target's, or null when they match.
        /// </summary>
        protected ColorConverter GetColorConversionTransform(IImageParams source, IImageParams target, ColorManagement colorManagement)
        {
            if (source.PixelFormat == target.PixelFormat)
                return null;

            ColorConverter converter = new ColorConverter(target.PixelFormat);
            if (colorManagement != null)
                colorManagement.Apply(converter);
            return converter;
        }
    }
}
