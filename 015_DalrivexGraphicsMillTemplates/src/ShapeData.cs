/*
 * Collects from a PSD shape layer its vector mask as the outline, its brush and pen with the layer
 * opacity folded into their color alpha, and the parent's vector mask as a clip.
 */
using Dalrivex.GraphicsMill.Codecs.Psd;
using Dalrivex.GraphicsMill.AdvancedDrawing;

namespace Dalrivex.GraphicsMill.Templates
{
    public class ShapeData
    {
        public Path Path { get; set; }
        public Brush Brush { get; set; }
        public Pen Pen { get; set; }
        public Path ClippingPath { get; set; }

        public ShapeData(PsdShapeFrame frame)
        {
            Path = frame.VectorMask;
            // Only solid brushes are carried over; for other brush types Brush stays null.
            if (frame.Brush is SolidBrush)
            {
                Brush = new SolidBrush(((SolidBrush)frame.Brush).Color.ScaleAlpha(frame.Opacity));
            }
            Pen = frame.Pen != null ? new Pen(frame.Pen) : null;
            if (Pen != null && Pen.Color != null)
            {
                Pen.Color = Pen.Color.ScaleAlpha(frame.Opacity);
            }
            ClippingPath = null;
            if (frame.Parent != null)
            {
                ClippingPath = frame.Parent.VectorMask;
            }
        }
    }
}
