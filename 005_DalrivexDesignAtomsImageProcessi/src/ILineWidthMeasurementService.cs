/*
 * Contract for measuring line widths. Vector art is measured from a GraphicsContainer traversed
 * with a given path step, and raster art from a Bitmap; both return sequences of Measurement.
 */
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using Dalrivex.GraphicsMill.Codecs;
using System.Collections.Generic;

namespace Dalrivex.DesignAtoms.ImageProcessing
{
    public interface ILineWidthMeasurementService
    {
        IEnumerable<Measurement> MeasureVectorImage(GraphicsContainer graphicsContainer, float pathTraversalStep);
        IEnumerable<Measurement> MeasureRasterImage(Bitmap bitmap);
    }
}
