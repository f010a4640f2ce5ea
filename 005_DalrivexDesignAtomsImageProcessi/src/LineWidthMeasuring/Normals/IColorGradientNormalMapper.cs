/*
 * Contract that combines located normal vectors with an image's color gradient to produce a
 * sequence of MappedNormal.
 */
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.ColorGradient.Model;
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Math;
using System.Collections.Generic;

namespace Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Normals
{
    public interface IColorGradientNormalMapper
    {
        IEnumerable<MappedNormal> MapNormals(IEnumerable<LocatedVectorF> normals, ImageColorGradient colorGradient);
    }
}
