using System.Linq;
using Dalrivex.DesignAtoms.ImageProcessing;
using Dalrivex.DesignAtoms.ImageProcessing.GraphicsContainerProcessing;
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring;
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.ColorGradient;
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.ColorGradient.Model;
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.ColorGradient.Strategies;
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Normals;
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.RayCasting.Factories;
using Dalrivex.DesignAtoms.ImageProcessing.Parsing;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using Xunit;

namespace Dalrivex.DesignAtoms.Tests
{
    public class ServicesLineWidthTests
    {
        [Fact]
        public void StrokeOutlinedByAPathMeasuresItsWidth()
        {
            // A 10 px wide vertical stroke, 40 px high, as an outline path and as its raster.
            var outline = new Path();
            outline.MoveTo(20, 5);
            outline.LineTo(30, 5);
            outline.LineTo(30, 45);
            outline.LineTo(20, 45);
            outline.LineTo(20, 5);

            var gradient = new ColorGradientExtractor(new CentralDifferenceGradient()).GetColorGradient(CreateVerticalStroke(50, 50, 5, 45));
            var normalSource = new VectorNormalSource(new PathNormalExtractor(new GmPathSegmentMeasurer()), new ColorGradientNormalMapper(),
                new LineWidthNormalPresenter(), new PathParser().FromGmPath(outline), 2f, gradient);

            var widths = new WidthMeasurer(new BresenhamRayFactory()).Measure(normalSource, gradient)
                .Where(m => m.Origin.Y > 8 && m.Origin.Y < 42).Select(m => m.Length).ToList();

            Assert.True(widths.Count >= 20);
            Assert.All(widths, width => Assert.InRange(width, 9f, 10f));
        }

        [Fact]
        public void RasterStrokeMeasuresItsWidthAcrossTheStroke()
        {
            var gradient = new ColorGradientExtractor(new CentralDifferenceGradient()).GetColorGradient(CreateVerticalStroke(50, 40, 0, 40));
            var measurements = new WidthMeasurer(new BresenhamRayFactory())
                .Measure(new RasterNormalSource(new LineWidthNormalPresenter(), gradient), gradient).ToList();

            Assert.NotEmpty(measurements);
            Assert.All(measurements, m => Assert.Equal(m.Origin.Y, m.End.Y));
            Assert.All(measurements, m => Assert.InRange(m.Length, 9f, 10f));
        }

        [Fact]
        public void ExtractingATransformedShapeTwiceLeavesTheItemAndGivesTheSameGeometry()
        {
            using (var container = new GraphicsContainer(100, 100, 72, 72))
            {
                var item = new ShapeItem { Path = Path.CreateRectanglePath(new System.Drawing.RectangleF(0, 0, 10, 10)),
                    Brush = new SolidBrush(RgbColor.FromRgb(0, 0, 255)), Transform = new System.Drawing.Drawing2D.Matrix(1, 0, 0, 1, 5, 5) };
                container.Items.Add(item);
                var extractor = new GraphicsContainerShapeExtractor(false);

                using (var first = extractor.ProcessContainerItems(container))
                using (var second = extractor.ProcessContainerItems(container))
                {
                    Assert.Equal(new System.Drawing.RectangleF(5, 5, 10, 10), first.ShapeData.Single().Path.GetBounds());
                    Assert.Equal(new System.Drawing.RectangleF(5, 5, 10, 10), second.ShapeData.Single().Path.GetBounds());
                }
                Assert.Equal(new System.Drawing.RectangleF(0, 0, 10, 10), item.Path.GetBounds());
            }
        }

        [Fact]
        public void AFillAndAStrokeOfTheSamePathMergeIntoOneShape()
        {
            using (var container = new GraphicsContainer(100, 100, 72, 72))
            {
                container.Items.Add(new ShapeItem { Path = Path.CreateRectanglePath(new System.Drawing.RectangleF(0, 0, 10, 10)),
                    Brush = new SolidBrush(RgbColor.FromRgb(0, 0, 255)) });
                container.Items.Add(new ShapeItem { Path = Path.CreateRectanglePath(new System.Drawing.RectangleF(0, 0, 10, 10)),
                    Pen = new Pen(RgbColor.FromRgb(255, 0, 0), 2) });

                using (var result = new GraphicsContainerShapeExtractor(false).ProcessContainerItems(container))
                {
                    var shape = Assert.Single(result.ShapeData);
                    Assert.NotNull(shape.Pen);
                    Assert.NotNull(shape.Brush);
                }
            }
        }

        /// <summary>
        /// Transparent black with an opaque black band 10 pixels wide from x = 20, between top and
        /// bottom.
        /// </summary>
        private static GrayscaleBitmap CreateVerticalStroke(int width, int height, int top, int bottom)
        {
            var pixels = new GrayscalePixel[width, height];
            for (int x = 0; x < width; x++)
                for (int y = 0; y < height; y++)
                    pixels[x, y] = new GrayscalePixel(0, (byte)(x >= 20 && x < 30 && y >= top && y < bottom ? 255 : 0));
            return new GrayscaleBitmap(pixels);
        }
    }
}
