/*
 * Renders a proof image of one product surface into a temporary file and returns that file's path.
 * The method checks its indices, resolves the surface, proof and hi-res configs, and picks a
 * mockup; from these it works out the render bounds and the DPI. The base bitmap comes from one of
 * two sources. If a mockup container holds a SmartItem, it is a 3D preview. Otherwise it is the
 * printable under-mockup canvas, with print area portions or the whole surface drawn over it.
 * Over-transform containers and an optional watermark are then composited on top. A pipeline
 * resizes and writes the result, and the temp file is deleted if any step throws.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Dalrivex.DesignAtoms.Canvas;
using Dalrivex.DesignAtoms.Canvas.Collection;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.ColorManagement;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Configuration.RenderingConfig;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.GmConverters;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Model.Math;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.Codecs;
using Dalrivex.GraphicsMill.Transforms;
using NLog;
using Bitmap = Dalrivex.GraphicsMill.Bitmap;
using Rectangle = Dalrivex.GraphicsMill.Rectangle;
using ResizeInterpolationMode = Dalrivex.DesignAtoms.Configuration.RenderingConfig.ResizeInterpolationMode;

namespace Dalrivex.DesignAtoms.Rendering
{
    public partial class ProductRenderer : IProductRenderer
    {
        /// <summary>
        /// Returns a temp file path in the configured temp directory, written in
        /// proofConfig.FileFormat. maxSize and resizeMode are passed by reference to
        /// CalculateProofImageDpi, which may replace them before they reach the resize steps.
        /// </summary>
        private async Task<string> RenderProofImage(
          Product product,
          int surfaceIndex,
          int mockupIndex,
          RenderingConfig renderingConfig,
          float? maxSize,
          ResizeMode? resizeMode,
          ResizeInterpolationMode? interpolationMode,
          bool isThumbnail)
        {
            if (product == null)
                throw new ArgumentNullException(nameof(product));
            if (renderingConfig == null)
                throw new ArgumentNullException(nameof(renderingConfig));
            if (surfaceIndex < -1 || surfaceIndex > product.Surfaces.Count - 1)
                throw new ArgumentOutOfRangeException(nameof(surfaceIndex));
            Surface surface = product.Surfaces[surfaceIndex];
            // mockupIndex only has an upper bound when the surface has preview mockups. With none,
            // any non-negative index passes, and ElementAtOrDefault below yields null, so
            // surface.Mockup is used.
            if (mockupIndex < 0 || surface.PreviewMockupsCount > 0 && mockupIndex >= surface.PreviewMockupsCount)
                throw new ArgumentOutOfRangeException(nameof(mockupIndex));
            _logger.TraceExt("RenderProofImage start", methodName: "RenderProofImage");
            // This mutates the caller's config, so the default hi-res settings stay on it after
            // the call. It must run before GetSurfaceConfig reads the config.
            if (renderingConfig.DefaultHiResOutputRendering == null)
                renderingConfig.DefaultHiResOutputRendering = RenderingConfig.HiResOutputRendering.GetDefault();
            var surfaceConfig = renderingConfig.GetSurfaceConfig(_mergeUtil, surface);
            var proofConfig = surfaceConfig.ProofImage;
            // The hi-res settings of the first print area alone drive the proof color settings.
            // First throws if the surface has no print areas.
            RenderingConfig.HiResOutputRendering hiResOutputRendering = surfaceConfig.HiResOutput[surface.PrintAreas.First().Name];
            IRenderingColorSettings proofRendering = await _colorSettingsFactory.CreateProofRenderingColorSettingsAsync(proofConfig, hiResOutputRendering).ConfigureAwait(false);
            IColorProfilesProvider colorProfilesProvider = await CreateColorProfilesProvider(surface).ConfigureAwait(false);
            bool proofImageMockupEnabled = proofConfig.MockupEnabled.GetValueOrDefault();

            // Flip is never applied. Only rotation is taken, from proofConfig.RotateMode
            // normalized against the surface's own rotate angle.
            var transformParams = new WorkspaceTransformParams(FlipType.Unmodified,
                NormalizeRotateMode(proofConfig.RotateMode, surface.RotateAngle));


            // An index past the end of PreviewMockups gives null here, which selects the surface's
            // default mockup.
            var mockup = surface.PreviewMockups.ElementAtOrDefault(mockupIndex) ?? surface.Mockup;
            var printArea = surface.PrintAreas.First();
            // Under containers come before over containers. This array is used only to compute the
            // render bounds.
            var mockupsToRender = mockup.UnderContainers.Concat(mockup.OverContainers).ToArray();

            // An empty mockup turns mockup mode off whatever the config says. The bounds and the
            // later compositing branch then fall back to print area rendering.
            if (IsEmptyMockup(mockup))
                proofImageMockupEnabled = false;
            RenderingContext renderingContext = CreateRenderingContext();
            try
            {
                // renderBounds is in points, while resolution is the DPI used for every canvas
                // render below.
                var renderBounds = GetRenderBounds(proofImageMockupEnabled, surface, proofConfig, mockupsToRender);
                var resolution = CalculateProofImageDpi(ref maxSize, ref resizeMode, renderBounds, isThumbnail, out var proofImageSize);
                // The container is always created. When no watermark is configured it stays empty,
                // and the Items.Any check near the end skips compositing.
                var watermarkContainer = new SurfaceContainer { Name = _watermarkMockupName };

                if (product.WatermarkConfig != null && product.WatermarkConfig.Visibility.Proof)
                {
                    // This removes from the product's mockup object itself, so the removal
                    // persists after this call.
                    var previousWatermarkMockup = mockup.OverContainers.FirstOrDefault(c => c.Name == _watermarkMockupName);
                    if (previousWatermarkMockup != null)
                        mockup.OverContainers.Remove(previousWatermarkMockup);

                    // For 90 or 270 degree rotation, width and height swap so the watermark
                    // matches the rotated output. For example, 600 by 400 pt bounds rotated 90
                    // give a 400 wide, 600 high watermark.
                    var isPortrait = transformParams.RotateMode == RotationType.Rotation90 ||
                                     transformParams.RotateMode == RotationType.Rotation270;
                    float watermarkWidthPts = isPortrait ? renderBounds.Height : renderBounds.Width;
                    // Convert.ToInt32 rounds to the nearest integer, with halves going to even, so
                    // 400.5 gives 400. The point values are used directly as pixel counts.
                    var watermarkWidthPx = Convert.ToInt32(watermarkWidthPts);
                    float watermarkHeightPts = isPortrait ? renderBounds.Width : renderBounds.Height;
                    var watermarkHeightPx = Convert.ToInt32(watermarkHeightPts);



                    var watermarkRenderingResult =
                        await RenderWatermarkToStorageId(renderingConfig, product.WatermarkConfig,
                                watermarkWidthPx, watermarkHeightPx)
                            .ConfigureAwait(false);


                    var watermarkImageItem = new ImageItem(watermarkRenderingResult.StorageId, new PointF(0, 0),
                        watermarkWidthPx, watermarkHeightPx);

                    watermarkContainer.Items.Add(watermarkImageItem);
                }

                // Runs after the watermark is prepared and before any print area or surface is
                // rendered.
                PrepareProductForProof(product, proofConfig);

                // Pairs each print area with its configured crop rectangle. If any print area has
                // a crop, the crop branch below renders all of them, using its own bounds for
                // those without one.
                var printAreaToCropRect = surface.PrintAreas.Select(pa =>
                    new
                    {
                        PrintArea = pa,
                        CropRectangle = surfaceConfig.HiResOutput[pa.Name].CropRectangle
                    }).ToArray();

                var printAreaForCrop = printAreaToCropRect.FirstOrDefault(d => d.CropRectangle != null);

                Bitmap printAreaBitmap = null;
                // The path is chosen before rendering so that the catch block can delete a partly
                // written file.
                string tempFileName = FileSystemUtils.GetTempFilePath(_configuration.TempDirectory, proofConfig.FileFormat.Value);
                try
                {
                    // A SmartItem container found only among the over containers is moved into the
                    // under containers, which changes the mockup. It then drives the 3D preview
                    // and is excluded from the over-transform pass.
                    var smartItemContainer = mockup.UnderContainers.FirstOrDefault(c => c.Items.Any(i => i is SmartItem));
                    if (smartItemContainer == null)
                    {
                        var containerToMove = mockup.OverContainers.FirstOrDefault(c => c.Items.Any(i => i is SmartItem));
                        if (containerToMove != null)
                        {
                            mockup.OverContainers.Remove(containerToMove);
                            mockup.UnderContainers.Add(containerToMove);
                            smartItemContainer = containerToMove;
                        }
                    }

                    bool isProductSmartPattern = smartItemContainer != null;
                    // Thumbnails and full proofs use different color spaces for every canvas
                    // render in this method.
                    var renderingColorSpace = isThumbnail ? ThumbnailColorSpace : ProofImageColorSpace;
                    if (isProductSmartPattern)
                    {
                        // The 3D preview path accepts no rotation at all.
                        if (transformParams.RotateMode != RotationType.Rotation0)
                            throw new UnexpectedException("ProofImage rotation is not supported on 3d preview");

                        // The crop print area is preferred over the first one. Its hi-res DPI must
                        // be set, or Value throws.
                        var smartPrintArea = printAreaForCrop != null ? printAreaForCrop.PrintArea : surface.PrintAreas.First();
                        printAreaBitmap = await Render3DPreviewMockup(renderingContext, smartItemContainer,
                            new SizeF(renderBounds.Width, renderBounds.Height),
                            smartPrintArea, proofConfig,
                            proofRendering, colorProfilesProvider, surfaceConfig.HiResOutput[smartPrintArea.Name].Dpi.Value, printAreaForCrop?.CropRectangle).ConfigureAwait(false);
                    }
                    else
                    {
                        // This builds a fresh surface the size of the render bounds. It holds only
                        // under containers not flagged NoPrint, so those never appear in the
                        // proof.
                        Surface downMockupSurface = new Surface(renderBounds.Width, renderBounds.Height);
                        downMockupSurface.Mockup.UnderContainers.AddRange(mockup.UnderContainers.Where(c =>
                            !c.VisualizationPermissions.NoPrint));

                        var mockupCanvas = await CreateCanvas(renderingContext, downMockupSurface,
                                       null, null, proofConfig).ConfigureAwait(false);
                        _logger.TraceExt("Render downMockupCanvas", methodName: "RenderProofImage");
                        // Thumbnails get a fixed background, while proofs get one chosen by the
                        // output file format.
                        printAreaBitmap = mockupCanvas.RenderWorkspace(
                            renderingContext,
                            resolution,
                            renderingColorSpace,
                            proofRendering,
                            colorProfilesProvider,
                            fillBackground: isThumbnail ? ThumbnailBackgroundColor : GetProofImageBackgroundColor(proofConfig.FileFormat.Value),
                            workspaceTransformParams: transformParams);

                        _logger.TraceExt("Render downMockupCanvas done", methodName: "RenderProofImage");
                        using (var bitmapGraphics = printAreaBitmap.GetAdvancedGraphics())
                        {
                            // There are three ways to fill the bitmap. Cropped print area portions
                            // are used if any crop exists. Uncropped print areas are used when
                            // mockup mode is off. Otherwise the whole surface is rendered.
                            if (printAreaForCrop != null)
                            {
                                foreach (var printAreaCrop in printAreaToCropRect)
                                {
                                    var cropPrintArea = printAreaCrop.PrintArea;
                                    var cropRectangle = printAreaCrop.CropRectangle ?? cropPrintArea.Bounds;
                                    // Each cropped print area renders at its own hi-res DPI, read
                                    // through the merged rendering config.
                                    var cropPrintAreaDpi = renderingConfig.GetHiResOutputRendering(_mergeUtil, cropPrintArea).Dpi;
                                    using (var printAreaPortion = await RenderPrintAreaProof(renderingContext, cropPrintArea,
                                            proofConfig, proofRendering, colorProfilesProvider,
                                            resolution, cropPrintAreaDpi.Value,
                                            cropRectangle).ConfigureAwait(false))
                                    {
                                        // The print area's source location is rotated to match
                                        // transformParams, using the surface height and render
                                        // bounds. It is then converted from points to pixels at
                                        // the render resolution to give the draw offset.
                                        var rotatedCropLocation = RotatePoint(
                                            cropPrintArea.GetBounds(PrintAreaBoundsType.Source),
                                            transformParams.RotateMode,
                                            surface.Height,
                                            renderBounds);
                                        var portionPosition = new Point(
                                            Utils.ConvertPointsToPixels(resolution, rotatedCropLocation.X),
                                            Utils.ConvertPointsToPixels(resolution, rotatedCropLocation.Y)
                                        );
                                        bitmapGraphics.DrawImage(printAreaPortion,
                                            portionPosition.X,
                                            portionPosition.Y);
                                    }
                                }
                            }
                            else if (!proofImageMockupEnabled)
                            {
                                // Offsets are taken relative to the first print area's source
                                // bounds, so it lands at (0,0). For example, print areas at x=50
                                // and x=150 put the second one 100 pt to the right, converted to
                                // pixels.
                                var renderingSurfaceBounds = printArea.GetBounds(PrintAreaBoundsType.Source);
                                var printAreaPdfResolution = renderingConfig.GetHiResOutputRendering(_mergeUtil, printArea).Dpi;

                                // Every print area renders at the first print area's hi-res DPI,
                                // not its own.
                                foreach (var pa in surface.PrintAreas)
                                {
                                    var paBounds = pa.GetBounds(PrintAreaBoundsType.Source);
                                    var portionPosition = new PointF(
                                        Utils.ConvertPointsToPixels(resolution, paBounds.X - renderingSurfaceBounds.X),
                                        Utils.ConvertPointsToPixels(resolution, paBounds.Y - renderingSurfaceBounds.Y));
                                    using (var printAreaPortion = await RenderPrintAreaProof(
                                            renderingContext, pa, proofConfig, proofRendering, colorProfilesProvider,
                                            resolution, printAreaPdfResolution.Value)
                                        .ConfigureAwait(false))
                                        bitmapGraphics.DrawImage(printAreaPortion, portionPosition.X, portionPosition.Y);
                                }
                            }
                            else
                            {
                                _logger.TraceExt("render printAreaBitmap GetSurfaceBitmap", methodName: "RenderProofImage");
                                // The whole surface renders at the render bounds size and is drawn
                                // at the bitmap origin.
                                using (Bitmap surfaceBitmap = await RenderSurfaceProof(renderingContext, surface, renderingConfig,
                                    resolution, renderBounds.Size).ConfigureAwait(false))
                                    bitmapGraphics.DrawImage(surfaceBitmap, 0, 0);
                                _logger.TraceExt("render printAreaBitmap GetSurfaceBitmap done", methodName: "RenderProofImage");
                            }
                        }
                    }

                    // Over containers flagged by UseOverTransform render on a canvas the size of
                    // the full surface. That canvas is then shifted by minus the render bounds
                    // origin so surface coordinates line up with the bitmap.
                    if (mockup.OverContainers.Any(c => proofConfig.UseOverTransform(c)))
                        using (var bitmapGraphics = printAreaBitmap.GetAdvancedGraphics())
                        {
                            var overMockup = new Surface(surface.Width, surface.Height);
                            overMockup.Mockup.OverContainers
                                .AddRange(mockup.OverContainers.Where(c => proofConfig.UseOverTransform(c)));

                            var mockupCanvas = await CreateCanvas(renderingContext, overMockup,
                                       null, null, proofConfig).ConfigureAwait(false);

                            if (isProductSmartPattern)
                            {
                                // For the 3D preview, resolution becomes the first SmartItem's
                                // SourceDpi. The new value also carries into the watermark step.
                                resolution = smartItemContainer.Items.OfType<SmartItem>().First().SourceDpi;
                            }

                            _logger.TraceExt("Render upMockupCanvas", methodName: "RenderProofImage");
                            using (var surfaceBitmapOver = mockupCanvas.RenderWorkspace(renderingContext,
                                    resolution,
                                    renderingColorSpace,
                                    proofRendering,
                                    colorProfilesProvider,
                                    workspaceTransformParams: transformParams))
                            {
                                // For example, a render bounds X of -20 pt places the over layer
                                // 20 pt to the right, in pixels at the current resolution.
                                var offsetToPrintArea = new PointF(
                                    Utils.ConvertPointsToPixelsFloat(resolution, -renderBounds.X),
                                    Utils.ConvertPointsToPixelsFloat(resolution, -renderBounds.Y));
                                bitmapGraphics.DrawImage(surfaceBitmapOver, offsetToPrintArea.X, offsetToPrintArea.Y,
                                    1);
                            }

                            _logger.TraceExt("Render upMockupCanvas done", methodName: "RenderProofImage");
                        }

                    if (watermarkContainer != null)
                        if (watermarkContainer.Items.Any())
                            using (var graphics = printAreaBitmap.GetAdvancedGraphics())
                            {
                                // The watermark surface takes its size from the first item's
                                // source rectangle, and its canvas gets no proof config.
                                var watermarkSize = (watermarkContainer.Items.First() as ShapeItem).SourceRectangle.Size;
                                var watermarkSurface = new Surface(watermarkSize.Width, watermarkSize.Height);
                                watermarkSurface.Containers.Add(watermarkContainer);
                                var watermarkCanvas = await CreateCanvas(renderingContext, watermarkSurface, null, null, null).ConfigureAwait(false);
                                if (isProductSmartPattern)
                                {
                                    resolution = smartItemContainer.Items.OfType<SmartItem>().First().SourceDpi;
                                }
                                _logger.TraceExt("Render watermarkCanvas", methodName: "RenderProofImage");
                                // The watermark is drawn at the origin without transform params.
                                // Its width and height were already swapped for rotated output.
                                using (var surfaceWatermarkBitmap = watermarkCanvas.RenderWorkspace(renderingContext,
                                        resolution,
                                        renderingColorSpace, proofRendering, colorProfilesProvider))
                                    graphics.DrawImage(surfaceWatermarkBitmap, 0, 0, 1);
                                _logger.TraceExt("Render watermarkCanvas done", methodName: "RenderProofImage");
                            }

                    if (isProductSmartPattern)
                    {
                        // 3D preview output is scaled to fit within maxSize, with the
                        // interpolation chosen by configuration. maxSize must have a value by this
                        // point.
                        ResizeInterpolationMode interpolation = _configuration.UseAnisotropic9ResizeMode
                            ? ResizeInterpolationMode.Anisotropic9
                            : ResizeInterpolationMode.HighQualityBicubic;

                        printAreaBitmap.Transforms.Resize(maxSize.Value, interpolation.ToGm(), ResizeMode.Fit);
                    }

                    // The DPI metadata is set to ProofImageDpi whatever resolution was used to
                    // render.
                    printAreaBitmap.DpiX = ProofImageDpi;
                    printAreaBitmap.DpiY = ProofImageDpi;
                    // An explicit interpolation argument overrides the proof config's setting. A
                    // null command means no resize step is added.
                    var localXformResizeCommand = GetResize(proofImageSize, resizeMode,
                        interpolationMode ?? proofConfig.InterpolationMode);
                    _logger.TraceExt("RenderProofImage CreateImageWriter", methodName: "RenderProofImage");
                    using (ImageWriter imageWriter = CreateImageWriter(tempFileName))
                    {
                        // The pipeline runs in order: the bitmap source, an optional resize, alpha
                        // removal for JPEG output because JPEG has no alpha channel, and then the
                        // writer.
                        var pipeline = new Pipeline {
                            printAreaBitmap
                        };
                        if (localXformResizeCommand != null)
                            pipeline.Add(localXformResizeCommand);
                        if (imageWriter is JpegWriter)
                            pipeline.Add(new RemoveAlpha());
                        pipeline.Add(imageWriter);
                        pipeline.Run();
                    }

                }
                catch (Exception)
                {
                    // Deletes any partial output, then rethrows the original exception with its
                    // stack intact.
                    if (File.Exists(tempFileName))
                        File.Delete(tempFileName);
                    throw;
                }
                finally
                {
                    // The bitmap is disposed on success as well, since only the file path is
                    // returned.
                    printAreaBitmap?.Dispose();
                }

                _logger.TraceExt("RenderProofImage end", methodName: "RenderProofImage");

                return tempFileName;
            }
            finally
            {
                // The rendering context outlives every render and file write above and is disposed
                // however the method exits.
                renderingContext?.Dispose();
            }

        }
    }
}
