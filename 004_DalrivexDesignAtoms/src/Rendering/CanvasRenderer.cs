/*
 * Renders the visible, printable item handlers of a canvas's layers into a Graphics Mill writer,
 * or into a new bitmap that is returned. Both public Render overloads fill in default bounds and
 * forward to the writer-based RenderLayers, which does all the work. When the writer is a
 * PdfWriter, one page with crop, trim and bleed boxes is added and handlers draw straight onto its
 * graphics. For any other writer, handlers are split into runs of pipeline extenders and plain
 * drawers and chained after an ImageGenerator. Optional alpha removal, resolution reset,
 * flip/rotate elements and the writer then follow before the pipeline runs.
 */
using Dalrivex.DesignAtoms.Canvas;
using Dalrivex.DesignAtoms.Canvas.ItemHandlers;
using Dalrivex.DesignAtoms.ColorManagement;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.GmConverters;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Model.Color;
using Dalrivex.DesignAtoms.Model.Math;
using Dalrivex.DesignAtoms.Model.Resources;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using Dalrivex.GraphicsMill.Codecs;
using Dalrivex.GraphicsMill.Templates;
using Dalrivex.GraphicsMill.Transforms;
using Dalrivex.ZintNetFork;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using Image = System.Drawing.Image;
using PointF = Dalrivex.DesignAtoms.Model.Math.PointF;
using RectangleF = System.Drawing.RectangleF;
using SizeF = System.Drawing.SizeF;
using Bitmap = Dalrivex.GraphicsMill.Bitmap;
using Graphics = Dalrivex.GraphicsMill.AdvancedDrawing.Graphics;
using PixelFormat = Dalrivex.DesignAtoms.Model.Color.PixelFormat;
using DalrivexColor = Dalrivex.GraphicsMill.Color;
using NLog;
using RenderingConfig = Dalrivex.DesignAtoms.Configuration.RenderingConfig;
using IColorManagement = Dalrivex.DesignAtoms.ColorManagement.IColorManagement;
using Layer = Dalrivex.DesignAtoms.Canvas.Layer;
using ColorSpace = Dalrivex.DesignAtoms.Model.Color.ColorSpace;

namespace Dalrivex.DesignAtoms.Rendering
{
    public class CanvasRenderer : ICanvasRenderer
    {
        /// <summary>
        /// Read only for the PdfHiResRasterizeVectorLayers setting in the PDF branch.
        /// </summary>
        private readonly IConfiguration _configuration;
        /// <summary>
        /// Supplies the default white background, the destination pixel format and, in
        /// device-profile PDF output, the converted background color.
        /// </summary>
        private readonly IColorManagement _colorManagement;

        public CanvasRenderer(
            IConfiguration configuration,
            IColorManagement colorManagement)
        {
            _configuration = configuration;
            _colorManagement = colorManagement;
        }

        /// <summary>
        /// Renders a canvas as a bitmap with the specified destination color space and dpi.
        /// </summary>
        public virtual Bitmap Render(
            RenderingContext renderingContext,
            ICanvas canvas,
            float dpi,
            DalrivexColor backgroundColor,
            ColorSpace? destinationColorSpace,
            IRenderingColorSettings colorSettings,
            IColorProfilesProvider profilesProvider,
            RectangleF? bounds = null,
            bool isPreview = false,
            bool isSingleColorTargetContainer = false,
            WorkspaceTransformParams workspaceTransformParams = null)
        {
            // With no bounds given, the whole workspace from (0,0) is rendered. The bounds stay in
            // workspace units here and are turned into pixels with the dpi inside RenderLayers.
            var bounds2 = bounds ?? new RectangleF(0, 0, canvas.WorkspaceWidth, canvas.WorkspaceHeight);

            return RenderLayers(
                renderingContext,
                canvas.Layers,
                bounds2,
                destinationColorSpace,
                colorSettings,
                profilesProvider,
                dpi,
                backgroundColor,
                isPreview,
                isSingleColorTargetContainer,
                canvas.TargetDpi,
                workspaceTransformParams);
        }

