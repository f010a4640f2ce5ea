/*
 * Measures stroke widths in vector or raster images by casting rays along normals. It first
 * derives a grayscale color gradient. A vector container is rasterized with a fixed margin. Its
 * shape outlines are then extracted as path segments moved by that same margin, so path points
 * line up with gradient pixels. Normals come from those segments for vectors, or from the gradient
 * alone for bitmaps, and WidthMeasurer casts each one. The measurement sequence is lazy and is
 * computed as it is enumerated.
 */
using System.Collections.Generic;
using Dalrivex.DesignAtoms.ImageProcessing.Extensions;
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring;
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.ColorGradient;
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.ColorGradient.Model;
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.ColorGradient.Strategies;
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.ColorGradient.Strategies.Decorators;
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Normals;
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Path;
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.RayCasting.Factories;
using Dalrivex.DesignAtoms.ImageProcessing.Parsing;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.AdvancedDrawing;

namespace Dalrivex.DesignAtoms.ImageProcessing
{
    public class LineWidthMeasurementService : ILineWidthMeasurementService
    {
        /// <summary>
        /// The rasterizer and the path extractor both use this pixel margin; changing it for only
        /// one would misalign the normals and the gradient.
        /// </summary>
        private const int GraphicsContainerMargin = 5;

        private readonly WidthMeasurer _widthMeasurer;
        private readonly PathExtractor _pathExtractor;
        private readonly IPathSegmentMeasurer _segmentMeasurer;
        private readonly GraphicsContainerRasterizer _graphicsContainerRasterizer;

        /// <summary>
        /// Collaborators are built once and reused by every call; none holds state that one
        /// measurement passes to the next.
        /// </summary>
        public LineWidthMeasurementService()
        {
            _widthMeasurer = CreateWidthMeasurer();
            _pathExtractor = CreatePathExtractor();
            _segmentMeasurer = CreateSegmentMeasurer();
            _graphicsContainerRasterizer = CreateGraphicsContainerRasterizer();
        }

        public IEnumerable<Measurement> MeasureVectorImage(GraphicsContainer graphicsContainer, float pathTraversalStep)
        {
            // The gradient is computed eagerly here. Only the later ray casting waits for
            // enumeration.
            var colorGradient = GetColorGradient(graphicsContainer);
            var pathSegments = _pathExtractor
                .FromGraphicsContainer(graphicsContainer, (float)GraphicsContainerMargin);

            // Normals are taken every pathTraversalStep along the segments, measured by
            // _segmentMeasurer, then aligned with the gradient and presented before casting.
            var normalSource = new VectorNormalSource(
                new PathNormalExtractor(_segmentMeasurer),
                new ColorGradientNormalMapper(),
                new LineWidthNormalPresenter(),
                pathSegments,
                pathTraversalStep,
                colorGradient);

            return _widthMeasurer.Measure(normalSource, colorGradient);
        }
        
        public IEnumerable<Measurement> MeasureRasterImage(Bitmap bitmap)
        {
            // A raster image has no path, so RasterNormalSource takes its normals from the
            // gradient alone.
            var colorGradient = GetColorGradient(bitmap);
            var normalSource = new RasterNormalSource(
                new LineWidthNormalPresenter(),
                colorGradient);

            return _widthMeasurer.Measure(normalSource, colorGradient);
        }

        private ImageColorGradient GetColorGradient(GraphicsContainer graphicsContainer)
        {
            var extractor = new ColorGradientExtractor(new CentralDifferenceGradient());
            // The rasterized bitmap is disposed once the gradient is extracted; the gradient
            // returned must not rely on it afterwards.
            using (var rasterizedBitmap = _graphicsContainerRasterizer.Rasterize(graphicsContainer, GraphicsContainerMargin))
            {
                return extractor.GetColorGradient(rasterizedBitmap.ToGrayscaleBitmap());
            }
        }
        
        private ImageColorGradient GetColorGradient(Bitmap bitmap)
        {
            // Unlike the vector case, raster gradients wrap central differences in an
            // adjacent-pixel averaging decorator.
            var extractor = new ColorGradientExtractor(new AdjacentPixelsAverageGradient(new CentralDifferenceGradient()));

            return extractor.GetColorGradient(bitmap.ToGrayscaleBitmap());
        }

        private WidthMeasurer CreateWidthMeasurer()
        {
            return new WidthMeasurer(new BresenhamRayFactory());
        }

        private PathExtractor CreatePathExtractor()
        {
            return new PathExtractor(new PathParser());
        }

        private IPathSegmentMeasurer CreateSegmentMeasurer()
        {
            return new GmPathSegmentMeasurer();
        }

        private GraphicsContainerRasterizer CreateGraphicsContainerRasterizer()
        {
            return new GraphicsContainerRasterizer();
        }
    }
}
