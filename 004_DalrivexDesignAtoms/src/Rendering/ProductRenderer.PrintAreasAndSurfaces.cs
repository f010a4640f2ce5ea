/*
 * Renders a product's print areas to hi-res or preview output, and builds layered proof images of
 * whole surfaces. Print-area rendering takes its settings from the print area's config, falling
 * back to the defaults, then builds a canvas, adds PDF boxes when the output is PDF, and hands
 * everything to the canvas's RenderWorkspace with an ImageWriter before reporting through
 * OnRenderedPrintArea. Surface rendering sizes one ARGB bitmap from the render bounds and DPI,
 * then draws mockup under-containers, design containers in bunches, and mockup over-containers
 * onto it. It then pipes the bitmap into the writer, removing alpha first for JPEG.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Http;
using Dalrivex.DesignAtoms.Canvas;
using Dalrivex.DesignAtoms.Canvas.Collection;
using Dalrivex.DesignAtoms.ColorManagement;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Configuration.RenderingConfig;
using Dalrivex.DesignAtoms.Convert;
using Dalrivex.DesignAtoms.Exceptions;
using Dalrivex.DesignAtoms.GmConverters;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Model.Color;
using Dalrivex.DesignAtoms.Model.Configuration;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Model.Utils;
using Dalrivex.DesignAtoms.Services;
using Dalrivex.DesignAtoms.Utils;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using Dalrivex.GraphicsMill.Codecs;
using Dalrivex.GraphicsMill.Transforms;
using NLog;
using Bitmap = Dalrivex.GraphicsMill.Bitmap;
using Pipeline = Dalrivex.GraphicsMill.Pipeline;
using PixelFormat = Dalrivex.GraphicsMill.PixelFormat;
using FileFormat = Dalrivex.GraphicsMill.Codecs.FileFormat;

namespace Dalrivex.DesignAtoms.Rendering
{
    public partial class ProductRenderer : IProductRenderer
    {
        /// <summary>
        /// Takes already-resolved hi-res settings; Dpi and ColorSpace must have values because both
        /// are read with Value. If CreateCanvas returns null, nothing is drawn, yet
        /// OnRenderedPrintArea still fires.
        /// </summary>
        private async Task RenderPrintArea(RenderingContext renderingContext, PrintArea printArea, RenderingConfig.HiResOutputRendering hiResRendering, IRenderingColorSettings colorSettings, IColorProfilesProvider? profilesProvider, PointF? offset, bool isPdf, CanvasBuilderSettings canvasBuilderSettings, ImageWriter writer, WorkspaceTransformParams workspaceTransformParams, object? state)
        {
            // Stays empty for non-PDF output, and is then passed on as null instead of as an empty
            // array.
            var pdfBoxes = new List<Tuple<string, RectangleF>>();
            if (isPdf)
            {
                pdfBoxes = GetPdfBoxes(printArea, offset);
            }

            var isPdfRenderDeviceProfileEnabled = IsPdfRenderDeviceProfileEnabled(hiResRendering);

            Dalrivex.DesignAtoms.Canvas.ICanvas canvas = CreateCanvas(printArea, hiResRendering.Dpi!.Value, canvasBuilderSettings, null);
            // The bounds include margin, safety lines and crop marks, so the output covers more
            // than printArea.Bounds.
            var bounds = printArea.GetBounds(PrintAreaBoundsType.WithMarginSafetyLinesCropMarks);

            canvas?.RenderWorkspace(renderingContext, writer, hiResRendering.Dpi.Value, hiResRendering.ColorSpace.Value.ToModel(), colorSettings, profilesProvider, bounds, hiResRendering.BackgroundColor, false, workspaceTransformParams, isPdf ? pdfBoxes.ToArray() : null, isPdfRenderDeviceProfileEnabled);

            // The reported size is the print area's own Bounds at the output DPI, not the expanded
            // render bounds.
            OnRenderedPrintArea(state, printArea.Bounds.Width, printArea.Bounds.Height, hiResRendering.Dpi.Value);
        }

        /// <summary>
        /// Resolves per-print-area hi-res settings itself, picks proof or hi-res values from
        /// isPreview, and passes the caller's state through to OnRenderedPrintArea.
        /// </summary>
        private async Task RenderPrintArea(
            RenderingContext renderingContext,
            PrintArea printArea,
            IEnumerable<SurfaceContainer> containers,
            RenderingConfig renderingConfig,
            IRenderingColorSettings colorSettings,
            IColorProfilesProvider? profilesProvider,
            WatermarkConfig? watermarkConfig,
            ImageWriter imageWriter,
            bool isPreview,
            object? state
        )
        {
            var surface = printArea.ParentSurface;

            var surfacePrintAreaConfig = renderingConfig.GetSurfaceConfig(_mergeUtil, surface);
            // Settings are looked up by print area name; a null entry falls back to the whole
            // default hi-res config.
            var printAreaConfig = surfacePrintAreaConfig.HiResOutput![printArea.Name] ?? renderingConfig.DefaultHiResOutputRendering!;

            Func<ICanvasRenderer?>? getRenderer = null;
            // A dedicated renderer is fetched only for exactly one container; with null or several
            // containers, getRenderer stays null.
            if (containers?.Count() == 1)
            {
                getRenderer = await GetRenderer(containers.Single(), isPreview);
            }

            // Crop marks are on, while mockup and safety lines are off; the canvas type follows
            // isPreview, Proof for preview and Hires otherwise.
            var canvas = _canvasBuilder.BuildCanvas(surface, printArea, watermarkConfig, new CanvasBuilderSettings { IncludeCropMarks = true, MockupEnabled = false, CanvasType = isPreview ? CanvasType.Proof : CanvasType.Hires, IncludeSafetyLines = false, ForceLegacyTextRendering = IsForceLegacyTextRenderingRequired(renderingContext, printAreaConfig) }, containers!, getRenderer!);
            var offset = _surfaceHandler.GetOffset(surface, printArea);
            // The surface offset shifts the PDF boxes so they line up with the print area's
            // position on the surface.
            var pdfBoxes = Equals(printAreaConfig.FileFormat, FileFormat.Pdf) ? GetPdfBoxes(printArea, offset).ToArray() : null;

            var isPdfRenderDeviceProfileEnabled = IsPdfRenderDeviceProfileEnabled(printAreaConfig);

            // Preview ignores the config and uses the fixed proof color space and DPI; otherwise
            // the print area value wins over the default.
            var colorSpace = isPreview ? ProofImageColorSpace : (printAreaConfig.ColorSpace ?? renderingConfig.DefaultHiResOutputRendering.ColorSpace!.Value).ToModel();
            var dpi = isPreview ? ProofImageDpi : printAreaConfig.Dpi ?? renderingConfig.DefaultHiResOutputRendering.Dpi!.Value;
            var bounds = printArea.GetBounds(PrintAreaBoundsType.WithMarginSafetyLinesCropMarks);

            var workspaceTransformParams = new WorkspaceTransformParams
            {
                FlipMode = printAreaConfig.FlipMode ?? renderingConfig.DefaultHiResOutputRendering.FlipMode.GetValueOrDefault(),
                RotateMode = NormalizeRotateMode(printAreaConfig.RotateMode ?? renderingConfig.DefaultHiResOutputRendering.RotateMode, surface.RotateAngle)
            };

            canvas.RenderWorkspace(renderingContext, imageWriter, dpi, colorSpace, colorSettings, profilesProvider, bounds, printAreaConfig.BackgroundColor ?? renderingConfig.DefaultHiResOutputRendering.BackgroundColor, isPreview, workspaceTransformParams, pdfBoxes, isPdfRenderDeviceProfileEnabled);
            OnRenderedPrintArea(state, printArea.Bounds.Width, printArea.Bounds.Height, dpi);
        }

        private string GetWatermarkStorageId(WatermarkConfig watermarkConfig, int width, int height)
        {
            // The hash covers the serialized watermark config, so a change in config or size gives
            // a different cache file name, e.g. watermark_<hash>_800x600.png.
            var watermarkHash = Md5Utils.ComputeFileIdString(watermarkConfig.GetBytes(_md5Util));
            // File name to cache watermark canvas
            return $"watermark_{watermarkHash}_{width}x{height}.png";
        }

        /// <summary>
        /// Builds a proof image of one surface by compositing its layers onto a single bitmap in
        /// z-order, then writes it through imageWriter.
        /// </summary>
        private async Task RenderSurface(RenderingContext renderingContext, Surface surface,
                                   RenderingConfig renderingConfig, WatermarkConfig watermarkConfig,
                                   ImageWriter imageWriter, Size? maxSize = null, ResizeMode? resizeMode = null)
        {
            var surfacePrintAreaConfig = renderingConfig.GetSurfaceConfig(_mergeUtil, surface);

            var proofConfig = surfacePrintAreaConfig.ProofImage ?? renderingConfig.DefaultProofRendering;
            // Color settings use the first print area's hi-res config; First() throws on a surface
            // with no print areas.
            var hiResConfig = renderingConfig.GetHiResOutputRendering(_mergeUtil, surface, surface.PrintAreas.First());
            var colorSettings = await _colorSettingsFactory.CreateProofRenderingColorSettingsAsync(proofConfig, hiResConfig).ConfigureAwait(false);
            var profilesProvider = await CreateColorProfilesProvider(surface).ConfigureAwait(false);

            PrepareSurfaceForProof(surface, proofConfig);

            var m = surface.Mockup;
            // Render bounds depend on whether the mockup has content and on its under and over
            // containers together.
            var renderBounds = GetRenderBounds(!IsEmptyMockup(m), surface, proofConfig, m.UnderContainers.Concat(m.OverContainers).ToArray());

            // maxSize and resizeMode are passed by ref, so the callee may change them while
            // deriving the DPI.
            var dpi = CalculateProofImageDpi(ref maxSize, ref resizeMode, renderBounds, false, out var keyForCaching);

            var backgroundColor = GetProofImageBackgroundColor(proofConfig.FileFormat!.Value);

            var workspaceTransformParams = new WorkspaceTransformParams
            {
                FlipMode = proofConfig.FlipMode.GetValueOrDefault(),
                RotateMode = NormalizeRotateMode(proofConfig.RotateMode, surface.RotateAngle)
            };
            // Bounds in points are converted to pixels at the chosen DPI, then rounded to whole
            // pixel counts.
            var pixelSize = RenderingSizeCalculator.CalculatePixelBounds(renderBounds, dpi);
            var boundsWidth = RenderingSizeCalculator.GetRoundedBounds(pixelSize.Width);
            var boundsHeight = RenderingSizeCalculator.GetRoundedBounds(pixelSize.Height);

            // A 90 or 270 degree turn swaps the canvas axes, e.g. a 1000x600 result becomes a
            // 600x1000 bitmap.
            if ((workspaceTransformParams.RotateMode == Configuration.RenderingConfig.RotationType.Rotate90) ||
                (workspaceTransformParams.RotateMode == Configuration.RenderingConfig.RotationType.Rotate270))
            {
                (boundsWidth, boundsHeight) = (boundsHeight, boundsWidth);
            }

            // The bitmap starts filled with a background color chosen by file format; 32bpp ARGB
            // keeps transparency until the write step.
            using (var image = new Bitmap(boundsWidth, boundsHeight, PixelFormat.Format32bppArgb, backgroundColor))
            {
                image.ColorProfile = colorSettings?.DestinationProfile;
                image.DpiX = dpi;
                image.DpiY = dpi;

                // The under layer is drawn only when mockup is enabled and under-containers exist;
                // NoPrint containers are filtered out, and this layer is rendered straight into
                // the bitmap.
                if (proofConfig.MockupEnabled.GetValueOrDefault() && !IsEmptyMockupContainers(m.UnderContainers))
                {
                    var underSurface = new Surface(renderBounds.Width, renderBounds.Height);
                    underSurface.Mockup.UnderContainers.AddRange(m.UnderContainers.Where(c => !c.VisualizationPermissions.NoPrint));

                    var canvas = await CreateCanvas(renderingContext, underSurface, null, null, proofConfig).ConfigureAwait(false);

                    canvas.RenderWorkspace(renderingContext,
                        image,
                        dpi,
                        ProofImageColorSpace,
                        colorSettings,
                        profilesProvider,
                        null,
                        null,
                        false,
                        workspaceTransformParams);
                }

                // One settings object serves every bunch; its Dpi comes from the default hi-res
                // DPI, or ProofImageDpi if that is unset.
                var settings = new CanvasBuilderSettings
                {
                    IncludeCropMarks = true,
                    MockupEnabled = false,
                    IncludeSafetyLines = proofConfig.SafetyLinesEnabled.GetValueOrDefault(),
                    Dpi = renderingConfig.DefaultHiResOutputRendering.Dpi ?? ProofImageDpi,
                    CanvasType = CanvasType.Proof,
                    ForceLegacyTextRendering = renderingContext.ForceLegacyTextRendering
                };

                // Each bunch is rendered on a temporary surface of render-bounds size and drawn at
                // 0,0, so later bunches cover earlier ones and container order is kept.
                foreach (var containerBunch in GetContainersBunchForRendering(surface))
                {
                    var tmpSurface = new Surface(renderBounds.Width, renderBounds.Height);
                    tmpSurface.Containers.AddRange(containerBunch);

                    Func<ICanvasRenderer?>? getRenderer = null;
                    var simpleBunch = false;
                    // Only a bunch holding a single non-Normal container gets its own renderer and
                    // the simpleBunch flag; bunches of Normal containers use the builder's
                    // default.
                    if (containerBunch.Count() == 1 && containerBunch.First().RenderingType != RenderingType.Normal)
                    {
                        getRenderer = await GetRenderer(containerBunch.First(), true).ConfigureAwait(false);
                        simpleBunch = true;
                    }

                    var canvas = _canvasBuilder.BuildCanvas(tmpSurface, null, watermarkConfig, settings, containerBunch, getRenderer);

                    // Each bunch gets its own graphics object, which is disposed after that
                    // bunch's rendered image is drawn.
                    using (var g = image.GetAdvancedGraphics())
                    {
                        // if we use transparent background, speed optimisation is not supported
                        using (var renderedContainer = canvas.RenderWorkspace(renderingContext,
                                   dpi,
                                   ProofImageColorSpace,
                                   colorSettings,
                                   profilesProvider,
                                   renderBounds,
                                   null,
                                   true,
                                   workspaceTransformParams,
                                   simpleBunch)!)
                        {
                            g.DrawImage(renderedContainer, 0, 0);
                        }
                    }
                }

                // Drawn after all design bunches so mockup overlays sit on top. Over-containers go
                // into the temporary surface's UnderContainers, the same slot used for the under
                // layer.
                if (proofConfig.MockupEnabled.GetValueOrDefault() && !IsEmptyMockupContainers(m.OverContainers))
                {
                    var overSurface = new Surface(renderBounds.Width, renderBounds.Height);
                    overSurface.Mockup.UnderContainers.AddRange(m.OverContainers.Where(c => !c.VisualizationPermissions.NoPrint));

                    var canvas = await CreateCanvas(renderingContext, overSurface, null, null, proofConfig).ConfigureAwait(false);

                    using (var g = image.GetAdvancedGraphics())
                    {
                        using (var renderedContainer = canvas!.RenderWorkspace(renderingContext,
                                   dpi,
                                   ProofImageColorSpace,
                                   colorSettings,
                                   profilesProvider,
                                   null,
                                   null,
                                   false,
                                   workspaceTransformParams)!)
                        {
                            g.DrawImage(renderedContainer, 0, 0);
                        }
                    }
                }

                // JPEG cannot store alpha, so for a JpegWriter the image is flattened onto the
                // same background color first; other writers get the ARGB pixels as they are.
                using (var removeAlpha = new RemoveAlpha())
                {
                    var pipeline = new Pipeline(image);
                    if (imageWriter is JpegWriter)
                    {
                        removeAlpha.BackgroundColor = backgroundColor;
                        pipeline.Add(removeAlpha);
                    }

                    pipeline.Add(imageWriter);
                    pipeline.Run();
                }
            }
        }

        /// <summary>
        /// Splits the surface's containers, in order, into runs: neighbouring Normal containers
        /// share a bunch, and each non-Normal container stands alone. For example, [Normal A,
        /// Normal B, other C, Normal D] gives [A,B], [C], [D]. A surface with no containers yields
        /// one empty bunch.
        /// </summary>
        private IEnumerable<IEnumerable<SurfaceContainer>> GetContainersBunchForRendering(Surface surface)
        {
            bool isCurrentBunchCompatible(List<SurfaceContainer> bunch, SurfaceContainer container)
            {
                if (!bunch.Any())
                {
                    return true;
                }

                // Joining the current bunch needs both its last container and the new one to be
                // Normal, so two neighbouring non-Normal containers still split.
                if (bunch.Last().RenderingType == container.RenderingType && container.RenderingType == RenderingType.Normal)
                {
                    return true;
                }

                return false;
            }

            var curBunch = new List<SurfaceContainer>();
            foreach (var curContainer in surface.Containers)
            {
                if (!isCurrentBunchCompatible(curBunch, curContainer))
                {
                    yield return curBunch;

                    curBunch = new List<SurfaceContainer>();
                }

                curBunch.Add(curContainer);
            }

            yield return curBunch;
        }

        /// <summary>
        /// Builds named PDF box rectangles. With a margin, bleed and trim come from crop rectangles
        /// and are shifted by a non-empty offset. Safety lines that declare a PdfBox follow,
        /// skipping bleed and trim then, since those are already added.
        /// </summary>
        private List<Tuple<string, RectangleF>> GetPdfBoxes(PrintArea printArea, PointF? offset)
        {
            var printAreaRect = new RectangleF(PointF.Empty, printArea.Bounds.Size);
            var pdfBoxes = new List<Tuple<string, RectangleF>>();

            if (printArea.HasMargin)
            {
                var bleedRect = printArea.GetCropRectangle(PrintArea.BleedSafetyLineName);
                if (bleedRect.HasValue)
                {
                    var bleedRectResult = offset.HasValue && !offset.Value.IsEmpty
                        ? new RectangleF(bleedRect.Value.Left + offset.Value.X, bleedRect.Value.Top + offset.Value.Y, bleedRect.Value.Width, bleedRect.Value.Height)
                        : bleedRect.Value;

                    pdfBoxes.Add(Tuple.Create(PdfBox.BleedBox.ToString(), bleedRectResult));
                }

                var trimRect = printArea.GetCropRectangle(PrintArea.TrimSafetyLineName);
                if (trimRect.HasValue)
                {
                    var trimResultRect = offset.HasValue && !offset.Value.IsEmpty
                        ? new RectangleF(trimRect.Value.Left + offset.Value.X, trimRect.Value.Top + offset.Value.Y, trimRect.Value.Width, trimRect.Value.Height)
                        : trimRect.Value;

                    pdfBoxes.Add(Tuple.Create(PdfBox.TrimBox.ToString(), trimResultRect));
                }
            }

            foreach (var safetyLine in printArea.SafetyLines)
            {
                if (safetyLine.PdfBox == null)
                {
                    continue;
                }

                // The Bleed and Trim skips apply only when a margin exists; without one, safety
                // lines supply those boxes themselves.
                if (printArea.HasMargin)
                {
                    // ReSharper disable once PossibleInvalidOperationException
                    if (safetyLine.PdfBox.Value == PdfBox.BleedBox)
                    {
                        continue;
                    }

                    // ReSharper disable once PossibleInvalidOperationException
                    if (safetyLine.PdfBox.Value == PdfBox.TrimBox)
                    {
                        continue;
                    }
                }

                // Safety-line rectangles are computed against the print area placed at the origin,
                // then moved by the offset.
                var lineRect = safetyLine.GetRectangle(printAreaRect);
                // Only positive offset parts are applied here, e.g. offset (-5, 10) moves the
                // rectangle by (0, 10).
                var offsetX = offset?.X > 0 ? offset.Value.X : 0;
                var offsetY = offset?.Y > 0 ? offset.Value.Y : 0;
                lineRect.Location = new PointF(lineRect.Location.X + offsetX, lineRect.Location.Y + offsetY);

                pdfBoxes.Add(Tuple.Create(safetyLine.PdfBox.ToString(), lineRect));
            }

            return pdfBoxes;
        }

        /// <summary>
        /// Returns the crop rectangle of the configured safety line, or null when no name is set or
        /// no print area has that line. It throws if more than one print area has it.
        /// </summary>
        private RectangleF? GetSafetyLinesBounds(Surface surface, RenderingConfig.ProofImageRendering proofConfig)
        {
            if (string.IsNullOrEmpty(proofConfig.CropSafetyLineName))
            {
                return null;
            }

            var safetyLinesCrops = new List<RectangleF>();

            foreach (var printArea in surface.PrintAreas)
            {
                var crop = printArea.GetCropRectangle(proofConfig.CropSafetyLineName);
                if (crop.HasValue)
                {
                    safetyLinesCrops.Add(crop.Value);
                }
                // Checked inside the loop, so the throw happens as soon as a second matching print
                // area is found.
                if (safetyLinesCrops.Count > 1)
                {
                    throw new global::System.Exception("SafetyLines crop configuration inconsistent.");
                }
            }

            return safetyLinesCrops.Count != 1 ? (RectangleF?)null : safetyLinesCrops[0];
        }

        /// <summary>
        /// Null or empty input returns every surface. Otherwise indexes are de-duplicated, sorted
        /// and range-checked, e.g. [2,0,2] returns surfaces 0 and 2 in that order.
        /// </summary>
        private IEnumerable<Surface> GetRequestedSurfaces(Product product, IEnumerable<int>? requestedSurfaceIndexes)
        {
            if (requestedSurfaceIndexes == null || !requestedSurfaceIndexes.Any())
            {
                return product.Surfaces;
            }

            var indexes = NormalizeSurfaceIndexes(requestedSurfaceIndexes);

            var result = new List<Surface>();

            foreach (var idx in indexes)
            {
                if ((idx < 0) || (idx >= product.Surfaces.Count))
                {
                    // One bad index fails the whole request, with no partial result.
                    throw new ArgumentOutOfRangeException("One or more of the received indexes were out of range");
                }

                result.Add(product.Surfaces[idx]);
            }

            return result;
        }

        private IEnumerable<int> NormalizeSurfaceIndexes(IEnumerable<int> surfaceIndexes)
        {
            return surfaceIndexes.Distinct().OrderBy(x => x);
        }

        /// <summary>
        /// Convenience overload for callers that don't need the cache key the full overload
        /// returns.
        /// </summary>
        private float CalculateProofImageDpi(ref Size? maxSize, ref ResizeMode? resizeMode, RectangleF renderBounds, bool isThumbnail)
        {
            return CalculateProofImageDpi(ref maxSize, ref resizeMode, renderBounds, isThumbnail, out _);
        }
    }
}