        /// <summary>
        /// Renders a canvas into the given writer.
        /// </summary>
        public void Render(
            RenderingContext renderingContext,
            PipelineElement writer,
            ICanvas canvas,
            float dpi,
            DalrivexColor backgroundColor,
            ColorSpace? destinationColorSpace,
            IRenderingColorSettings colorSettings,
            IColorProfilesProvider profilesProvider,
            RectangleF? bounds = null,
            bool isPreview = false,
            bool isSingleColorTargetContainer = false,
            WorkspaceTransformParams workspaceTransformParams = null,
            System.Tuple<string, RectangleF>[] pdfBoxes = null,
            bool isPdfRenderDeviceProfileEnabled = false
            )
        {
            // Same defaulting as the bitmap overload, so both overloads render an identical area
            // for the same arguments.
            var bounds2 = bounds ?? new RectangleF(0, 0, canvas.WorkspaceWidth, canvas.WorkspaceHeight);

            RenderLayers(
                    renderingContext,
                    writer,
                    canvas.Layers,
                    bounds2,
                    destinationColorSpace,
                    colorSettings,
                    profilesProvider,
                    dpi,
                    backgroundColor,
                    isPreview,
                    isSingleColorTargetContainer,
                    canvas.TargetDpi,
                    workspaceTransformParams,
                    pdfBoxes,
                    isPdfRenderDeviceProfileEnabled);

        }

        /// <summary>
        /// Renders layers as a bitmap with the specified destination color space and dpi.
        /// </summary>
        internal Bitmap RenderLayers(
            RenderingContext renderingContext,
            IEnumerable<Layer> layers,
            RectangleF bounds,
            ColorSpace? destinationColorSpace,
            IRenderingColorSettings colorSettings,
            IColorProfilesProvider profilesProvider,
            float dpi = 300,
            DalrivexColor backgroundColor = null,
            bool isPreview = false,
            bool isSingleColorTargetContainer = false,
            float? targetDpi = null,
            WorkspaceTransformParams workspaceTransformParams = null)
        {
            // The empty bitmap acts as the pipeline's final writer, so the non-PDF branch fills
            // it. The finally block removes the writer from the pipeline before DisposeAllElements
            // runs, so this bitmap is left undisposed and can be returned.
            var bitmap = new Bitmap();
            RenderLayers(
                renderingContext,
                bitmap,
                layers,
                bounds,
                destinationColorSpace,
                colorSettings,
                profilesProvider,
                dpi,
                backgroundColor,
                isPreview,
                isSingleColorTargetContainer,
                targetDpi,
                workspaceTransformParams, null,
                isPdfRenderDeviceProfileEnabled: false);

            return bitmap;
        }

