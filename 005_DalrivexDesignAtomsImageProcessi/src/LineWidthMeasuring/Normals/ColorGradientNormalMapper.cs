using System.Collections.Generic;
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.ColorGradient.Model;
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Math;

namespace Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Normals
{
    /// <summary>
    /// Pairs each normal with the gradient of the pixel it starts in; normals starting outside the
    /// image are dropped.
    /// </summary>
    public class ColorGradientNormalMapper : IColorGradientNormalMapper
    {
        public IEnumerable<MappedNormal> MapNormals(IEnumerable<LocatedVectorF> normals, ImageColorGradient colorGradient)
        {
            foreach (var normal in normals)
            {
                var pixel = (VectorInt)normal.Location;
                if (colorGradient.Contains(pixel.X, pixel.Y))
                {
                    yield return new MappedNormal(normal, colorGradient.GetGradientAt(pixel.X, pixel.Y));
                }
            }
        }
    }
}
