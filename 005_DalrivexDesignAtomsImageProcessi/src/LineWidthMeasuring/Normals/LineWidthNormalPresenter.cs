using System.Collections.Generic;
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Math;

namespace Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Normals
{
    /// <summary>
    /// Keeps the normals that start on an edge (non-zero gradient) and turns each one to point
    /// into the ink, so its ray crosses the line to the opposite edge.
    /// </summary>
    public class LineWidthNormalPresenter : INormalPresenter
    {
        public IEnumerable<LocatedVectorF> GetNormalsToMeasure(IEnumerable<MappedNormal> mappedNormals)
        {
            foreach (var mapped in mappedNormals)
            {
                var inkDirection = mapped.Gradient.InkDirection;
                if (inkDirection.IsZero)
                    continue;

                var normal = mapped.Normal.Vector;
                if (normal.Dot(inkDirection) < 0)
                {
                    normal = -normal;
                }

                yield return new LocatedVectorF(mapped.Normal.Location, normal);
            }
        }
    }
}
