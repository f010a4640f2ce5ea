using System.Drawing.Drawing2D;
using System.IO;
using Dalrivex.GraphicsMill.Codecs;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using Dalrivex.GraphicsMill.Transforms;

namespace Dalrivex.GraphicsMill.AjaxControls.VectorObjects
{
    using CombineMode = Dalrivex.GraphicsMill.Transforms.CombineMode;
    using Matrix = System.Drawing.Drawing2D.Matrix;

    public partial class ImageVObject
    {
        /// <summary>
        /// When set, Draw converts the source to RGB with the canvas's profiles before drawing it.
        /// </summary>
        public bool PreviewColorManagementEnabled { get; set; }

        public void Update(float dpi, float zoom, bool previewColorManagementEnabled)
        {
            PreviewColorManagementEnabled = previewColorManagementEnabled;
            Update(dpi, zoom);
        }

        public override void Draw(Bitmap bitmap)
        {
            using (System.Drawing.Graphics graphics = bitmap.GetGdiPlusGraphics())
                DrawImage(graphics, bitmap.DpiX, 0, 0);
        }

        public override PipelineElement GetDrawElement(ImageGenerator bitmapGenerator, ColorManagement colorManagement)
        {
            float dpi = bitmapGenerator.DpiX;
            System.Drawing.Rectangle surface = GetDrawingSurfaceBounds(dpi, Bounds);
            ImageGenerator generator = GetBitmapProducer(dpi);
            GdiPlusGraphicsDrawer drawer = new GdiPlusGraphicsDrawer();
            drawer.Draw += (sender, e) => DrawImage(e.Graphics, dpi, surface.X, surface.Y);
            Pipeline image = (PipelineElement)generator + drawer;
            ColorConverter converter = GetColorConversionTransform(generator, bitmapGenerator, colorManagement);
            if (converter != null)
                image = image + converter;
            return new Combiner(CombineMode.SourceOver, image, true) { X = surface.X, Y = surface.Y };
        }

        /// <summary>
        /// Draws the source stretched over the control bounds, placed by the transform, cut by the
        /// clip, scaled from points to pixels and shifted by the surface offset.
        /// </summary>
        private void DrawImage(System.Drawing.Graphics graphics, float dpi, int offsetX, int offsetY)
        {
            if (PrivateCacheFullFileName == null || !File.Exists(PrivateCacheFullFileName))
                return;

            using (System.Drawing.Image source = LoadSource())
            using (Matrix placement = Transform.ToMatrix())
            using (Matrix toPixels = new Matrix())
            {
                float scale = dpi / 72f;
                toPixels.Scale(scale, scale, MatrixOrder.Append);
                toPixels.Translate(-offsetX, -offsetY, MatrixOrder.Append);

                graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                if (Clip != null)
                {
                    using (GraphicsPath clipPath = Clip.GetPath())
                    {
                        clipPath.Transform(toPixels);
                        graphics.SetClip(clipPath);
                    }
                }

                placement.Multiply(toPixels, MatrixOrder.Append);
                graphics.Transform = placement;
                graphics.DrawImage(source, ControlBounds);
                graphics.ResetTransform();
                graphics.ResetClip();
            }
        }

        private System.Drawing.Image LoadSource()
        {
            if (!PreviewColorManagementEnabled || Canvas == null)
                return System.Drawing.Image.FromStream(new MemoryStream(File.ReadAllBytes(PrivateCacheFullFileName)));

            using (Bitmap source = new Bitmap(PrivateCacheFullFileName))
            {
                Common.ConvertBitmap(source, Canvas, ColorSpace.Rgb);
                MemoryStream png = new MemoryStream();
                source.Save(png, new PngSettings());
                png.Position = 0;
                return System.Drawing.Image.FromStream(png);
            }
        }
    }
}
