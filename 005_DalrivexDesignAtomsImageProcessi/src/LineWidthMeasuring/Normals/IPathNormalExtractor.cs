/*
 * Contract that produces located normal vectors along a path given as segments, with a float step
 * controlling the traversal.
 */
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Math;
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Path;
using System.Collections.Generic;

namespace Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Normals
{
    public interface IPathNormalExtractor
    {
        IEnumerable<LocatedVectorF> GetNormals(IEnumerable<Segment> path, float step);
    }
}
