/*
 * Builds a one-layer canvas for a surface. It sets the workspace size and target DPI, then adds
 * one item handler per item in this order: design items, crop marks and their notes, safety lines
 * and margin borders, and watermarks. The design items come from the rendered containers passed
 * in, or else from mockup underlays and the surface's own containers. Crop mark containers and
 * mockup overlays are then appended, and the items of visible containers are flattened into one
 * list. Crop mark containers are generated per CropMark from print area bounds. Any item marked
 * NoPrint is dropped before its handler is created, so the order of the calls sets the order of
 * the handlers in the layer.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Dalrivex.DesignAtoms.Canvas;
using Dalrivex.DesignAtoms.Canvas.ItemHandlers;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Configuration.RenderingConfig;
using Dalrivex.DesignAtoms.ColorManagement;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Model.Color;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Model.Math;
using Dalrivex.DesignAtoms.Services;
using Dalrivex.DesignAtoms.Services.Logger;
using Dalrivex.DesignAtoms.Storage.FileCache;
using PointF = System.Drawing.PointF;

namespace Dalrivex.DesignAtoms.Rendering
{
    public class CanvasBuilder : ICanvasBuilder
    {
        /// <summary>
        /// The configuration, file cache, logger and color management are handed to every Canvas
        /// this builder creates. The handler factory turns each item into the ItemHandler that the
        /// layer holds.
        /// </summary>
        private readonly IConfiguration _configuration;
        private readonly IFileCache _fileCache;
        private readonly ILogger _ccLogger;
        private readonly IItemHandlerFactory _itemHandlerFactory;
        private readonly IWatermarkItemsBuilder _watermarkItemsBuilder;
        private readonly IFontService _fontService;
        private readonly IColorManagement _colorManagement;

        public CanvasBuilder(IConfiguration configuration, IFileCache fileCache, ILogger ccLogger,
            IItemHandlerFactory itemHandlerFactory, IColorManagement colorManagement, IWatermarkItemsBuilder watermarkItemsBuilder,
            IFontService fontService)
        {
            _configuration = configuration;
            _fileCache = fileCache;
            _ccLogger = ccLogger;
            _itemHandlerFactory = itemHandlerFactory;
            _watermarkItemsBuilder = watermarkItemsBuilder;
            _colorManagement = colorManagement;
            _fontService = fontService;
        }

        public ICanvas BuildCanvas(Surface surface, PrintArea printArea, WatermarkConfig watermarkConfig,
            CanvasBuilderSettings settings = null, SurfaceContainer renderedContainer = null, Func<ICanvasRenderer> getRendererFactoryMethod = null)
        {
            // A single container is wrapped in a one-element array and null stays null, so the
            // other overload sees "no rendered containers" in the same way for both entry points.
            return BuildCanvas(surface, printArea, watermarkConfig, settings, renderedContainer != null ? new[] { renderedContainer } : null, getRendererFactoryMethod);
        }

        public ICanvas BuildCanvas(Surface surface, PrintArea printArea, WatermarkConfig watermarkConfig,
            CanvasBuilderSettings settings, IEnumerable<SurfaceContainer> renderedContainers = null, Func<ICanvasRenderer> getRendererFactoryMethod = null)
        {
            // A missing settings object becomes default settings, so later reads such as
            // settings.CanvasType and settings.IncludeSafetyLines need no null checks.
            if (settings == null)
                settings = new CanvasBuilderSettings();

            // TargetDpi is taken from settings.Dpi when it is set, and otherwise from the default
            // hi-res output rendering configuration.
            var canvas = new Canvas.Canvas(_configuration, _fileCache, _ccLogger, _colorManagement, getRendererFactoryMethod)
            {
                WorkspaceWidth = surface.Width,
                WorkspaceHeight = surface.Height,
                TargetDpi = settings?.Dpi != null ? settings.Dpi : RenderingConfig.HiResOutputRendering.GetDefault().Dpi
            };
            var layer = new Layer();
            canvas.Layers.Add(layer);
            List<SurfaceContainer> renderedContainerSurfaces = null;
            // When rendered containers are given, the layer copies its RenderingType only from the
            // first one. The first one also supplies the layer's SingleOutputColor if it is a
            // texture or spot color container and the canvas is not a proof.
            if (renderedContainers != null && renderedContainers.Any())
            {
                renderedContainerSurfaces = new List<SurfaceContainer>(renderedContainers);
                var firstRenderedContainer = renderedContainerSurfaces.First();
                layer.RenderingType = firstRenderedContainer.RenderingType;
                if (firstRenderedContainer is TextureContainer texture && settings.CanvasType != CanvasType.Proof)
                    layer.SingleOutputColor = texture.OutputColor;
                if (firstRenderedContainer is SpotColorContainer spotColor && settings.CanvasType != CanvasType.Proof)
                    layer.SingleOutputColor = spotColor.OutputColor;
                
            }
            // The sequence is deferred and is enumerated by this foreach. Items here come before
            // safety lines and watermarks in the layer.
            var items = GetSurfaceItems(surface, printArea, settings, renderedContainerSurfaces);
            foreach (Item item in items)
            {
                AddItemToLayer(item, layer, settings);
            }

            // Safety line corner radii use settings.Dpi when present, and otherwise the TargetDpi
            // just assigned to the canvas.
            var safetyLinesItems = GetSafetyLinesItems(surface, settings, settings.Dpi ?? canvas.TargetDpi.Value);
            foreach (var item in safetyLinesItems)
            {
                AddItemToLayer(item, layer, settings);
            }

            // Watermarks are sized to the whole surface and chosen by canvas type. They are added
            // last, so their handlers follow every other item in the layer.
            var watermarks = _watermarkItemsBuilder.GetWatermarkItems(surface.Width, surface.Height,
                watermarkConfig, settings.CanvasType, false);
            foreach (var watermark in watermarks)
            {
                AddItemToLayer(watermark, layer, settings);
            }
            return canvas;
        }

        private void AddItemToLayer(Item item, Layer layer, CanvasBuilderSettings settings)
        {
            // A NoPrint item gets no handler at all, so it is absent from this canvas whatever the
            // canvas type.
            if (item.VisualizationPermissions.NoPrint)
            {
                return;
            }
            // With ForceLegacyTextRendering set, the factory overload with a second argument of
            // true is used. Otherwise the one-argument overload is called.
            ItemHandler itemHandler = settings.ForceLegacyTextRendering
                ? _itemHandlerFactory.CreateItemHandler(item, true)
                : _itemHandlerFactory.CreateItemHandler(item);
            layer.ItemHandlers.Add(itemHandler);
        }

        private IEnumerable<Item> GetSurfaceItems(Surface surface, PrintArea printArea,
            CanvasBuilderSettings settings, List<SurfaceContainer> inContainers)
        {
            // сначала определяются минимально требующиеся контейнеры
            var containers = new List<Container>();
            // Passing containers in replaces the surface's own containers and skips the mockup
            // underlays and the rendering type filter. Crop marks and overlays below are still
            // appended.
            if (inContainers != null)
            {
                containers.AddRange(inContainers);
            }
            else
            {
                containers = new List<Container>();

                //дополнительные слои underlay присоединяются к документу в начало
                if (settings.MockupEnabled)
                {
                    //contents of underlay can be query with a special condition that underlay was defined before by vendor
                    if (surface.Mockup?.UnderContainers != null)
                        containers.AddRange(surface.Mockup.UnderContainers.Where(x => !x.VisualizationPermissions.NoProof));
                }
                // A null or empty IncludeOnlyRenderingType means no filtering, so every surface
                // container is included.
                if (settings.IncludeOnlyRenderingType != null && settings.IncludeOnlyRenderingType.Any())
                {
                    containers.AddRange(surface.Containers.Where(x => settings.IncludeOnlyRenderingType.Contains(x.RenderingType)));
                }
                else
                {
                    containers.AddRange(surface.Containers);
                }
            }
            

            // линии реза:

            // у всех печатаемых областей, если не задана конкретная поверхность (printArea)
            if (printArea == null && settings.IncludeCropMarks)
            {
                // This branch runs only when printArea is null and IncludeCropMarks is set.
                // Example: with printArea null and IncludeCropMarks false, the else-if sees
                // printArea?.CropMarks as null and adds nothing. A given printArea's crop marks
                // are added whatever IncludeCropMarks says.
                foreach (PrintArea pa in surface.PrintAreas.Where(x => x.CropMarks != null))
                {
                    containers.AddRange(GetCropMarkContainers(pa));
                }
            }

            // у конкретной поверхности, если она задана и если у этой области есть линия реза
            else if (printArea?.CropMarks != null)
            {
                containers.AddRange(GetCropMarkContainers(printArea));
            }
            //дополнительные слои overlay присоединяются к документу в конец
            if (settings.MockupEnabled)
            {
                // Mockup overlays are appended after the crop marks, but the spine-and-folding
                // container is excluded here. It is governed only by IncludeSpineAndFoldingLines,
                // even when mockups are disabled.
                if (surface.Mockup?.OverContainers != null)
                    containers.AddRange(surface.Mockup.OverContainers.Where(x => !x.VisualizationPermissions.NoProof && x.Name != Const.SpineAndFoldingContainerName));
            }
            if (settings.IncludeSpineAndFoldingLines)
            {
                //contents of overlay can be query with a special condition that overlay was defined before by vendor
                if (surface.Mockup?.OverContainers != null)
                    containers.AddRange(surface.Mockup.OverContainers.Where(x => !x.VisualizationPermissions.NoProof && x.Name == Const.SpineAndFoldingContainerName));
            }

            // Containers with Visible false are skipped as a whole, and items keep container order
            // and then item order. Cast<Item> throws InvalidCastException during enumeration for
            // any element that is not an Item.
            return (from c in containers
                    where c.Visible
                    from it in c.Items
                    select it).Cast<Item>();
        }

        /// <summary>
        /// Yields one container per CropMark, lazily. Each container holds that mark's notes on all
        /// four edges followed by its eight corner lines.
        /// </summary>
        private IEnumerable<Container> GetCropMarkContainers(PrintArea printArea)
        {
            foreach (CropMark cropMark in printArea.CropMarks)
            {
                // линии реза
                var boundsWithSafetyLines = printArea.GetBounds(PrintAreaBoundsType.Trim);
                // Notes are placed from the Trim bounds, while the lines below use the print
                // area's default bounds.
                var cropMarkContainer = new Container(null);

                if (cropMark.LeftNotes != null)
                    foreach (var text in cropMark.LeftNotes)
                        cropMarkContainer.Items.Add(CropMarkGetText(cropMark, boundsWithSafetyLines, text, "left"));

                if (cropMark.TopNotes != null)
                    foreach (var text in cropMark.TopNotes)
                        cropMarkContainer.Items.Add(CropMarkGetText(cropMark, boundsWithSafetyLines, text, "top"));

                if (cropMark.RightNotes != null)
                    foreach (var text in cropMark.RightNotes)
                        cropMarkContainer.Items.Add(CropMarkGetText(cropMark, boundsWithSafetyLines, text, "right"));

                if (cropMark.BottomNotes != null)
                    foreach (var text in cropMark.BottomNotes)
                        cropMarkContainer.Items.Add(CropMarkGetText(cropMark, boundsWithSafetyLines, text, "bottom"));

                // The line geometry comes from GetBounds with no bounds type, unlike the notes,
                // which use the Trim bounds.
                var marksBounds = printArea.GetBounds();
                cropMarkContainer.Items.AddRange(CropMarkGetMarkLinePart(cropMark, marksBounds));

                yield return cropMarkContainer;
            }
        }

        /// <summary>
        /// Draws two lines per corner: a horizontal one inset vertically by mv from the edge and lh
        /// long, and a vertical one inset horizontally by mh and lv long. Example: with l=0, t=0,
        /// mh=mv=10 and lh=lv=20, the top-left pair runs (0,10)-(20,10) and (10,0)-(10,20),
        /// crossing at (10,10).
        /// </summary>
        private IEnumerable<BaseItem> CropMarkGetMarkLinePart(CropMark cropMark, RectangleF bounds)
        {
            // параметры из бунда уже переведены в пиксели с учетом DPI и вычислений minmargin /length
            var l = bounds.Left;
            var t = bounds.Top;
            var r = bounds.Right;
            var b = bounds.Bottom;

            // параметры из модели (тоже в пикселях)
            var mh = cropMark.Margin.Horizontal;
            var lh = cropMark.Length.Horizontal;
            var mv = cropMark.Margin.Vertical;
            var lv = cropMark.Length.Vertical;

            // Every line shares the mark's color and pixel width. FixedWidth is set to true.
            Func<float, float, float, float, LineItem> getLineItem = (float x0, float y0, float x1, float y1) => new LineItem
            {
                Color = cropMark.Color,
                Width = cropMark.WidthPx,
                FixedWidth = true,
                SourcePoint0 = new PointF(x0, y0),
                SourcePoint1 = new PointF(x1, y1)
            };


            // The order is top-left pair, top-right pair, bottom-right pair, bottom-left pair. The
            // right and bottom lines start on the edge and run inward.
            yield return getLineItem(l, t + mv, l + lh, t + mv);
            yield return getLineItem(l + mh, t, l + mh, t + lv);
            yield return getLineItem(r - mh, t, r - mh, t + lv);
            yield return getLineItem(r, t + mv, r - lh, t + mv);
            yield return getLineItem(r, b - mv, r - lh, b - mv);
            yield return getLineItem(r - mh, b, r - mh, b - lv);
            yield return getLineItem(l + mh, b, l + mh, b - lv);
            yield return getLineItem(l, b - mv, l + lh, b - mv);
        }

        /// <summary>
        /// Builds the note rectangle for one edge with the edge midpoint as the first two arguments
        /// and an angle of 0; the 90-degree turn is applied on the item instead. For top and
        /// bottom, the width is the bounds width minus 2*mh and 2*th. Example: a width of 200,
        /// mh=10 and MarkMargin=0.5 give th=5 and 200-20-10=170. The thickness is (mv - tv)*2. Left
        /// and right use the analogous height and (mh - edgeH)*2.
        /// </summary>
        private RectangleF CropMarkGetTextPlacement(CropMark cropMark, RectangleF bounds, CropMarkText text, string edge)
        {
            // параметры из модели (тоже в пикселях)
            var mh = cropMark.Margin.Horizontal;
            var mv = cropMark.Margin.Vertical;
            var lh = cropMark.Length.Horizontal;
            var lv = cropMark.Length.Vertical;

            var th = cropMark.Margin.Horizontal * text.MarkMargin;
            var tv = cropMark.Margin.Vertical * text.EdgeMargin;

            var width = bounds.Right - bounds.Left - mh * 2 - th * 2;

            var edgeH = cropMark.Margin.Horizontal * text.EdgeMargin;
            var markV = cropMark.Margin.Vertical * text.MarkMargin;

            var height = bounds.Bottom - bounds.Top - mv * 2 - markV * 2;

            switch (edge)
            {
                case "left":
                    return new RotatedRectangleF(
                        bounds.Left,
                        bounds.Top + (bounds.Bottom - bounds.Top) / 2,
                        height, (mh - edgeH) * 2, 0)
                        .ToRectangleF();

                case "top":
                    return new RotatedRectangleF(
                        bounds.Left + (bounds.Right - bounds.Left) / 2,
                        bounds.Top,
                        width, (mv - tv) * 2, 0)
                        .ToRectangleF();

                case "right":
                    return new RotatedRectangleF(
                        bounds.Right,
                        bounds.Top + (bounds.Bottom - bounds.Top) / 2,
                        height, (mh - edgeH) * 2, 0)
                        .ToRectangleF();

                case "bottom":
                    return new RotatedRectangleF(
                        bounds.Left + (bounds.Right - bounds.Left) / 2,
                        bounds.Bottom,
                        width, (mv - tv) * 2, 0)
                        .ToRectangleF();

                // Any edge string other than the four literals yields an empty rectangle.
                default:
                    return new RectangleF();
            }
        }

        private BoundedTextItem CropMarkGetText(CropMark cropMark, RectangleF bounds, CropMarkText text, string edge)
        {
            var rect = CropMarkGetTextPlacement(cropMark, bounds, text, edge);
            var textAlignment = TextAlignment.Left;
            var textVerticalAlignment = TextVerticalAlignment.Top;
            // Start maps to Left and End to Right. Center and any unlisted value give Center and
            // Left respectively.
            switch (text.Alignment)
            {
                case CropMarkTextAlignment.Start:
                    textAlignment = TextAlignment.Left;
                    break;
                case CropMarkTextAlignment.Center:
                    textAlignment = TextAlignment.Center;
                    break;
                case CropMarkTextAlignment.End:
                    textAlignment = TextAlignment.Right;
                    break;
                default:
                    textAlignment = TextAlignment.Left;
                    break;
            }

            // Left and right notes are turned 90 degrees so they read along the vertical edge.
            // Vertical alignment is Bottom on top and right and Top on bottom and left, which moves
            // the text toward the outer side of the page on each edge.
            var angle = 0;
            switch (edge)
            {
                case "left":
                    angle = 90;
                    textVerticalAlignment = TextVerticalAlignment.Top;
                    break;

                case "top":
                    textVerticalAlignment = TextVerticalAlignment.Bottom;
                    break;

                case "right":
                    textVerticalAlignment = TextVerticalAlignment.Bottom;
                    angle = 90;
                    break;

                case "bottom":
                    textVerticalAlignment = TextVerticalAlignment.Top;
                    break;
            }

            // Every note uses the font service's default PostScript font, the crop mark's color,
            // and the fixed name "cropmark_text".
            return new BoundedTextItem(text.Text, rect, _fontService.DefaultPostscriptName, text.FontSize)
            {
                Name = "cropmark_text",
                Color = cropMark.Color,
                Alignment = textAlignment,
                VerticalAlignment = textVerticalAlignment,
                Transform = { Angle = angle }
            };
        }
        
        /// <summary>
        /// Returns an empty list when IncludeSafetyLines is off, and this flag gates the margin
        /// borders as well. All safety lines of all print areas are added first, then one border
        /// for each print area that has a margin.
        /// </summary>
        private IEnumerable<Item> GetSafetyLinesItems(Surface surface, CanvasBuilderSettings settings, float dpi)
        {
            var result = new List<Item>();
            if (!settings.IncludeSafetyLines)
                return result;
            foreach (var printArea in surface.PrintAreas.Where(x => x.SafetyLines != null))
                foreach (var safetyLine in printArea.SafetyLines)
                    result.Add(GetSafetyLineItems(printArea, safetyLine, dpi));

            foreach (var printArea in surface.PrintAreas.Where(x => x.HasMargin))
                result.Add(GetPrintAreaBoundsBorder(printArea));

            return result;
        }

        private Item GetSafetyLineItems(PrintArea printArea, SafetyLine safetyLine, float dpi)
        {
            // The rectangle and corner radii are derived from the print area's Bounds. The radii
            // also depend on dpi, so the same model can give different corners at different output
            // resolutions.
            var safetyLineRectangle = safetyLine.GetRectangle(printArea.Bounds);
            var radius = safetyLine.GetCornerRadiuses(printArea.Bounds, dpi);
            // The shape is a stroked rounded rectangle with a transparent fill. It has a
            // fixed-width border of WidthPx and the dash pattern {StepPx, 3}.
            ShapeItem resultItem = new ShapeItem(Path.CreateRoundedRectanglePath(safetyLineRectangle, radius))
            {
                Name = GetSafetyLineItemName(safetyLine.Name),
                BorderColor = safetyLine.Color,
                FillColor = RgbColors.Transparent,

                // Please use same border width and dash for all cases.
                FixedBorderWidth = true,
                BorderWidth = safetyLine.WidthPx,
                Dash = new[] { safetyLine.StepPx, 3 }
            };
            // AltBorderColor is assigned only when the line defines one, so otherwise the
            // ShapeItem keeps its own value.
            if (safetyLine.AltColor != null)
                resultItem.AltBorderColor = safetyLine.AltColor;

            return resultItem;
        }
        
        private Item GetPrintAreaBoundsBorder(PrintArea printArea)
        {
            // Outlines the MarginIfExists bounds with a fixed RgbColor, a 1-pixel fixed border and
            // a {3, 3} dash, named with "Margin" through the same naming scheme as safety lines.
            var lineItem = new ShapeItem(Path.CreateRectanglePath(printArea.GetBounds(PrintAreaBoundsType.MarginIfExists)))
            {
                Name = GetSafetyLineItemName("Margin"),
                BorderColor = new RgbColor(255, 0, 0, 255, null),
                FillColor = RgbColors.Transparent,

                // Please use same border width and dash for all cases.
                FixedBorderWidth = true,
                BorderWidth = 1,
                Dash = new[] { 3f, 3f }
            };

            return lineItem;
        }
        
        /// <summary>
        /// Wraps a name in a fixed prefix and suffix. Example: "Margin" becomes
        /// "SafetyLine_$Margin_shape". A null name just gives "SafetyLine_$_shape", because string
        /// concatenation treats null as empty.
        /// </summary>
        public static string GetSafetyLineItemName(string name)
        {
            return "SafetyLine_$" + name + "_shape";
        }
    }
}
