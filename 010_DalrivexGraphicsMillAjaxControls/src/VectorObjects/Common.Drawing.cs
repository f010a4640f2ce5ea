using Dalrivex.GraphicsMill.Transforms;
using MPoint = Dalrivex.GraphicsMill.AjaxControls.VectorObjects.Math.PointF;

namespace Dalrivex.GraphicsMill.AjaxControls.VectorObjects
{
    public static partial class Common
    {
        /// <summary>
        /// Converts the bitmap in place to the color space of the target, with the canvas's
        /// profiles when there is a canvas.
        /// </summary>
        public static void ConvertBitmap(Bitmap bitmap, ICanvas canvas, ColorSpace colorSpace)
        {
            if (bitmap.PixelFormat.ColorSpace == colorSpace)
                return;

            PixelFormat pixelFormat = colorSpace == ColorSpace.Cmyk ? PixelFormat.Format40bppAcmyk
                : colorSpace == ColorSpace.Grayscale ? PixelFormat.Format16bppAgrayscale
                : PixelFormat.Format32bppArgb;
            ColorProfile profile = canvas != null ? canvas.GetColorManagement(false).GetProfile(colorSpace) : null;
            if (profile != null)
                bitmap.ColorManagement.DestinationProfile = profile;
            bitmap.ColorManagement.Convert(pixelFormat);
        }

        /// <summary>
        /// Draws the source over the target with its top-left corner at the location in pixels.
        /// </summary>
        public static void DrawBitmap(Bitmap source, Bitmap target, MPoint location)
        {
            using (Combiner combiner = new Combiner(CombineMode.SourceOver, new Pipeline(source), true) { X = (int)location.X, Y = (int)location.Y })
            using (Bitmap result = new Bitmap())
            {
                Pipeline.Run(target + combiner + result);
                Pipeline.Run(result + target);
            }
        }
    }
}