        /// <summary>
        /// Renders layers into a given writer with the specified destination color space and dpi.
        /// </summary>
        internal void RenderLayers(
            RenderingContext renderingContext,
            PipelineElement writer,
            IEnumerable<Layer> layers,
            RectangleF bounds,
            ColorSpace? destinationColorSpace,
            IRenderingColorSettings colorSettings,
            IColorProfilesProvider profilesProvider,
            float dpi = 300,
            DalrivexColor backgroundColor = null,
            bool isPreview = false,
            bool isSingleColorTargetContainer = false,
            float? targetDpi = null,
            WorkspaceTransformParams workspaceTransformParams = null,
            System.Tuple<string, RectangleF>[] pdfBoxes = null,
            bool isPdfRenderDeviceProfileEnabled = false)
        {
            // Zero or negative width or height is rejected before any pixel size is computed, so
            // no zero-sized image or page is created.
            if (bounds.Width <= 0 || bounds.Height <= 0)
                throw new ArgumentException(null, nameof(bounds));

            if (dpi <= 0)
                throw new ArgumentOutOfRangeException(nameof(dpi), dpi, Model.Resources.Exceptions.DpiOutOfRange);

            // A null color space becomes the enum's default value, and that value must still be
            // Rgb, Cmyk or Grayscale to pass the check below.
            destinationColorSpace = destinationColorSpace ?? default(ColorSpace);
            if (destinationColorSpace != ColorSpace.Rgb
                && destinationColorSpace != ColorSpace.Cmyk
                && destinationColorSpace != ColorSpace.Grayscale)
                throw new ArgumentException(null, nameof(destinationColorSpace));

            // Without transform parameters, no flip and no rotation are applied in either branch.
            workspaceTransformParams = workspaceTransformParams
                                       ?? new WorkspaceTransformParams(RenderingConfig.FlipType.None,
                                                                       RenderingConfig.RotationType
                                                                           .None);

            // The default background is the destination space's white with its alpha scaled by 0,
            // giving a transparent fill instead of opaque white.
            backgroundColor = backgroundColor ?? _colorManagement.GetWhiteColor(destinationColorSpace.Value).ScaleAlpha(0);
            var destinationPixelFormat = _colorManagement.GetPixelFormat(destinationColorSpace.Value, true);
            // pixelBounds is the requested area measured in pixels at this dpi. Its negated
            // top-left corner is the offset that moves that area to the image origin. For example,
            // pixel bounds starting at (300, 150) give an offset of (-300, -150).
            var pixelBounds = RenderingSizeCalculator.CalculatePixelBounds(bounds, dpi);
            var offset = new PointF(-pixelBounds.Left, -pixelBounds.Top);

            // PDF output takes its own path, because pages and graphics come from the writer
            // rather than from a pipeline of bitmap elements.
            var pdfWriter = writer as PdfWriter;
            if (pdfWriter != null)
            {
                var destinationProfile = colorSettings.DestinationProfile;
                // A 90 or 270 degree rotation turns the page, so its width and height trade
                // places. For example, 600x900 pixels becomes a 900x600 page.
                var swapSides = workspaceTransformParams.RotateMode == RenderingConfig.RotationType.Rotate90
                              || workspaceTransformParams.RotateMode == RenderingConfig.RotationType.Rotate270;
                var pageSize = pixelBounds.Size;

                // The size before the swap is kept because flipping happens before rotation and
                // must use the unrotated dimensions.
                var unrotatedPageSize = pageSize;

                if (swapSides)
                    pageSize = new SizeF(pageSize.Height, pageSize.Width);

                // In device-profile mode, the page gets no destination profile. The background is
                // converted into the destination pixel format here, since nothing later would
                // convert it.
                if (isPdfRenderDeviceProfileEnabled)
                {
                    destinationProfile = null;
                    backgroundColor = _colorManagement.ConvertColor(backgroundColor, colorSettings, destinationPixelFormat, true);
                }

                // The fallback box starts at (0,0) and has the size of the bounds in their
                // original units, with sides swapped under the same rotation rule as the page.
                RectangleF DefaultBox = GetDefaultBox(bounds, swapSides);

                // Each box is the first entry in pdfBoxes whose name matches case-insensitively.
                // With no array or no match, the default box is used.
                RectangleF crop = GetCropBox(DefaultBox, pdfBoxes);
                RectangleF trim = GetTrimBox(DefaultBox, pdfBoxes);
                RectangleF bleed = GetBleedBox(DefaultBox, pdfBoxes);

                _logger.DebugExt("Start page adding");
                pdfWriter.AddPage(
                    pageSize.Width,
                    pageSize.Height,
                    dpi,
                    dpi,
                    backgroundColor,
                    destinationProfile,
                    crop,
                    trim,
                    bleed);
                    _logger.DebugExt("Finish page adding");

                using (var graphics = pdfWriter.GetGraphics())
                {
                    // The order matters: shifting to the crop origin comes first, then flip, then
                    // rotation. Each call changes the same graphics transform that later drawing
                    // uses.
                    ApplyCrop(graphics, pixelBounds);
                    workspaceTransformParams.ApplyFlip(graphics, unrotatedPageSize);
                    workspaceTransformParams.ApplyRotate(graphics, pageSize);

                    // The handler list is built after the page exists, and every handler draws
                    // onto that page's graphics in order.
                    var pageItemHandlers = GetItemHandlers(layers, bounds, isPreview).ToArray();

                    // This generator is never run. It only describes the destination image (size,
                    // pixel format, dpi and profile) to the handlers, and it is disposed once
                    // drawing ends.
                    using (var imageGenerator = new ImageGenerator(pageSize.ToSize(), destinationPixelFormat.ToGm(), backgroundColor)
                    {
                        DpiX = dpi,
                        DpiY = dpi,
                        ColorProfile = colorSettings.DestinationProfile
                    })
                    {
                        // Vector layers are rasterized only for final output, and only when
                        // configuration enables it.
                        var rasterizeVectorLayers = !isPreview && _configuration.PdfHiResRasterizeVectorLayers;

                        _logger.DebugExt("Start itemHandlers drawing");
                        DrawItemHandlers(renderingContext, pageItemHandlers, graphics, imageGenerator, colorSettings, profilesProvider, rasterizeVectorLayers,
                            CompressionTypeConverter.ToModel(pdfWriter.Compression), isPreview, isSingleColorTargetContainer, isPdfRenderDeviceProfileEnabled);
                        _logger.DebugExt("Finish itemHandlers drawing");
                    }
                }
            }
            else
            {
                _logger.TraceExt("RenderLayers not pdf begin");
                // Handlers are split into consecutive runs of the same kind, keeping their order.
                // For example, [ext A, B, C, ext D] becomes [[A], [B, C], [D]]. At most one of the
                // two open lists is non-null at a time, so the flush after the loop adds at most
                // one group.
                var groups = new List<List<ItemHandler>>();
                List<ItemHandler> itemGroup = null;
                List<ItemHandler> itemExtenderGroup = null;

                var handlers = GetItemHandlers(layers, bounds, isPreview).ToArray();
                foreach (var item in handlers)
                {
                    // Every handler is judged against the whole handler array. With more than 100
                    // handlers, nothing counts as an extender, so everything lands in one drawer
                    // group.
                    if (IsPipelineExtender(item, handlers))
                    {
                        if (itemGroup != null)
                        {
                            groups.Add(itemGroup);
                            itemGroup = null;
                        }

                        if (itemExtenderGroup == null)
                            itemExtenderGroup = new List<ItemHandler>();

                        itemExtenderGroup.Add(item);
                    }
                    else
                    {
                        if (itemExtenderGroup != null)
                        {
                            groups.Add(itemExtenderGroup);
                            itemExtenderGroup = null;
                        }

                        if (itemGroup == null)
                            itemGroup = new List<ItemHandler>();

                        itemGroup.Add(item);
                    }
                }
                if (itemGroup != null)
                    groups.Add(itemGroup);

                if (itemExtenderGroup != null)
                    groups.Add(itemExtenderGroup);

                var pipeline = new Pipeline();
                var disposable = new List<IDisposable>();
                try
                {
                    // The division yields null when targetDpi is null, and the scale then falls
                    // back to 1. For example, dpi 300 and targetDpi 150 give scale 2. The
                    // generator then gets 150 dpi and drawers scale their graphics by 2.
                    var scale = dpi / targetDpi ?? 1f;

                    // Image dimensions come from the pixel bounds computed above, so they match
                    // the offset applied by the drawers.
                    var width = pixelBounds.Width.GetRoundedBounds(0.001f);
                    var height = pixelBounds.Height.GetRoundedBounds(0.001f);

                    var bitmapGenerator = new ImageGenerator(width, height, destinationPixelFormat.ToGm(), backgroundColor)
                    {
                        DpiX = dpi / scale,
                        DpiY = dpi / scale,
                        ColorProfile = colorSettings.DestinationProfile
                    };

                    // The generator must be the first element, because it produces the background
                    // image that every later element extends or draws on.
                    pipeline.Add(bitmapGenerator);

                    foreach (var itemHandlerGroup in groups)
                    {
                        if(!itemHandlerGroup.Any())
                            break;

                        // A group holds only one kind of handler, so its first item decides how
                        // the whole group is handled.
                        if (IsPipelineExtender(itemHandlerGroup.FirstOrDefault(), handlers))
                        {
                            foreach (var item in itemHandlerGroup)
                            {
                                _logger.TraceExt("call [" + item.GetType().Name + "#" + item.Item.Id + "#" + item.Item.Name + "].ExtendPipeline");
                                ((IPipelineExtender)item).ExtendPipeline(
                                    pipeline,
                                    bitmapGenerator,
                                    colorSettings,
                                    profilesProvider,
                                    scale,
                                    out var disp,
                                    offset,
                                    isPreview,
                                    isSingleColorTargetContainer);
                                // Disposables returned by an extender must outlive the pipeline
                                // run. They are collected here and disposed only in the finally
                                // block.
                                disposable.AddRange(disp);
                            }
                        }
                        else
                        {
                            // Each drawer captures its own group's array, so every drawer draws
                            // only the handlers from its own run when the pipeline invokes it.
                            var itemHandlers = itemHandlerGroup.ToArray();

                            var drawer = new Drawer();

                            if (_logger.IsTraceEnabled)
                            {
                                _logger.TraceExt("add drawer to Pipeline");
                                foreach (var ittm in itemHandlers)
                                    _logger.TraceExt("   for [$" + ittm.GetType().Name + "#" + ittm.Item.Id + "#" + ittm.Item.Name + "]");
                            }

                            drawer.Draw += DelegatesUtils.CreateAutoUnsubscribeEventHandler(drawer, new Action<object, DrawEventArgs>((sender, e) =>
                            {
                                // The translation moves the requested area to the origin. Scaling
                                // comes after it, so the offset stays in output pixels while item
                                // coordinates are multiplied by the scale.
                                e.Graphics.Transform.Translate(offset.X, offset.Y);

                                if (!Model.Math.Utils.EqualsOfFloatNumbers(scale, 1))
                                    e.Graphics.Transform.Scale(scale, scale);

                                DrawItemHandlers(
                                    renderingContext,
                                    itemHandlers,
                                    e.Graphics,
                                    bitmapGenerator,
                                    colorSettings,
                                    profilesProvider,
                                    false,
                                    null,
                                    isPreview,
                                    isSingleColorTargetContainer,
                                    isPdfRenderDeviceProfileEnabled);

                                // Scaling by the inverse undoes only the scale applied above. The
                                // translation stays on the graphics transform.
                                if (!Model.Math.Utils.EqualsOfFloatNumbers(scale, 1))
                                    e.Graphics.Transform.Scale(1f / scale, 1f / scale);
                            }));

                            // The drawer goes into the pipeline and the disposable list alike, so
                            // it is disposed even when it is not among the pipeline's elements at
                            // cleanup.
                            pipeline.Add(drawer);
                            disposable.Add(drawer);
                        }
                    }
                    
                    // If the writer cannot take the generator's pixel format with alpha,
                    // transparency is flattened onto the background color before the writer sees
                    // it.
                    if (!DoWriterSupportAlpha(writer, bitmapGenerator.PixelFormat.ToModel()))
                        pipeline.Add(new RemoveAlpha(backgroundColor));

                    // When a scale was used, the generator carried dpi / scale. This resets the
                    // output resolution to the requested dpi, for example from 150 back to 300.
                    if (!Model.Math.Utils.EqualsOfFloatNumbers(scale, 1))
                        pipeline.Add(new ResolutionModifier(dpi, dpi));

                    // Flip and rotate elements come after all drawing and the resolution change,
                    // just before the writer, so they act on the finished image.
                    workspaceTransformParams.GetPipelineElements().ForEach(pipeline.Add);

                    pipeline.Add(writer);

                    _logger.Trace("pipeline.Run");

                    pipeline.Run();
                    _logger.Trace("pipeline.Run done");
                }
                finally
                {
                    // The writer belongs to the caller, so it is detached before
                    // DisposeAllElements. Generators, drawers and extender resources are then
                    // disposed even when Run throws.
                    pipeline.Remove(writer);
                    pipeline.DisposeAllElements();
                    if (disposable != null)
                        foreach (var bad in disposable)
                            bad.Dispose();

                    _logger.TraceExt("RenderLayers not pdf end");
                }
            }
        }

