/*
 * Holds one extracted shape: its geometry, stroke pen and fill brush. The constructor and Clone
 * copy the path and pen but share the brush. Dispose releases only the path and pen, so the brush
 * is never disposed here. CanBeMergedWith decides whether two entries form a stroke-only and
 * fill-only pair over the same geometry.
 */
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using Dalrivex.DesignAtoms.ImageProcessing.Extensions;
using System;
using System.Linq;

namespace Dalrivex.DesignAtoms.ImageProcessing.GraphicsContainerProcessing
{
    public class ShapeData : IDisposable
    {
        public Path Path { get; set; }
        public Pen Pen { get; set; }
        public Brush Brush { get; set; }

        public ShapeData(Pen pen, Brush brush, Path path = null)
        {
            Path = path?.Clone();
            Pen = pen.Clone();
            Brush = brush;
        }

        public ShapeData Clone()
        {
            return new ShapeData(Pen, Brush, Path);
        }
        
        /// <summary>
        /// Returns the solid color, the first gradient stop's color, or null when there is no brush
        /// or another brush type.
        /// </summary>
        public Color GetBrushColor()
        {
            if (Brush is SolidBrush solidBrush)
            {
                return solidBrush.Color;
            }

            if (Brush is GradientBrush gradientBrush)
            {
                return gradientBrush.ColorStops[0]?.Color;
            }

            return null;
        }

        public bool CanBeMergedWith(ShapeData shapeData)
        {
            // Merging needs complementary entries: either this one lacks a pen and the other is
            // stroke-only, or this one lacks a brush and the other is fill-only.
            if ((this.Pen == null && shapeData.Pen != null && shapeData.Brush == null)
                ||
                (this.Brush == null && shapeData.Brush != null && shapeData.Pen == null))
            {
                // The pair also needs identical geometry: the same points and point types of their
                // GDI+ path forms.
                using (var path = this.Path.ToGdiPlusGraphicsPath())
                using (var otherPath = shapeData.Path.ToGdiPlusGraphicsPath())
                {
                    return path.PointCount == otherPath.PointCount && (path.PointCount == 0
                        || path.PathPoints.SequenceEqual(otherPath.PathPoints) && path.PathTypes.SequenceEqual(otherPath.PathTypes));
                }
            }
            return false;
        }

        public void Dispose()
        {
            Path?.Dispose();
            Pen?.Dispose();
        }
    }
}
