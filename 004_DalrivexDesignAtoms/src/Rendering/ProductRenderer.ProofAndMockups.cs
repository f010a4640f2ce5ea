/*
 * Helpers for building proof images and mockup previews. They work out the proof image's output
 * DPI and the page area to render, and prepare products and surfaces before hi-res or proof
 * rendering. Other helpers build an optional resize step and size watermark text. One path
 * composites 3D preview mockups: runs of ordinary mockup items are rendered as layers, and each
 * smart item in between draws a rendered print area into its warped frame. RenderPrintAreaProof
 * produces those print area bitmaps, optionally cropped, with non-printing containers drawn over
 * them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using Dalrivex.DesignAtoms.Canvas;
using Dalrivex.DesignAtoms.Canvas.Collection;
using Dalrivex.DesignAtoms.Canvas.ItemHandlers;
using Dalrivex.DesignAtoms.ColorManagement;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Configuration.RenderingConfig;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.GmConverters;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Model.Color;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Model.Math;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using Dalrivex.GraphicsMill.Templates;
using Dalrivex.GraphicsMill.Transforms;
using Bitmap = Dalrivex.GraphicsMill.Bitmap;
using Color = Dalrivex.GraphicsMill.Color;
using Surface = Dalrivex.DesignAtoms.Model.Surface;
using PointF = System.Drawing.PointF;
using ResizeInterpolationMode = Dalrivex.DesignAtoms.Configuration.RenderingConfig.ResizeInterpolationMode;
using NLog;
using Item = Dalrivex.DesignAtoms.Model.Items.Item;
using RgbColor = Dalrivex.GraphicsMill.RgbColor;
using PixelFormat = Dalrivex.GraphicsMill.PixelFormat;

namespace Dalrivex.DesignAtoms.Rendering
{
    public partial class ProductRenderer : IProductRenderer
    {
        /// <summary>
        /// Returns the DPI at which the render bounds fit the requested size, and writes the
        /// resolved maxSize and resizeMode back through the ref parameters for the caller. Example:
        /// bounds 720x360 points, target size 600x300, maxSize 600x600: zoomX = zoomY ≈ 0.833,
        /// zoomMax = min(1.667, 0.833) = 0.833, so the DPI is 0.833 times the base DPI.
        /// </summary>
        private float CalculateProofImageDpi(
            ref Size? maxSize,
            ref ResizeMode? resizeMode,
            RectangleF renderBounds,
            bool isThumbnail,
            out Size targetSize)
        {
            // The page size and a square of ProofImageDefaultMaxSize on each side are passed as
            // fallbacks. The caller sees the result because the parameter is ref.
            maxSize = GetMaxSize(maxSize, new SizeF(renderBounds.Width, renderBounds.Height),
                new Size(ProofImageDefaultMaxSize, ProofImageDefaultMaxSize));

            // A missing resize mode means Fit, and the caller also sees this value.
            resizeMode = resizeMode ?? ResizeMode.Fit;

            // Points are 1/72 inch. Converting the pixel count back to points checks whether it
            // falls short of the width; if so, one extra pixel makes the image cover the whole
            // bounds.
            var proofImageWidth = Utils.Units.ConvertPointsToPixels(ProofImageDpi, renderBounds.Width);
            if (proofImageWidth * 72 / ProofImageDpi < renderBounds.Width)
            {
                proofImageWidth++;
            }

            var proofImageHeight = Utils.Units.ConvertPointsToPixels(ProofImageDpi, renderBounds.Height);
            if (proofImageHeight * 72 / ProofImageDpi < renderBounds.Height)
            {
                proofImageHeight++;
            }

            var proofImage = new Size(proofImageWidth, proofImageHeight);

            // The full-resolution pixel size is fitted into maxSize according to the resize mode.
            targetSize = Resize.CalculateDimensions(proofImage, maxSize.Value, resizeMode.Value);

            // Capping zoom by the smaller of these ratios keeps the rendered page within maxSize
            // on both axes.
            var zoomXMax = maxSize.Value.Width / renderBounds.Width;
            var zoomYMax = maxSize.Value.Height / renderBounds.Height;
            var zoomMax = Math.Min(zoomYMax, zoomXMax);
            var zoomX = (float) targetSize.Width / renderBounds.Width;
            var zoomY = (float) targetSize.Height / renderBounds.Height;

            // The larger axis ratio lets cover-style modes fill the target in both directions
            // before the cap applies.
            var zoom = Math.Min(Math.Max(zoomX, zoomY), zoomMax);
            // Thumbnails scale from ThumbnailDpi instead of ProofImageDpi.
            var dpi = (isThumbnail ? ThumbnailDpi : ProofImageDpi) * zoom;

            return dpi;
        }

        /// <summary>
        /// Picks the page area to render. When mockups are enabled and not every container is a
        /// spine/folding container, the result is the largest mockup container size, or the surface
        /// size if none is sized. Otherwise it is the safety line bounds if any, then the mockup
        /// bounds, then the union of all print areas.
        /// </summary>
        private RectangleF GetRenderBounds(
            bool mockupEnabled,
            Surface surface,
            RenderingConfig.ProofImageRendering proofConfig,
            MockupContainer[] mockupContainers)
        {
            var mockupBounds = RectangleF.Empty;
            if (mockupEnabled)
            {
                foreach (var mockupContainer in mockupContainers)
                {
                    // Only sized containers count, and only when the proof config turns mockups
                    // on.
                    if (mockupContainer.Size.HasValue && proofConfig.MockupEnabled.Value)
                    {
                        // Width and height grow independently from origin 0,0. Containers of
                        // 800x600 and 700x900 give 800x900.
                        mockupBounds.Width = Math.Max(mockupBounds.Width, mockupContainer.Size.Value.Width);
                        mockupBounds.Height = Math.Max(mockupBounds.Height, mockupContainer.Size.Value.Height);
                    }
                }

                // All returns true for an empty array, so no containers falls through to the
                // safety line check.
                var onlySpineAndElementContainers = mockupContainers.All(c => c.Name == Const.SpineAndFoldingContainerName);

                // If no sized container enlarged the bounds, the whole surface is used.
                if (mockupBounds.IsEmpty)
                {
                    mockupBounds = new RectangleF(0, 0, surface.Width, surface.Height);
                }

                if (!onlySpineAndElementContainers)
                {
                    return mockupBounds;
                }
            }


            {
                // Any non-null result here takes precedence over both the mockup and print area
                // bounds.
                var bleedArea = GetSafetyLinesBounds(surface, proofConfig);

                if (bleedArea != null)
                {
                    return bleedArea.Value;
                }

                // Reached only when every container is a spine/folding one and there are no safety
                // lines.
                if (mockupEnabled)
                {
                    return mockupBounds;
                }
            }

            // Requires at least one print area, because First throws on an empty list.
            var b = surface.PrintAreas.First().GetBounds();

            for (var i = 1; i < surface.PrintAreas.Count; i++)
            {
                var area = surface.PrintAreas[i];
                b = RectangleF.Union(b, area.GetBounds());
            }

            return b;
        }

        /// <summary>
        /// Placeholder cleanup runs before ApplyLayout, so layout works on the content that will
        /// actually be rendered.
        /// </summary>
        private void PrepareProductForHires(
            Model.Product product,
            RenderingConfig.HiResOutputRendering hiresConfig)
        {
            ProductHandler.RemoveEmptyInterpolationPlaceholders(product);

            // Hints are removed only when the setting is explicitly false.
            if (hiresConfig.InStringPlaceholderHintsEnabled == false)
            {
                ProductHandler.RemoveInStringPlaceholderHints(product);
            }

            _productHandler.ApplyLayout(product);
        }

        /// <summary>
        /// Same steps as PrepareProductForHires, applied to a single surface with the surface
        /// handler's layout.
        /// </summary>
        private void PrepareSurfaceForHires(
            Model.Surface surface,
            RenderingConfig.HiResOutputRendering hiresConfig)
        {
            ProductHandler.RemoveEmptyInterpolationPlaceholders(surface);

            if (hiresConfig.InStringPlaceholderHintsEnabled == false)
            {
                ProductHandler.RemoveInStringPlaceholderHints(surface);
            }

            _surfaceHandler.ApplyLayout(surface);
        }

        /// <summary>
        /// Showing stub content and removing empty interpolation placeholders are alternatives:
        /// stubs keep the placeholders visible in the proof.
        /// </summary>
        private void PrepareSurfaceForProof(Model.Surface surface, RenderingConfig.ProofImageRendering proofConfig)
        {
            if (proofConfig.ShowStubContent == true)
            {
                ProductHandler.ShowStubContent(surface);
            }
            else
            {
                ProductHandler.RemoveEmptyInterpolationPlaceholders(surface);
            }

            if (proofConfig.InStringPlaceholderHintsEnabled == false)
            {
                ProductHandler.RemoveInStringPlaceholderHints(surface);
            }

            _surfaceHandler.ApplyLayout(surface);
        }

        /// <summary>
        /// Each surface is prepared independently with the same proof config.
        /// </summary>
        private void PrepareProductForProof(Model.Product product, RenderingConfig.ProofImageRendering proofConfig)
        {
            product.Surfaces.ForEach(s => PrepareSurfaceForProof(s, proofConfig));
        }


        /// <summary>
        /// Returns null when there is neither a non-Fit mode nor an interpolation mode, so callers
        /// can skip resizing. Fit counts as no explicit mode: with an interpolation mode only, the
        /// constructor without a mode is used. For example, Fill with no interpolation uses
        /// Resize(size, mode).
        /// </summary>
        private static Resize GetResize(
            Size size,
            ResizeMode? resizeMode,
            ResizeInterpolationMode? interpolationMode)
        {
            Resize resize = null;
            if (resizeMode != null && resizeMode != ResizeMode.Fit && interpolationMode != null)
            {
                resize = new Resize(size, ResizeInterpolationModeConverter.ToGm(interpolationMode.Value), resizeMode.Value);
            }
            else if (resizeMode != null && resizeMode != ResizeMode.Fit)
            {
                resize = new Resize(size, resizeMode.Value);
            }
            else if (interpolationMode != null)
            {
                resize = new Resize(size, ResizeInterpolationModeConverter.ToGm(interpolationMode.Value));
            }

            return resize;
        }

        /// <summary>
        /// A mockup is empty when both its under and over container sets are null or contain no
        /// items.
        /// </summary>
        private static bool IsEmptyMockup(SurfaceMockup mockup)
        {
            return IsEmptyMockupContainers(mockup.UnderContainers) && IsEmptyMockupContainers(mockup.OverContainers);
        }

        private static bool IsEmptyMockupContainers(IEnumerable<MockupContainer> mockupContainers)
        {
            // All is true for an empty sequence, so an empty container list also counts as empty.
            return mockupContainers == null ||
                   mockupContainers.All(c => c.Items.Empty());
        }

        /// <summary>
        /// Scales the dimensions up, through the ref parameters, so that both cover at least
        /// 1920x1080, and returns the factor used. The factor never drops below 1, so it never
        /// shrinks. Example: 960x720 gives xScale 2 and yScale 1.5, so the scale is 2 and the
        /// result is 1920x1440.
        /// </summary>
        private static float CalculateWatermarkUpscaleDimensions(ref float width, ref float height)
        {
            const float HdTvWidth = 1920;
            const float HdTvHeight = 1080;

            var xScale = HdTvWidth / width;
            var yScale = HdTvHeight / height;

            var scale = Math.Max(Math.Max(xScale, yScale), 1f);

            width = width * scale;
            height = height * scale;

            return scale;
        }

        /// <summary>
        /// Multiplies the font size so the text takes the configured Scale fraction of the tighter
        /// axis. Example: text bounds 200x50, area 1000x500, Scale 0.5: scaleX = 0.5/0.2 = 2.5 and
        /// scaleY = 0.5/0.1 = 5, so the font grows 2.5 times and the text becomes about 500 points
        /// wide.
        /// </summary>
        private void SetWatermarkTextSize(
            BaseTextItem watermarkItem,
            float width,
            float height,
            WatermarkConfig watermarkConfig)
        {
            // The bounds come from a handler built for the item at its current font size.
            var watermarkItemHandler = _itemHandlerFactory.CreateItemHandler(watermarkItem);
            var boundsInPoints = watermarkItemHandler.Bounds;

            var scaleX = watermarkConfig.Text.Scale / (boundsInPoints.Width / width);
            var scaleY = watermarkConfig.Text.Scale / (boundsInPoints.Height / height);

            watermarkItem.Font.Size *= Math.Min(scaleX, scaleY);
        }

        /// <summary>
        /// Walks the mockup items in order and keeps their stacking. Consecutive ordinary items are
        /// batched and rendered as one layer; each smart item first flushes the batch and then
        /// draws the print area into its frame on the shared result. The caller owns the returned
        /// bitmap.
        /// </summary>
        private async Task<Bitmap> Render3DPreviewMockup(
            RenderingContext renderingContext,
            MockupContainer mockup,
            SizeF surfaceSize,
            PrintArea printArea,
            RenderingConfig.ProofImageRendering proofRendering,
            IRenderingColorSettings colorSettings,
            IColorProfilesProvider profilesProvider,
            float hiResDpi,
            RectangleF? crop)
        {
            _logger.TraceExt("render 3d preview mockup begin");

            Bitmap result = null;

            // At least one SmartItem is required, because First throws otherwise. The first smart
            // item's source DPI is used for every layer.
            var dpi = mockup.Items.OfType<SmartItem>().First().SourceDpi;

            // The lambda captures result: the first call creates it, and later calls composite
            // onto it.
            Func<List<Item>, Task> drawItems = async items =>
            {
                _logger.TraceExt($"drawItems begin, items count: {items.Count}");

                var surface = new Surface(surfaceSize.Width, surfaceSize.Height, null, null);
                surface.Mockup.UnderContainers.Add(new MockupContainer(items));

                Color backgroundColor;
                // Only the first layer gets the opaque proof background chosen from the file
                // format. Later layers are transparent so that they overlay it.
                if (result == null)
                {
                    backgroundColor =
                        GetProofImageBackgroundColor(proofRendering.FileFormat.Value);
                }
                else
                {
                    backgroundColor = RgbColor.Transparent;
                }

                var tempAreaRender = (await CreateCanvas(
                        renderingContext,
                        surface,
                        null,
                        null,
                        new RenderingConfig.ProofImageRendering()
                        {
                            MockupEnabled = true,
                        })
                    .ConfigureAwait(false)).RenderWorkspace(
                        renderingContext,
                        dpi,
                        ProofImageColorSpace,
                        colorSettings,
                        profilesProvider,
                        null,
                        backgroundColor);

                // Later layers are drawn at the origin and then disposed. The first layer becomes
                // the result itself and must not be disposed here.
                if (result != null)
                {
                    using (var graphics = result.GetAdvancedGraphics())
                    {
                        graphics.DrawImage(tempAreaRender, 0, 0);
                    }

                    tempAreaRender.Dispose();
                }
                else
                {
                    result = tempAreaRender;
                }

                _logger.TraceExt("drawItems end");
            };

            var itemList = new List<Item>();

            foreach (var item in mockup.Items)
            {
                var smartItem = item as SmartItem;

                if (smartItem != null)
                {
                    // The flush runs even when the batch is empty, which guarantees result exists
                    // before a smart item that comes first draws on it.
                    await drawItems(itemList).ConfigureAwait(false);
                    itemList.Clear();

                    using (var graphics = result.GetAdvancedGraphics())
                    {
                        await DrawTransformedPrintArea(
                                renderingContext,
                                graphics,
                                printArea,
                                proofRendering,
                                colorSettings,
                                profilesProvider,
                                hiResDpi,
                                smartItem,
                                crop)
                            .ConfigureAwait(false);
                    }
                }
                else if (item is Item)
                {
                    itemList.Add((Item)item);
                }
            }

            // Items after the last smart item form the final top layer.
            if (itemList.Count > 0)
            {
                await drawItems(itemList).ConfigureAwait(false);
            }

            _logger.TraceExt("render 3d preview mockup end");

            return result;
        }

        /// <summary>
        /// Renders the print area at the smart object's DPI, scaled down when the frame is smaller
        /// than the smart object. It stretches the render to SmartObjectSize and passes it with the
        /// cached smart object stream to RenderSmartFrame. RenderSmartFrame applies the warp
        /// points, projective transform and vector mask.
        /// </summary>
        private async Task DrawTransformedPrintArea(
            RenderingContext renderingContext,
            Dalrivex.GraphicsMill.AdvancedDrawing.Graphics graphics,
            PrintArea printArea,
            RenderingConfig.ProofImageRendering proofRendering,
            IRenderingColorSettings colorSettings,
            IColorProfilesProvider profilesProvider,
            float hiResDpi,
            SmartItem smartItem,
            RectangleF? cropRect)
        {
            _logger.TraceExt("begin");

            // Example: a frame 500 wide over a smart object 1000 wide gives 0.5, so the area
            // renders at half DPI before being stretched to 1000. Ratios of 1 or more keep the
            // scale at 1.
            var resolutionRelation = (float)smartItem.SmartObjectRectangle.Size.Width / (float)smartItem.SmartObjectSize.Width;
            var newPrintAreaScale = 1f;
            if (resolutionRelation < 1)
            {
                newPrintAreaScale = resolutionRelation;
            }

            // The stream and the print area bitmap are both disposed when drawing ends.
            using (var stream = _fileCache.GetReadStream(
                smartItem.SmartObjectStorageId,
                false))
            using (var printAreaRender = await RenderPrintAreaProof(
                    renderingContext,
                    printArea,
                    proofRendering,
                    colorSettings,
                    profilesProvider,
                    smartItem.SmartObjectDpi * newPrintAreaScale,
                    hiResDpi,
                    cropRect,
                    null)
                .ConfigureAwait(false))
            {
                // A configuration switch chooses between the Anisotropic9 and nearest-neighbour
                // interpolation modes.
                var resizeMode = _configuration.UseAnisotropic9ResizeMode
                    ? Dalrivex.GraphicsMill.Transforms.ResizeInterpolationMode.Anisotropic9
                    : Dalrivex.GraphicsMill.Transforms.ResizeInterpolationMode.NearestNeighbour;
                // Stretch ignores the aspect ratio, so the bitmap exactly matches the smart
                // object's pixel size.
                printAreaRender.Transforms.Resize(
                    smartItem.SmartObjectSize.Width, smartItem.SmartObjectSize.Height,
                    resizeMode,
                    ResizeMode.Stretch);

                var paths = smartItem.VectorMask
                    .Select(path => path.ToAdvancedPath())
                    .ToList();
                // The graphics object is shared across the mockup, so its blend mode is restored
                // after this frame.
                var oldBlendMode = graphics.BlendMode;
                graphics.BlendMode = smartItem.BlendMode.ToGm();

                _logger.TraceExt("RenderSmartFrame begin");

                graphics.RenderSmartFrame(
                    smartItem.WarpControlPoints != null
                        ? new ReadOnlyCollection<PointF>(smartItem.WarpControlPoints)
                        : null,
                    null,
                    null,
                    smartItem.ProjectiveTransform.ToGm(),
                    new ReadOnlyCollection<Dalrivex.GraphicsMill.AdvancedDrawing.Path>(paths),
                    smartItem.SmartObjectRectangle,
                    smartItem.SmartObjectSize,
                    stream,
                    printAreaRender,
                    InterpolationMode.NearestNeighbor);

                _logger.TraceExt("RenderSmartFrame end");

                graphics.BlendMode = oldBlendMode;
            }

            _logger.TraceExt("end");
        }

        /// <summary>
        /// Builds a canvas for one print area at hiResDpi with crop marks and optional safety
        /// lines, and renders the area's bounds at dpi with the flip and rotation applied. When a
        /// crop is given, pixels outside it become transparent. The parent surface's non-printing
        /// containers are then drawn on top. The caller owns the returned bitmap.
        /// </summary>
        private async Task<Bitmap> RenderPrintAreaProof(
            RenderingContext renderingContext,
            PrintArea printArea,
            RenderingConfig.ProofImageRendering proofRendering,
            IRenderingColorSettings colorSettings,
            IColorProfilesProvider profilesProvider,
            float dpi,
            float hiResDpi,
            RectangleF? cropRect,
            WatermarkConfig watermarkConfig = null)
        {
            _logger.TraceExt("begin");

            // Only printing content goes into this canvas. Containers of other rendering types are
            // drawn separately below.
            var renderingParams = new CanvasBuilderSettings
            {
                Dpi = hiResDpi,
                IncludeCropMarks = true,
                IncludeSafetyLines = proofRendering.SafetyLinesEnabled == true,
                IncludeOnlyRenderingType = new[] { RenderingType.Printing },
                CanvasType = CanvasType.Proof,
                ForceLegacyTextRendering = renderingContext.ForceLegacyTextRendering
            };

            var surface = printArea.ParentSurface;
            var workspace = CreateCanvas(printArea,
                hiResDpi,
                renderingParams,
                watermarkConfig);

            // Safety line handlers are switched to printing so that they appear in the rendered
            // output.
            if (proofRendering.SafetyLinesEnabled.HasValue && proofRendering.SafetyLinesEnabled.Value)
            {
                EnablePrintingForSafetyLinesItemHandlers(
                    workspace,
                    printArea,
                    proofRendering.CropSafetyLineName);
            }

            var renderBounds = printArea.GetBounds();

            // In the crop path this empty bitmap is the pipeline's destination.
            var final = new Bitmap();

            // The proof's rotate mode is combined with the surface's own rotation angle.
            var rotateMode = NormalizeRotateMode(proofRendering.RotateMode, surface.RotateAngle);

            var workspaceTransformParams = new WorkspaceTransformParams(proofRendering.FlipMode, rotateMode);

            if (!cropRect.HasValue)
            {
                final = workspace.RenderWorkspace(
                    renderingContext,
                    dpi,
                    ProofImageColorSpace,
                    colorSettings,
                    profilesProvider, renderBounds,
                    null, false,
                    workspaceTransformParams);
            }
            else
            {
                // For quarter turns the crop rectangle's axes are swapped, and it is then made
                // relative to the print area's top-left corner.
                var cropRectCorrected = RotateRectangle(
                    cropRect.Value,
                    workspaceTransformParams.RotateAngle);

                cropRectCorrected.X -= printArea.GetBounds().X;
                cropRectCorrected.Y -= printArea.GetBounds().Y;

                using (var bitmap = workspace.RenderWorkspace(
                    renderingContext,
                    dpi,
                    ProofImageColorSpace,
                    colorSettings,
                    profilesProvider,
                    renderBounds,
                    null, false,
                    workspaceTransformParams))
                using (var mask = new Bitmap(
                    bitmap.Width,
                    bitmap.Height,
                    PixelFormat.Format8bppGrayscale,
                    RgbColor.Black)
                {
                    DpiX = dpi,
                    DpiY = dpi
                })
                {
                    using (var g = mask.GetAdvancedGraphics())
                    {
                        g.FillRectangle(new Dalrivex.GraphicsMill.AdvancedDrawing.SolidBrush(RgbColor.White),
                            ConvertRectangleInPointsToPixels(dpi, cropRectCorrected));
                        // ScaleAlpha scales the alpha channel by the mask, so everything outside
                        // the crop becomes transparent while the pipeline copies the bitmap into
                        // final.
                        using (var scaleAlpha = new ScaleAlpha(mask))
                        {
                            Pipeline.Run(bitmap + scaleAlpha + final);
                        }
                    }
                }
            }

            {
                // These containers were excluded by IncludeOnlyRenderingType, so each is rendered
                // separately.
                var containers = surface.Containers
                    .Where(c => c.RenderingType != RenderingType.Printing)
                    .ToArray();

                if (containers.Any())
                {
                    using (var graphics = final.GetAdvancedGraphics())
                    {
                        foreach (var container in containers)
                        {
                            // Each container renders on an empty surface of the same size, with
                            // the same bounds and transforms, so it lines up with the print area.
                            var tempSurface = new Surface(surface.Width, surface.Height, null, null);

                            using (var tempAreaRender = (await CreateCanvas(
                                    renderingContext,
                                    tempSurface,
                                    dpi,
                                    null,
                                    null,
                                    container,
                                    true)
                                .ConfigureAwait(false))

                                .RenderWorkspace(
                                    renderingContext,
                                    dpi,
                                    ProofImageColorSpace,
                                    colorSettings,
                                    profilesProvider,
                                    renderBounds,
                                    null, true,
                                    workspaceTransformParams, true))
                            {
                                graphics.DrawImage(tempAreaRender, 0, 0, 1);
                            }
                        }
                    }
                }
            }

            _logger.TraceExt("end");
            return final;
        }


        /// <summary>
        /// Swaps the axes for angles within tolerance of 90 or 270 degrees and leaves other angles
        /// unchanged. Example: (x 10, y 20, w 100, h 50) becomes (x 20, y 10, w 50, h 100).
        /// </summary>
        private static RectangleF RotateRectangle(RectangleF rectangle, float angle)
        {
            if (Model.Math.Utils.EqualsOfFloatNumbers(90, angle, Model.Math.Utils.DefaultTolerance) ||
                Model.Math.Utils.EqualsOfFloatNumbers(270, angle, Model.Math.Utils.DefaultTolerance))
            {
                return RectangleF.FromLTRB(rectangle.Top, rectangle.Left, rectangle.Bottom, rectangle.Right);
            }

            return rectangle;
        }

        /// <summary>
        /// Returns the print area's top-left corner relative to the render bounds after the given
        /// rotation. Example for Rotate90: render bounds (0,0,200,100) and print area (10,20,30,40)
        /// give x = 100 - 20 - 40 = 40 and y = 10.
        /// </summary>
        private static PointF RotatePoint(
            RectangleF printArea,
            RotationType rotationType,
            float surfaceHeight,
            RectangleF renderBounds)
        {
            switch (rotationType)
            {
                case RotationType.Rotate90:
                    return new PointF(
                        renderBounds.Y + renderBounds.Height - printArea.Y - printArea.Height,
                        printArea.X - renderBounds.X);
                case RotationType.Rotate180:
                    return new PointF(
                        renderBounds.X + renderBounds.Width - printArea.X - printArea.Width,
                        renderBounds.Y + renderBounds.Height - printArea.Y - printArea.Height);
                case RotationType.Rotate270:
                    return new PointF(
                        printArea.Y - renderBounds.Y,
                        renderBounds.X + renderBounds.Width - printArea.X - printArea.Width);
                // With no rotation this is the plain offset from the render bounds' origin.
                default:
                    return new PointF(
                        printArea.X - renderBounds.X,
                        printArea.Y - renderBounds.Y);
            }
        }
    }
}