        /// <summary>
        /// A 90 or 270 degree rotation swaps width and height, for example 8x10 becomes 10x8. The
        /// box always starts at (0,0).
        /// </summary>
        public static RectangleF GetDefaultBox(RectangleF bounds, bool swapSides)
        {
            if (swapSides)
            {
                return new RectangleF(0, 0, bounds.Height, bounds.Width);
            }

            return new RectangleF(0, 0, bounds.Width, bounds.Height);
        }

        public static RectangleF GetCropBox(RectangleF defaultBox, Tuple<string, RectangleF>[] pdfBoxes)
        {
            // Matching is case-insensitive, so "Crop" or "CROP" also match. A null array or no
            // match returns defaultBox.
            return pdfBoxes?.FirstOrDefault(b => b.Item1.Equals("crop", StringComparison.InvariantCultureIgnoreCase))?.Item2 ?? defaultBox;
        }

        public static RectangleF GetTrimBox(RectangleF defaultBox, Tuple<string, RectangleF>[] pdfBoxes)
        {
            return pdfBoxes?.FirstOrDefault(b => b.Item1.Equals("trim", StringComparison.InvariantCultureIgnoreCase))?.Item2 ?? defaultBox;
        }

        public static RectangleF GetBleedBox(RectangleF defaultBox, Tuple<string, RectangleF>[] pdfBoxes)
        {
            return pdfBoxes?.FirstOrDefault(b => b.Item1.Equals("bleed", StringComparison.InvariantCultureIgnoreCase))?.Item2 ?? defaultBox;
        }

