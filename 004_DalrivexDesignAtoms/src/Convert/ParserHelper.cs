/*
 * Static helpers used while turning parsed PSD and IDML frames into design-model items. Frame
 * settings are combined with global configuration defaults, and frames are routed into background,
 * main or foreground containers, which are created and placed in stacking order when missing.
 * Other helpers set resize grips, rich-text permissions and bleed/safety-line violation flags. One
 * helper rasterizes a vector shape into an LZW TIFF kept in the file cache, and another fills an
 * empty barcode placeholder with a stub barcode. Text wrapping is resolved by walking every item
 * from top to bottom, so each text item only wraps around paths gathered from items above it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Dalrivex.DesignAtoms.Canvas;
using Dalrivex.DesignAtoms.Canvas.Collection;
using Dalrivex.DesignAtoms.Canvas.ItemHandlers;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.ColorManagement;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Convert.Idml;
using Dalrivex.DesignAtoms.Convert.Psd;
using Dalrivex.DesignAtoms.Exceptions;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.GmConverters;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Model.Color;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Model.Math;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using Dalrivex.GraphicsMill.Codecs;
using Dalrivex.GraphicsMill.Codecs.Idml;
using Dalrivex.GraphicsMill.Codecs.Psd;
using NLog;
using BooleanAndAuto = Dalrivex.DesignAtoms.Convert.Psd.PsdParser.BooleanAndAuto;
using Color = Dalrivex.GraphicsMill.Color;
using ColorSpace = Dalrivex.DesignAtoms.Model.Color.ColorSpace;
using Path = Dalrivex.DesignAtoms.Model.Math.Path;
using Pen = Dalrivex.GraphicsMill.AdvancedDrawing.Pen;
using ResizeGripsPermissions = Dalrivex.DesignAtoms.Model.Items.ResizeGripsPermissions;
using SolidBrush = Dalrivex.GraphicsMill.AdvancedDrawing.SolidBrush;
using IColorManagement = Dalrivex.DesignAtoms.ColorManagement.IColorManagement;
using Item = Dalrivex.DesignAtoms.Model.Items.Item;
using ImageItem = Dalrivex.DesignAtoms.Model.Items.ImageItem;
using ShapeItem = Dalrivex.DesignAtoms.Model.Items.ShapeItem;
using Exception = System.Exception;

namespace Dalrivex.DesignAtoms.Convert
{
    /// <summary>
    /// Holds no state, and every member is static, so calls share nothing except the surface and
    /// items passed in.
    /// </summary>
    public class ParserHelper
    {
        /// <summary>
        /// Background takes priority over Foreground when both flags are set, and a null flag
        /// counts as false. Only the background container is created locked; anything else goes to
        /// the main container.
        /// </summary>
        public static Container GetContainer(Surface surface, IFrameConfig config)
        {
            if (config.Background == true)
                return GetOrCreateContainer(surface, surface.BgContainer, Const.BgContainerName, true);

            if (config.Foreground == true)
                return GetOrCreateContainer(surface, surface.FgContainer, Const.FgContainerName, false);

            return GetOrCreateContainer(surface, surface.MainContainer, Const.MainContainerName, false);
        }

        public static bool GetIsCoverMode(IConfiguration configuration, IFrameConfig frameConfig)
        {
            // A value set on the frame wins; when it is null, the configuration's default cover
            // mode applies.
            return frameConfig.IsCoverMode ?? configuration.DefaultPlaceholderCoverModeEnabled;
        }

        public static PsdParser.PlaceholderType? GetPlaceholderType(IFrameConfig frameConfig)
        {
            // Returns null unless Placeholder is exactly true. A placeholder with no
            // PlaceholderType gets the enum's default value rather than null.
            return frameConfig.Placeholder == true ? frameConfig.PlaceholderType.GetValueOrDefault() : null;
        }

        public static void ParseInStringPlaceholders(BaseTextItem textItem)
        {
            // The raw markup is saved before Text is overwritten with plain text, so this must run
            // once per item; a second call would store already-stripped text as OriginalText.
            textItem.OriginalText = textItem.Text;
            textItem.Placeholders = InStringPlaceholderParser.ParseRichText(textItem.Text, out var plainText);
            textItem.Text = plainText;
        }

        public static void ApplyManipulationPermissions(Item item, IFrameConfig frameConfig)
        {
            // A null ResizeGrips or Corner gives a null Length, which is not equal to 0, so only
            // an explicitly empty corner array disables every grip and skips the rules below.
            if (frameConfig.ManipulationPermissions.ResizeGrips?.Corner?.Length == 0)
            {
                item.ManipulationPermissions.ResizeGrips = new ResizeGripsPermissions(false, false, false);
                return;
            }
            else if (item is ImageItem)
            {
                item.ManipulationPermissions.ResizeGrips = new ResizeGripsPermissions(true, false, true);
            }

            // The text and placeholder checks run for every item that did not return early,
            // whatever the image branch did.
            if (item is BaseTextItem)
            {
                item.ManipulationPermissions.ResizeGrips = item is PlainTextItem
                    ? new ResizeGripsPermissions(true, false, true)
                    : new ResizeGripsPermissions(true, true, true);
            }

            if (item is PlaceholderItem placeholderItem && !placeholderItem.IsEmptyContent)
            {
                // Only the placeholder's content gets grips here; the placeholder keeps whatever
                // it already had.
                placeholderItem.Content.ManipulationPermissions.ResizeGrips = new ResizeGripsPermissions(true, false, true);
            }
        }

        public static bool CheckForceVectorContentInSmartFrame(IConfiguration configuration, IPsdFrameConfig frameConfig)
        {
            // Both settings are stored as "rasterize" flags and are inverted to answer "force
            // vector".
            var defaultValue = !configuration.RasterizeVectorInSmartFrame;
            // Negating a bool? keeps null as null, so an unset frame value falls through to the
            // global default. Example: global Rasterize=true and frame unset gives false; frame
            // Rasterize=false gives true.
            var value = !frameConfig.RasterizeVectorContentInSmartFrame;
            return value ?? defaultValue;
        }

        public static bool GetIsPsdSpecificGroup(IPsdFrameConfig frameConfig)
        {
            return frameConfig.MultiValueItem == true || frameConfig.PathBoundedText == true || frameConfig.Placeholder == true;
        }

        public static bool GetIsGroup(IFrameConfig frameConfig, IConfiguration configuration)
        {
            // && binds tighter than ||. With no Group value on the frame, a group is kept unless
            // FlattenGroups is on. An explicit value keeps the group unless it equals Group.False.
            return frameConfig.Group == null && !configuration.FlattenGroups || frameConfig.Group != null && frameConfig.Group != TemplateConfig.Group.False;
        }

        public static Collection<SurfaceContainer> GetDefaultSurfaceContainers(BaseTemplate template)
        {
            // When the template restricts itself to its own containers, no defaults are added and
            // the caller gets an empty collection.
            if (!template.UseSpecifiedContainersOnly)
            {
                // Listed bottom to top (background, main, foreground), the same order
                // FindContainerPosition keeps when it inserts these containers one at a time.
                var result = new Collection<SurfaceContainer>
                {
                        new SurfaceContainer(null, true) { Name = Const.BgContainerName },
                        new SurfaceContainer(null, false) { Name = Const.MainContainerName },
                        new SurfaceContainer(null, false) { Name = Const.FgContainerName }
                    };

                return result;
            }

            return new Collection<SurfaceContainer>();
        }

        public static ImageItem RasterizeShape(
            IFileCache cache,
            Path path,
            Color fillColor,
            Color borderColor,
            float borderWidth,
            ColorSpace destColorSpace,
            ColorProfile destColorProfile,
            float destDpi,
            IColorManagement colorManagement
        )
        {
            // This copy is used only to measure bounds, because OffsetContour changes it in place.
            // Drawing builds fresh paths from path, so the offset never alters the filled shape.
            var ap = path.ToAdvancedPath();
            var bounds = ap.GetBounds();
            if (borderWidth > 0)
            {
                ap.OffsetContour(borderWidth / 2);
                var borderBounds = ap.GetBounds();
                // If offsetting did not change the bounds, the border is allowed for by growing
                // the rectangle instead.
                if (Model.Math.Utils.EqualsOfRectangleF(bounds, borderBounds))
                {
                    // Inflate adds borderWidth to every side. A 10×10 bound with border 2 becomes
                    // 14×14, which is more than the half-width offset would add.
                    borderBounds.Inflate(borderWidth, borderWidth);
                }

                bounds = borderBounds;
            }

            string tempStoragePath;
            using (var memoryStream = new MemoryStream())
            using (var image = new TiffWriter(memoryStream)
            {
                    Compression = CompressionType.Lzw
                })
            {
                // Pixel size is the point size converted at destDpi, truncated by the int cast.
                // Example: 144 pt at 300 dpi is 600 px. The canvas starts transparent in the
                // destination color space.
                using (var drawer = new Drawer())
                using (var generator = new ImageGenerator(
                           (int)UnitConverter.ConvertUnitsToPixels(destDpi, bounds.Width, GraphicsMill.Unit.Point),
                           (int)UnitConverter.ConvertUnitsToPixels(destDpi, bounds.Height, GraphicsMill.Unit.Point),
                           PixelFormatConverter.ToGm(colorManagement.GetPixelFormat(destColorSpace, true)),
                           colorManagement.GetTransparentColor(destColorSpace))
                       {
                               DpiX = destDpi,
                               DpiY = destDpi,
                               ColorProfile = destColorProfile
                           })
                {
                    // Example: 300 dpi gives a scale of about 4.17, and 72 dpi gives 1, so shapes
                    // keep their point size.
                    var scale = destDpi / 72f; //72 for points
                    // Example: a 4 pt border at 144 dpi (scale 2) is drawn with a pen width of 2
                    // before scaling.
                    var drawBorderWidth = borderWidth / scale; //compensate rasterization
                    drawer.Draw += DelegatesUtils.CreateAutoUnsubscribeEventHandler(drawer, (object sender, DrawEventArgs args) =>
                    {
                        // Converts point coordinates to pixels and shifts by the bounds origin so
                        // the shape lands inside the generated canvas.
                        args.Graphics.Transform.Scale(scale, scale);
                        args.Graphics.Transform.Translate(-bounds.X, -bounds.Y);
                        args.Graphics.FillPath(new SolidBrush(fillColor), path.ToAdvancedPath());
                        if (drawBorderWidth > 0)
                        {
                            args.Graphics.DrawPath(new Pen(borderColor, drawBorderWidth), path.ToAdvancedPath());
                        }

                        // Undoes the scale and translation after drawing, leaving the graphics
                        // transform as it was before the handler ran.
                        args.Graphics.Transform.Scale(1f / scale, 1f / scale);
                        args.Graphics.Transform.Translate(bounds.X, bounds.Y);
                    });
                    // The generator makes the empty canvas, the drawer paints the shape on it, and
                    // the writer encodes the TIFF into memoryStream.
                    Pipeline.Run(generator + drawer + image);
                }

                // The stream is rewound so the cache reads the whole TIFF from the start.
                memoryStream.Position = 0;
                tempStoragePath = cache.AddFile("tiff", memoryStream, true);
            }

            {
                // SourcePath stays in points and covers the expanded bounds, so the raster is
                // placed where the vector shape and its border were.
                var imageItem = new ImageItem(tempStoragePath)
                {
                        SourcePath = Path.CreateRectanglePath(bounds)
                    };
                return imageItem;
            }
        }

        /// <summary>
        /// Does nothing unless a barcode format is set and the placeholder has no content, so
        /// placeholders that already have content are never overwritten.
        /// </summary>
        public static void FillBarcodePlaceholder(PlaceholderItem placeholderItem, IItemHandlerFactory itemHandlerFactory, IImageLoader imageLoader)
        {
            if (placeholderItem.BarcodeFormat == null || placeholderItem.Content != null)
            {
                return;
            }

            // The handler's Bounds give the placeholder's rendered rectangle; its location becomes
            // the barcode's position and its size is adjusted below.
            var rect = itemHandlerFactory.CreateItemHandler(placeholderItem).Bounds;
            var barcodeFormat = placeholderItem.BarcodeFormat.Value;
            // IMB barcodes always use the fixed empty-barcode size, whatever the placeholder's
            // size.
            if (barcodeFormat == WritableBarcodeFormat.Imb)
            {
                var defaultImbSize = BarcodeItemHandler.GetEmptyImbBarcodeSize();
                rect.Width = defaultImbSize.Width;
                rect.Height = defaultImbSize.Height;
            }
            else
            {
                // Two-dimensional formats get a square from the smaller side. Linear formats take
                // the larger side as width and width/2.5 as height. Example: a 200×100 placeholder
                // gives 100×100 for QR and 200×80 for a linear code.
                var twoDim = barcodeFormat == WritableBarcodeFormat.QR_CODE || barcodeFormat == WritableBarcodeFormat.DATA_MATRIX || barcodeFormat == WritableBarcodeFormat.PDF_417;
                rect.Width = twoDim ? Math.Min(rect.Width, rect.Height) : Math.Max(rect.Width, rect.Height);
                rect.Height = twoDim ? rect.Width : (float)(rect.Width / 2.5);
            }

            // The barcode is created with an empty value and PureBarcode set, giving a blank stub
            // until real data is bound.
            placeholderItem.Content = new BarcodeItem(
                barcodeFormat,
                "",
                new BarcodeItem.EncodingOptions
                {
                        PureBarcode = true
                    },
                rect.Location,
                rect.Width,
                rect.Height
            )
            {
                    FillColor = RgbColors.White,
                    BarcodeSubType = barcodeFormat == WritableBarcodeFormat.PDF_417 ? BarcodeSubType.Pdf417 : BarcodeSubType.Default,
                };
            placeholderItem.ShapePermissions.AllowChangeFillColor = true;

            // Fits the new content into the placeholder according to its ContentResizeMode.
            ImageItemHandler.UpdateImageItemRectangle(itemHandlerFactory, imageLoader, placeholderItem.Content, false, placeholderItem.ContentResizeMode, placeholderItem);
            // Marks the content as generated here rather than taken from the source file.
            placeholderItem.IsStubContent = true;
        }

        public static AutoLayoutSettings.AutoLayoutAlignItems? ConvertAutoLayoutAlign(TemplateConfig.AutoLayoutAlignItems? autoLayoutAlignItems)
        {
            // A null align value maps to None, while Auto and unknown values map to null.
            if (autoLayoutAlignItems != null)
            {
                // Auto has no counterpart in AutoLayoutSettings, so it and any unlisted value
                // return null.
                switch (autoLayoutAlignItems.Value)
                {
                    case TemplateConfig.AutoLayoutAlignItems.None:
                        return AutoLayoutSettings.AutoLayoutAlignItems.None;
                    case TemplateConfig.AutoLayoutAlignItems.Auto:
                        return null;
                    case TemplateConfig.AutoLayoutAlignItems.Center:
                        return AutoLayoutSettings.AutoLayoutAlignItems.Center;
                    case TemplateConfig.AutoLayoutAlignItems.End:
                        return AutoLayoutSettings.AutoLayoutAlignItems.End;
                    case TemplateConfig.AutoLayoutAlignItems.Start:
                        return AutoLayoutSettings.AutoLayoutAlignItems.Start;
                    default:
                        return null;
                }
            }

            return AutoLayoutSettings.AutoLayoutAlignItems.None;
        }

        public static BooleanAndAuto GetRichTextModeFromItem(BaseTextItem textItem, IFrameConfig frameConfig)
        {
            // Curved text uses a mapping that ignores the overflow strategy. A null frame config
            // yields Auto.
            var isCurvedTextItem = textItem is CurvedTextItem;
            var result = BooleanAndAuto.Auto;
            if (frameConfig != null)
            {
                result = isCurvedTextItem ? GetCurvedTextRichTextMode(frameConfig) : GetRichTextMode(frameConfig);
            }

            return result;
        }

        public static void ApplyRichTextModeFromIdml(BaseTextItem textItem, IFrameConfig frameConfig, TextStory story)
        {
            // An unset RichTextMode leaves the existing AllowTextFormatting untouched, so the Auto
            // fallback inside GetRichTextModeFromItem can come from here only through its
            // overflow-strategy override.
            if (frameConfig.RichTextMode == null)
            {
                return;
            }

            var richTextMode = GetRichTextModeFromItem(textItem, frameConfig);

            // In Auto mode, formatting is allowed only when the IDML story itself carries
            // formatting; True allows it, and False or anything else denies it.
            textItem.TextPermissions.AllowTextFormatting = richTextMode switch
            {
                    BooleanAndAuto.Auto => TextStoryParser.IsFormattedText(story),
                    BooleanAndAuto.True => true,
                    _ => false
                };
        }

        public static void ApplyRichTextModeFromPsd(BaseTextItem textItem, IFrameConfig frameConfig, PsdTextFrame textFrame)
        {
            if (frameConfig.RichTextMode == null)
            {
                return;
            }

            var richTextMode = GetRichTextModeFromItem(textItem, frameConfig);
            bool hasFormattedParagraphs;
            if (richTextMode == BooleanAndAuto.Auto)
            {
                // && binds tighter than ||. Auto counts as formatted when there are two or more
                // paragraphs and any of them has a nonzero first-line indent or paragraph spacing,
                // or when the only paragraph has a positive first-line indent, or when there is
                // more than one formatted-text run.
                hasFormattedParagraphs = textFrame.Paragraphs.Count > 1 && textFrame.Paragraphs.Any(p => !Model.Math.Utils.EqualsOfFloatNumbers(0, p.FirstLineIndent) || !Model.Math.Utils.EqualsOfFloatNumbers(0, p.SpaceAfterParagraph) || !Model.Math.Utils.EqualsOfFloatNumbers(0, p.SpaceBeforeParagraph)) || textFrame.Paragraphs.Count == 1 && textFrame.Paragraphs.First().FirstLineIndent > 0 || textFrame.FormattedText.Count > 1;
            }
            else
            {
                hasFormattedParagraphs = richTextMode == BooleanAndAuto.True;
            }

            // Bounded text keeps the computed value. Other text types keep it only if they are
            // curved text, so plain text items never allow formatting here.
            hasFormattedParagraphs = textItem is not BoundedTextItem ? hasFormattedParagraphs && textItem is CurvedTextItem : hasFormattedParagraphs;
            textItem.TextPermissions.AllowTextFormatting = hasFormattedParagraphs;
        }

        public static BooleanAndAuto GetRichTextMode(IFrameConfig frameConfig)
        {
            // Any overflow strategy other than Auto or Crop forces rich text off, whatever
            // RichTextMode says.
            if (frameConfig.OverflowStrategy != null && frameConfig.OverflowStrategy != OverflowStrategy.Auto && frameConfig.OverflowStrategy != OverflowStrategy.Crop)
            {
                return BooleanAndAuto.False;
            }

            // Reached only when the overflow strategy is null, Auto or Crop.
            return frameConfig.RichTextMode ?? BooleanAndAuto.Auto;
        }

        public static BooleanAndAuto GetCurvedTextRichTextMode(IFrameConfig frameConfig)
        {
            // Unlike GetRichTextMode, the overflow strategy is not checked, so curved text is
            // never forced off by it.
            return frameConfig.RichTextMode ?? BooleanAndAuto.Auto;
        }

        public static void ApplyViolationSettings(Item item, IEnumerable<PrintArea> printAreas, IItemHandlerFactory itemHandlerFactory, TemplateConfig.ViolationSettings settings)
        {
            // Group children are handled first, in reverse order, each with the same settings,
            // before the group item itself is processed.
            var items = (item as GroupItem)?.GetNestedItems();
            items?.Reverse();
            items?.ForEach(i => ApplyViolationSettings(i, printAreas, itemHandlerFactory, settings));

            // An explicit AllowBleedArea wins, and AllowSafetyLines is then left untouched.
            if (settings.AllowBleedArea != null)
            {
                item.ViolationSettings.AllowBleedArea = settings.AllowBleedArea.Value;
                return;
            }

            // Without print areas or a handler factory, bleed is not allowed and safety lines are
            // turned on (unless set explicitly).
            var applyBleedForAllowed = printAreas != null && itemHandlerFactory != null && IsItemOutsideTrimLine(item, printAreas, itemHandlerFactory);
            item.ViolationSettings.AllowBleedArea = applyBleedForAllowed;
            // When AllowSafetyLines is set explicitly, nothing here assigns it, so the item's
            // existing value stays; otherwise it is the opposite of the bleed flag.
            if (settings.AllowSafetyLines == null)
            {
                item.ViolationSettings.AllowSafetyLines = !applyBleedForAllowed;
            }
        }

        private static bool IsItemOutsideTrimLine(Item item, IEnumerable<PrintArea> printAreas, IItemHandlerFactory itemHandlerFactory)
        {
            try
            {
                // Works on a deep clone so that building the handler and updating placeholder
                // content cannot change the real item.
                var itemCopy = item.DeepClone<Item>();
                using var handler = itemHandlerFactory.CreateItemHandler(itemCopy);
                var bounds = handler.Bounds;
                (handler as PlaceholderItemHandler)?.UpdateContentAndFrames(h => bounds = RectangleF.Union(h.Bounds, bounds));
                var appliedByIntersection = false;
                foreach (var printArea in printAreas)
                {
                    var bleedAreaLine = printArea.SafetyLines.FirstOrDefault(s => s.PdfBox == PdfBox.BleedBox);
                    var cropAreaLine = printArea.SafetyLines.FirstOrDefault(s => s.PdfBox == PdfBox.CropBox);
                    // A print area with no bleed margin is skipped unless it has both bleed-box
                    // and crop-box safety lines.
                    if ((bleedAreaLine == null || cropAreaLine == null) && Margin.IsEmpty(printArea.Bleed))
                    {
                        continue;
                    }

                    // With an empty bleed margin, the bleed-box safety line gives the rectangle,
                    // and the check above guarantees that line exists. Otherwise the crop bounds
                    // are used.
                    var result = Margin.IsEmpty(printArea.Bleed) ? bleedAreaLine.GetRectangle(printArea.Bounds) : printArea.GetBounds(PrintAreaBoundsType.Crop);
                    // Only crossing the line counts. Example: crop (0,0,100,100) and an item at
                    // (90,10,20,20) intersects without being contained, so this gives true; an
                    // item fully inside or fully outside gives false.
                    if (result.IntersectsWith(bounds) && !result.Contains(bounds))
                    {
                        appliedByIntersection = true;
                    }

                    // The first checked print area that the item crosses ends the loop, so later
                    // areas are not checked.
                    if (appliedByIntersection)
                    {
                        break;
                    }
                }

                return appliedByIntersection;
            }
            catch (Exception e)
            {
                // Missing-font errors raised while measuring are treated as "not outside"; any
                // other exception is rethrown.
                if (e is not FontMissingException && e is not MissingFontException)
                {
                    throw;
                }

                return false;
            }
        }

        /// <summary>
        /// Each text item's wrap path is built from the paths of items already visited, which are
        /// the ones above it, before the item adds its own path. A text item therefore never wraps
        /// around itself or anything below it.
        /// </summary>
        public static void CalculateWrappingRectangles(ILogger logger, IItemHandlerFactory itemHandlerFactory, Surface surface, bool ignoreCreateItemExceptions)
        {
            //NOTE: Psd and Idml parsers create items from bottom element to top element.

            var tempIntersectionPaths = new List<Dalrivex.GraphicsMill.AdvancedDrawing.Path>();
            var allItems = GetAllItemsReversed(surface);

            foreach (var item in allItems)
            {
                try
                {
                    if (item is IWrappedTextItem)
                    {
                        SetTextWrappingPath(itemHandlerFactory, (IWrappedTextItem)item, tempIntersectionPaths);
                    }

                    UpdateCurrentWrappingPaths(itemHandlerFactory, item, tempIntersectionPaths);
                }
                catch (Exception ex)
                {
                    // The failing item is logged by name. With ignoreCreateItemExceptions set, the
                    // loop continues with the next item and the paths gathered so far.
                    logger.ErrorExt(ex, $"Fail to parse item \"{item.Name}\".");
                    if (!ignoreCreateItemExceptions)
                    {
                        throw;
                    }
                }
            }
        }

        private static IEnumerable<Item> GetAllItemsReversed(Surface surface)
        {
            var allItems = new List<Item>();

            // Containers are stored bottom (background) to top (foreground), so they are taken
            // in reverse as well.
            if (surface.FgContainer?.Items != null)
                allItems.AddRange(surface.FgContainer.Items.OfType<Item>().Reverse());

            if (surface.MainContainer?.Items != null)
                allItems.AddRange(surface.MainContainer.Items.OfType<Item>().Reverse());

            if (surface.BgContainer?.Items != null)
                allItems.AddRange(surface.BgContainer.Items.OfType<Item>().Reverse());

            // Flatten group items into a simple subitem list
            var allItemsFlattened = new List<Item>();
            foreach (var item in allItems)
            {
                // A group is replaced by its nested items, reversed to keep top-first order; the
                // group item itself is not included.
                if (item is GroupItem groupItem)
                {
                    var items = groupItem.GetNestedItems();
                    items.Reverse();
                    allItemsFlattened.AddRange(items);
                }
                else
                {
                    allItemsFlattened.Add(item);
                }
            }

            return allItemsFlattened;
        }

        private static void UpdateCurrentWrappingPaths(IItemHandlerFactory itemHandlerFactory, Item item, ICollection<Dalrivex.GraphicsMill.AdvancedDrawing.Path> currentPaths)
        {
            // Items with no wrapping mode add no path.
            if (item.TextWrappingMode == TextWrappingMode.None)
            {
                return;
            }

            // Hidden objects can't affect placeholders.
            if (item.VisualizationPermissions.NoShow)
            {
                return;
            }

            // Every wrapping item must have a handler deriving from BaseRectangleItemHandler, or
            // this cast throws and CalculateWrappingRectangles logs or rethrows.
            var itemHandler = (BaseRectangleItemHandler)itemHandlerFactory.CreateItemHandler(item);
            if (item.TextWrappingMode == TextWrappingMode.BoundingBox)
            {
                // A rotation of 0 turns the handler's axis-aligned bounds into a plain rectangle
                // path.
                currentPaths.Add(new RotatedRectangleF(itemHandler.Bounds, 0).GetPath());
            }
            else if (item.TextWrappingMode == TextWrappingMode.ContourItem)
            {
                // Exact type checks are used, so subclasses of ShapeItem or PathBoundedTextItem
                // fall through to the rectangle fallback.
                if (item.GetType() == typeof(ShapeItem))
                {
                    currentPaths.Add(((ShapeItemHandler)itemHandler).GetTransformedPath().ToAdvancedPath());
                }
                else if (item.GetType() == typeof(PathBoundedTextItem))
                {
                    var boundingModelPaths = ((PathBoundedTextItem)item).BoundingPaths;
                    // First() throws if BoundingPaths is empty. The seed is the first path, and
                    // Aggregate unions it again with every path, the first one included, to give a
                    // single outline.
                    using var boundingAdvancedPath = boundingModelPaths.Aggregate(boundingModelPaths.First().ToAdvancedPath(), (result, next) => Dalrivex.GraphicsMill.AdvancedDrawing.Path.Union(result, next.ToAdvancedPath()));
                    var boundingModelPathConsolidated = boundingAdvancedPath.ToModel();
                    // Applies the item's Transform about the handler's control center so the
                    // outline matches where the item renders.
                    boundingModelPathConsolidated.Transform(item.Transform, itemHandler.ControlCenter);
                    currentPaths.Add(boundingModelPathConsolidated.ToAdvancedPath());
                }
                else
                {
                    // Falls back to the item's rotated rectangle.
                    currentPaths.Add(itemHandler.Rectangle.Clone().GetPath());
                }
            }
        }

        private static void SetTextWrappingPath(IItemHandlerFactory itemHandlerFactory, IWrappedTextItem item, List<Dalrivex.GraphicsMill.AdvancedDrawing.Path> currentPaths)
        {
            // With no paths gathered yet, WrappingPath keeps its previous value rather than being
            // cleared.
            if (!currentPaths.Any())
            {
                return;
            }

            try
            {
                // Every IWrappedTextItem passed in must also be a BaseTextItem, or this cast
                // throws.
                var textIntersectionPath = GetTextIntersectionPath(itemHandlerFactory, (BaseTextItem)item);
                var resultIntersectionPath = new Dalrivex.GraphicsMill.AdvancedDrawing.Path();
                foreach (var currentPath in currentPaths)
                {
                    var intersectionPath = Dalrivex.GraphicsMill.AdvancedDrawing.Path.Intersect(textIntersectionPath, currentPath);
                    if (intersectionPath.Points.Count > 0)
                    {
                        // The whole wrapping path is added, not just the overlap, so text flows
                        // around the full shape of anything it touches.
                        resultIntersectionPath.DrawPath(currentPath);
                    }
                }

                // Null means nothing above this text item overlaps its rectangle.
                item.WrappingPath = resultIntersectionPath.Points.Count > 0 ? resultIntersectionPath.ToModel() : null;
            }
            catch (Exception e)
            {
                // Missing-font errors leave WrappingPath unchanged; other errors reach
                // CalculateWrappingRectangles.
                if (e is not FontMissingException && e is not MissingFontException)
                {
                    throw;
                }
            }
        }

        private static Dalrivex.GraphicsMill.AdvancedDrawing.Path GetTextIntersectionPath(IItemHandlerFactory itemHandlerFactory, BaseTextItem textItem)
        {
            var itemHandler = (BaseRectangleItemHandler)itemHandlerFactory.CreateItemHandler(textItem);
            // Uses the text item's rotated rectangle, not its glyph outlines, to test overlaps.
            return itemHandler.Rectangle.GetPath();
        }

        private static Container GetOrCreateContainer(Surface surface, Container existingContainer, string containerName, bool locked)
        {
            // An existing container is returned as is, so a surface gets at most one container
            // created per call.
            if (existingContainer != null)
                return existingContainer;

            var container = CreateContainer(containerName, locked);
            var pos = FindContainerPosition(container, surface);
            // Inserting at a computed index keeps the bottom-to-top stacking of background, main,
            // other and foreground containers.
            surface.Containers.Insert(pos, container);
            return container;
        }

        /// <summary>
        /// Background goes first; main goes right after a leading background, otherwise first;
        /// foreground goes after the last Normal container; other Normal containers go after the
        /// last Normal one that is not foreground; anything else is appended. Example: for
        /// [A(Normal), B(Normal), C(other)], a new foreground lands at index 2.
        /// </summary>
        private static int FindContainerPosition(SurfaceContainer newContainer, Surface surface)
        {
            if (newContainer.Name == Const.BgContainerName)
                return 0;

            if (newContainer.Name == Const.MainContainerName)
            {
                var bg = surface.Containers.FirstOrDefault();
                if (bg == null || bg.Name != Const.BgContainerName)
                {
                    return 0;
                }

                return 1;
            }

            if (newContainer.Name == Const.FgContainerName)
            {
                var lastNotForeground = surface.Containers.LastOrDefault(x => x.RenderingType == RenderingType.Normal);
                if (lastNotForeground == null)
                {
                    return 0;
                }

                // IndexOf plus one places the new container directly above that Normal container,
                // ahead of any non-Normal containers that follow it.
                return surface.Containers.IndexOf(lastNotForeground) + 1;
            }

            //Other container
            if (newContainer.RenderingType == RenderingType.Normal)
            {
                // Foreground is excluded so that new Normal containers are placed beneath it.
                var lastContainerWithSameRenderingType = surface.Containers.LastOrDefault(x => x.RenderingType == RenderingType.Normal && x.Name != Const.FgContainerName);
                if (lastContainerWithSameRenderingType == null)
                {
                    return 0;
                }

                return surface.Containers.IndexOf(lastContainerWithSameRenderingType) + 1;
            }

            return surface.Containers.Count;
        }

        private static SurfaceContainer CreateContainer(string containerName, bool locked)
        {
            // The second constructor argument is always false here; locking is set only through
            // the Locked property.
            var container = new SurfaceContainer(null, false)
            {
                    Name = containerName,
                    Locked = locked
                };
            return container;
        }
    }
}
