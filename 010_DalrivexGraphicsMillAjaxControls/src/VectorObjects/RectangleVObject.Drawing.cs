using System.Drawing.Drawing2D;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using Dalrivex.GraphicsMill.Transforms;

namespace Dalrivex.GraphicsMill.AjaxControls.VectorObjects
{
    using CombineMode = Dalrivex.GraphicsMill.Transforms.CombineMode;
    using Matrix = System.Drawing.Drawing2D.Matrix;

    public partial class RectangleVObject
    {
        public override void Draw(Bitmap bitmap)
        {
            using (System.Drawing.Graphics graphics = bitmap.GetGdiPlusGraphics())
                DrawShape(graphics, bitmap.DpiX, 0, 0);
        }

        public override PipelineElement GetDrawElement(ImageGenerator bitmapGenerator, ColorManagement colorManagement)
        {
            float dpi = bitmapGenerator.DpiX;
            System.Drawing.Rectangle surface = GetDrawingSurfaceBounds(dpi, Bounds);
            ImageGenerator generator = GetBitmapProducer(dpi);
            GdiPlusGraphicsDrawer drawer = new GdiPlusGraphicsDrawer();
            drawer.Draw += (sender, e) => DrawShape(e.Graphics, dpi, surface.X, surface.Y);
            Pipeline image = (PipelineElement)generator + drawer;
            ColorConverter converter = GetColorConversionTransform(generator, bitmapGenerator, colorManagement);
            if (converter != null)
                image = image + converter;
            return new Combiner(CombineMode.SourceOver, image, true) { X = surface.X, Y = surface.Y };
        }

        /// <summary>
        /// Fills and strokes the placed rectangle, scaled from points to pixels and shifted by the
        /// surface offset.
        /// </summary>
        private void DrawShape(System.Drawing.Graphics graphics, float dpi, int offsetX, int offsetY)
        {
            graphics.SmoothingMode = SmoothingMode.HighQuality;
            using (GraphicsPath path = GetPath())
            using (Matrix m = new Matrix())
            using (System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(FillColor))
            using (System.Drawing.Pen pen = new System.Drawing.Pen(BorderColor, Common.ConvertPointsToPixelsFloat(dpi, BorderWidth)))
            {
                float scale = dpi / 72f;
                m.Scale(scale, scale, MatrixOrder.Append);
                m.Translate(-offsetX, -offsetY, MatrixOrder.Append);
                path.Transform(m);
                if (FillColor.A > 0)
                    graphics.FillPath(brush, path);
                if (pen.Width > 0)
                    graphics.DrawPath(pen, path);
            }
        }
    }
}
