using System.Collections.Generic;
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.ColorGradient.Model;
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Math;
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Path;

namespace Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Normals
{
    /// <summary>
    /// Normals taken from a vector path, matched against the raster's gradient and filtered by the
    /// presenter.
    /// </summary>
    public class VectorNormalSource : INormalSource
    {
        private readonly IPathNormalExtractor _normalExtractor;
        private readonly IColorGradientNormalMapper _normalMapper;
        private readonly INormalPresenter _normalPresenter;
        private readonly IEnumerable<Segment> _path;
        private readonly float _step;
        private readonly ImageColorGradient _colorGradient;

        public VectorNormalSource(
            IPathNormalExtractor normalExtractor,
            IColorGradientNormalMapper normalMapper,
            INormalPresenter normalPresenter,
            IEnumerable<Segment> path,
            float step,
            ImageColorGradient colorGradient)
        {
            _normalExtractor = normalExtractor;
            _normalMapper = normalMapper;
            _normalPresenter = normalPresenter;
            _path = path;
            _step = step;
            _colorGradient = colorGradient;
        }

        public IEnumerable<LocatedVectorF> GetNormals()
        {
            var normals = _normalExtractor.GetNormals(_path, _step);
            return _normalPresenter.GetNormalsToMeasure(_normalMapper.MapNormals(normals, _colorGradient));
        }
    }
}
