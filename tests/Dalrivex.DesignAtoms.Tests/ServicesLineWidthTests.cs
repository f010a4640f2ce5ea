using System.Linq;
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring;
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.ColorGradient;
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.ColorGradient.Model;
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.ColorGradient.Strategies;
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Math;
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Normals;
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Path;
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.RayCasting.Factories;
using Xunit;

namespace Dalrivex.DesignAtoms.Tests
{
    public class ServicesLineWidthTests
    {
        private const int StrokeLeft = 20;
        private const int StrokeWidth = 10;

        [Fact]
        public void PathAlongAStrokeMeasuresItsWidth()
        {
            var gradient = new ColorGradientExtractor(new CentralDifferenceGradient()).GetColorGradient(CreateVerticalStroke(50, 40));
            var path = new Segment[]
            {
                new LineSegment(new VectorF(StrokeLeft, 5), new VectorF(StrokeLeft, 35)),
                new LineSegment(new VectorF(StrokeLeft + StrokeWidth, 35), new VectorF(StrokeLeft + StrokeWidth, 5))
            };
            var normalSource = new VectorNormalSource(new PathNormalExtractor(new LineLengthMeasurer()), new ColorGradientNormalMapper(),
                new LineWidthNormalPresenter(), path, 2f, gradient);

            var lengths = new WidthMeasurer(new BresenhamRayFactory()).Measure(normalSource, gradient).Select(m => m.Length).ToList();

            Assert.True(lengths.Count >= 30);
            Assert.All(lengths, length => Assert.InRange(length, StrokeWidth - 1, StrokeWidth));
        }

        [Fact]
        public void RasterStrokeMeasuresItsWidthAcrossTheStroke()
        {
            var gradient = new ColorGradientExtractor(new CentralDifferenceGradient()).GetColorGradient(CreateVerticalStroke(50, 40));
            var normalSource = new RasterNormalSource(new LineWidthNormalPresenter(), gradient);

            var measurements = new WidthMeasurer(new BresenhamRayFactory()).Measure(normalSource, gradient).ToList();

            Assert.NotEmpty(measurements);
            Assert.All(measurements, m => Assert.Equal(m.Origin.Y, m.End.Y));
            Assert.All(measurements, m => Assert.InRange(m.Length, StrokeWidth - 1, StrokeWidth));
        }

        /// <summary>
        /// Transparent black with an opaque black band from StrokeLeft, StrokeWidth pixels wide.
        /// </summary>
        private static GrayscaleBitmap CreateVerticalStroke(int width, int height)
        {
            var pixels = new GrayscalePixel[width, height];
            for (int x = 0; x < width; x++)
                for (int y = 0; y < height; y++)
                    pixels[x, y] = new GrayscalePixel(0, (byte)(x >= StrokeLeft && x < StrokeLeft + StrokeWidth ? 255 : 0));
            return new GrayscaleBitmap(pixels);
        }

        private class LineLengthMeasurer : IPathSegmentMeasurer
        {
            public float MeasureLength(Segment segment) => (segment.End - segment.Start).Magnitude;
        }
    }
}
