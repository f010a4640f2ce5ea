using System.Collections.Generic;
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Math;
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Path;

namespace Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Normals
{
    /// <summary>
    /// Walks the segments in order and emits a unit normal every step units of path length; the
    /// distance left over at the end of a segment carries into the next one.
    /// </summary>
    public class PathNormalExtractor : IPathNormalExtractor
    {
        private readonly IPathSegmentMeasurer _segmentMeasurer;

        public PathNormalExtractor(IPathSegmentMeasurer segmentMeasurer)
        {
            _segmentMeasurer = segmentMeasurer;
        }

        public IEnumerable<LocatedVectorF> GetNormals(IEnumerable<Segment> path, float step)
        {
            float offset = 0;
            foreach (var segment in path)
            {
                var length = _segmentMeasurer.MeasureLength(segment);
                if (length <= 0)
                    continue;

                for (; offset <= length; offset += step)
                {
                    var t = offset / length;
                    var tangent = segment.GetTangent(t).Normalize();
                    if (tangent.X == 0 && tangent.Y == 0)
                        continue;

                    yield return new LocatedVectorF(segment.GetPoint(t), new VectorF(-tangent.Y, tangent.X));
                }

                offset -= length;
            }
        }
    }
}
