using System;
using Dalrivex.GraphicsMill.Codecs.Psd;
using Dalrivex.GraphicsMill.AdvancedDrawing;

namespace Dalrivex.GraphicsMill.Templates
{
    /// <summary>
    /// Drawing of layer effects for the template renderer.
    /// </summary>
    internal static class GraphicsExtensions
    {
        /// <summary>
        /// Fills the shape's outline, moved by the drop shadow's distance away from its light angle,
        /// with the shadow colour at the shadow's opacity. Nothing is drawn when the layer has no
        /// drop shadow.
        /// </summary>
        public static void DrawDropShadow(this Graphics graphics, PsdShapeFrame frame, ShapeData shapeData)
        {
            var effects = frame.Effects;
            var shadow = effects != null ? effects.DropShadow : null;
            if (shadow == null || shadow.Color == null || shapeData.Path == null)
                return;

            var angle = shadow.Angle * Math.PI / 180.0;
            using (var path = shapeData.Path.Clone())
            {
                path.Translate((float)(-Math.Cos(angle) * shadow.Distance), (float)(Math.Sin(angle) * shadow.Distance));
                graphics.FillPath(new SolidBrush(shadow.Color.ScaleAlpha(shadow.Opacity * frame.Opacity)), path);
            }
        }
    }
}
