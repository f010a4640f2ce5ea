/*
 * Contract for a provider of located normal vectors that takes no input.
 */
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Math;
using System.Collections.Generic;

namespace Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Normals
{
    public interface INormalSource
    {
        IEnumerable<LocatedVectorF> GetNormals();
    }
}
