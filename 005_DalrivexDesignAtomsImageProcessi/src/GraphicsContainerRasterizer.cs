/*
 * Renders a vector graphics container onto a new transparent bitmap with an empty margin on every
 * side. The container is drawn offset by the margin, so its content sits inside the border. The
 * caller owns and must dispose the returned bitmap.
 */
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.AdvancedDrawing;

namespace Dalrivex.DesignAtoms.ImageProcessing
{
    public class GraphicsContainerRasterizer
    {
        public Bitmap Rasterize(GraphicsContainer graphicsContainer, int graphicsContainerMargin = 0)
        {
            var bitmap = CreateBitmapFor(graphicsContainer, graphicsContainerMargin);
            // The graphics object is disposed before the bitmap is returned, so drawing is
            // finished when the caller gets it.
            using (var bitmapGraphics = bitmap.GetAdvancedGraphics())
            {
                bitmapGraphics.DrawContainer(
                    graphicsContainer, 
                    graphicsContainerMargin, 
                    graphicsContainerMargin);
            }

            return bitmap;
        }

        private Bitmap CreateBitmapFor(GraphicsContainer graphicsContainer, int graphicsContainerMargin)
        {
            // Width and height are truncated to int, then enlarged by the margin on both sides: a
            // 100.7×50 container with margin 5 gives a 110×60 bitmap.
            return new Bitmap(
                (int)graphicsContainer.Width + (graphicsContainerMargin * 2),
                (int)graphicsContainer.Height + (graphicsContainerMargin * 2),
                graphicsContainer.GetPreferredPixelFormat(),
                new RgbColor(0, 0, 0, 0)
                )
            {
                DpiX = graphicsContainer.DpiX,
                DpiY = graphicsContainer.DpiY
            };
        }
    }
}
