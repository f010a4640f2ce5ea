/*
 * Contract that picks, from mapped normals, the located vectors that are to be measured.
 */
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Math;
using System.Collections.Generic;

namespace Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Normals
{
    public interface INormalPresenter
    {
        IEnumerable<LocatedVectorF> GetNormalsToMeasure(IEnumerable<MappedNormal> mappedNormals);
    }
}