        /// <summary>
        /// The 100-handler limit is checked against the whole array passed in, not against a single
        /// group.
        /// </summary>
        private bool IsPipelineExtender(ItemHandler item, ItemHandler[] itemGroup)
        {
            var isLargeGroup = itemGroup.Length > 100;
            return item is IPipelineExtender && !isLargeGroup;
        }

        private void ApplyCrop(Graphics graphics, RectangleF pixelCropArea)
        {
            // Shifting by the negated crop origin puts the crop area's top-left corner at page
            // position (0,0).
            graphics.Transform.Translate(-pixelCropArea.X, -pixelCropArea.Y);
        }

        private static bool DoWriterSupportAlpha(PipelineElement writer, PixelFormat destinationPixelFormat)
        {
            // A TIFF writer using Flate compression is always treated as not supporting alpha.
            var tiffWriter = writer as TiffWriter;
            if (tiffWriter != null && CompressionTypeConverter.ToModel(tiffWriter.Compression) == RenderingConfig.CompressionType.Flate)
            {
                return false;
            }

            // Alpha counts as supported when the writer accepts the format directly. It also
            // counts when the writer rejects the format without alpha too, since removing alpha
            // would not help in that case.
            return writer.IsPixelFormatSupported(destinationPixelFormat.ToGm())
                || !writer.IsPixelFormatSupported(GraphicsMill.PixelFormat.DiscardAlpha(destinationPixelFormat.ToGm()));
        }

