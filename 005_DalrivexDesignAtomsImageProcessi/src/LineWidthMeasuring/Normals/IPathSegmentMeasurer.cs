/*
 * Contract that returns the length of a single path segment as a float.
 */
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Path;

namespace Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Normals
{
    public interface IPathSegmentMeasurer
    {
        float MeasureLength(Segment segment);
    }
}
