/*
 * Converts a GraphicsMill PathPoint into a VectorF by copying its X and Y coordinates unchanged.
 */
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Math;
using Dalrivex.GraphicsMill.AdvancedDrawing;

namespace Dalrivex.DesignAtoms.ImageProcessing.Extensions
{
    public static class PathPointExtensionMethods
    {
        public static VectorF ToVectorF(this PathPoint pathPoint)
        {
            return new VectorF(pathPoint.X, pathPoint.Y);
        }
    }
}