        private static void DrawItemHandlers(
            RenderingContext renderingContext,
            IEnumerable<ItemHandler> itemHandlers,
            Graphics graphics,
            IImageParams destImageParams,
            IRenderingColorSettings colorSettings,
            IColorProfilesProvider profilesProvider,
            bool rasterizeVectorLayers,
            Dalrivex.DesignAtoms.Configuration.RenderingConfig.CompressionType? pdfCompression,
            bool isPreview,
            bool isSingleColorTargetContainer,
            bool isPdfRenderDeviceProfileEnabled)
        {
            foreach (var itemHandler in itemHandlers)
            {
                // The current blend mode is saved before each handler and restored after it, so
                // one handler's mode never carries over to the next.
                var blendMode = graphics.BlendMode.ToModel();
                // Only a handler with a blend mode other than the default value and BlendNormal
                // changes the graphics. All other handlers draw with the mode already in effect.
                if (itemHandler.BlendMode != default(Model.BlendMode)
                    && itemHandler.BlendMode != Model.BlendMode.BlendNormal)
                {
                    graphics.BlendMode = itemHandler.BlendMode.ToGm();
                }
                _logger.TraceExt("[" + itemHandler.GetType().Name + "]itemHandler.Draw begin");
                itemHandler.Draw(renderingContext, graphics, destImageParams, colorSettings, profilesProvider, rasterizeVectorLayers, pdfCompression, isPreview, isSingleColorTargetContainer, isPdfRenderDeviceProfileEnabled);
                _logger.TraceExt("[" + itemHandler.GetType().Name + "]itemHandler.Draw end");
                graphics.BlendMode = blendMode.ToGm();
            }
        }

        /// <summary>
        /// A single static logger serves every instance. Trace output, including per-item
        /// identifiers, is produced only when that level is enabled.
        /// </summary>
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Gets item handlers of the specified layers that should be printed.
        /// </summary>
        private static IEnumerable<ItemHandler> GetItemHandlers(
            IEnumerable<Layer> layers,
            RectangleF bounds,
            bool isPreview = false)
        {
            // A handler is kept only when its layer and the handler itself are visible, when it is
            // printable or this is a preview, and when its bounds intersect the rendered area. A
            // group is replaced by its nested handlers filtered the same way. Any other handler is
            // returned as a one-element list, and the original order is kept.
            return layers.Where(layer => layer.Visible)
                         .SelectMany(layer => layer.ItemHandlers.Where(_ => _.Visible
                                                                        && (!_.Permissions.NoPrint
                                                                            || isPreview)
                                                                        && bounds.IntersectsWith(_.Bounds)))
                         .SelectMany(itemHandler =>
                                         {
                                             var groupItemHandler = itemHandler as GroupItemHandler;
                                             return groupItemHandler?.GetNestedItemHandlers(true, true)
                                                                    .Where(h => h.Visible
                                                                             && (!h.Permissions.NoPrint
                                                                                 || isPreview)
                                                                             && bounds.IntersectsWith(h.Bounds)) ??
                                                    new List<ItemHandler> { itemHandler };
                                         });
        }

    }
}
