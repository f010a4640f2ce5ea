using System.Collections.Generic;
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.ColorGradient.Model;
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Math;

namespace Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Normals
{
    /// <summary>
    /// Without a path, every pixel with a non-zero gradient gives a normal along its gradient,
    /// located at the pixel's centre.
    /// </summary>
    public class RasterNormalSource : INormalSource
    {
        private readonly INormalPresenter _normalPresenter;
        private readonly ImageColorGradient _colorGradient;

        public RasterNormalSource(INormalPresenter normalPresenter, ImageColorGradient colorGradient)
        {
            _normalPresenter = normalPresenter;
            _colorGradient = colorGradient;
        }

        public IEnumerable<LocatedVectorF> GetNormals()
        {
            return _normalPresenter.GetNormalsToMeasure(GetMappedNormals());
        }

        private IEnumerable<MappedNormal> GetMappedNormals()
        {
            for (int y = 0; y < _colorGradient.Height; y++)
            {
                for (int x = 0; x < _colorGradient.Width; x++)
                {
                    var gradient = _colorGradient.GetGradientAt(x, y);
                    if (gradient.IsZero)
                        continue;

                    VectorF direction = gradient.InkDirection;
                    var normal = new LocatedVectorF(new VectorF(x + 0.5f, y + 0.5f), direction.Normalize());
                    yield return new MappedNormal(normal, gradient);
                }
            }
        }
    }
}
