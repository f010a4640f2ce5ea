using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Dalrivex.DesignAtoms.Canvas;
using Dalrivex.DesignAtoms.Canvas.ItemHandlers;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Exceptions;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Services;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.GraphicsMill.Codecs.Idml;
using NLog;
using IColorManagement = Dalrivex.DesignAtoms.ColorManagement.IColorManagement;
using IGmColorConverter = Dalrivex.DesignAtoms.ColorManagement.IGmColorConverter;
using ImageItem = Dalrivex.DesignAtoms.Model.Items.ImageItem;
using Item = Dalrivex.DesignAtoms.Model.Items.Item;
using Surface = Dalrivex.DesignAtoms.Model.Surface;

namespace Dalrivex.DesignAtoms.Convert.Idml
{
    /// <summary>
    /// Turns the spreads of an IDML package into the editor's surfaces, containers and items. The
    /// first page of the first spread gives the template size; a multipage package gives one
    /// surface per page. Items on non-printing layers form the background mockup.
    /// </summary>
    public class IdmlParser
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        private readonly IConfiguration _configuration;
        private readonly IFileCache _fileCache;
        private readonly IColorManagement _colorManagement;
        private readonly IFrameConfigHandler _frameConfigHandler;
        private readonly IFontService _fontService;
        private readonly IItemHandlerFactory _itemHandlerFactory;
        private readonly IImageLoader _imageLoader;
        private readonly IFontSubstitutionService _fontSubstitution;
        private readonly IFileCacheImageParamsReader _fileCacheImageParamsReader;
        private readonly IGmColorConverter _gmColorConverter;
        private readonly bool _ignoreCreateItemExceptions;
        private readonly Regex _markersRegex;

        public IdmlParser(
            IConfiguration configuration,
            IFileCache fileCache,
            IColorManagement colorManagement,
            IFrameConfigHandler frameConfigHandler,
            IFontService fontService,
            IItemHandlerFactory itemHandlerFactory,
            IImageLoader imageLoader,
            IFontSubstitutionService fontSubstitution,
            IFileCacheImageParamsReader fileCacheImageParamsReader,
            IGmColorConverter gmColorConverter,
            bool ignoreCreateItemExceptions = false)
        {
            _configuration = configuration;
            _fileCache = fileCache;
            _colorManagement = colorManagement;
            _frameConfigHandler = frameConfigHandler;
            _fontService = fontService;
            _itemHandlerFactory = itemHandlerFactory;
            _imageLoader = imageLoader;
            _fontSubstitution = fontSubstitution;
            _fileCacheImageParamsReader = fileCacheImageParamsReader;
            _gmColorConverter = gmColorConverter;
            _ignoreCreateItemExceptions = ignoreCreateItemExceptions;
            _markersRegex = FrameConfigHandler._markersRegex;
        }

        /// <summary>
        /// Size in points of the first page of the first spread. With legacy bleed parsing the
        /// bleed belongs to the design area, so the bleed box is measured instead of the trim box.
        /// </summary>
        public static SizeF GetTemplateSize(Stream stream, bool legacyBleedParsing)
        {
            using (var reader = new IdmlReader(stream))
            {
                return GetTemplateSize(reader, legacyBleedParsing);
            }
        }

        public static SizeF GetTemplateSize(IdmlReader reader, bool legacyBleedParsing)
        {
            var page = reader.Spreads.SelectMany(s => s.Pages).FirstOrDefault();
            if (page == null)
            {
                return SizeF.Empty;
            }

            return legacyBleedParsing ? page.BleedBox.Size : page.Bounds.Size;
        }

        /// <summary>
        /// Adds one surface per page of the package. Each surface is named by the callback, then by
        /// the template's names, and holds the items whose bounds meet its page, moved so that the
        /// page's top-left corner is the surface origin.
        /// </summary>
        public void FillProduct(IdmlParserContext context, Product product, MultipageTemplate template, float rasterDpi,
            Func<int, string> requestNameCallback)
        {
            var pages = context.Reader.Spreads
                .SelectMany(spread => spread.Pages.Select(page => new { Spread = spread, Page = page }))
                .ToList();

            for (int i = 0; i < pages.Count; i++)
            {
                var page = pages[i].Page;
                var pageBounds = page.Bounds;

                var surface = new Surface(pageBounds.Width, pageBounds.Height, null, null)
                {
                    Name = requestNameCallback?.Invoke(i)
                           ?? (template.Names != null && i < template.Names.Length ? template.Names[i] : null)
                           ?? string.Empty
                };
                surface.Containers.AddRange(ParserHelper.GetDefaultSurfaceContainers(template));

                var printArea = IdmlHelper.CreatePrintAreaFromPage(page);
                printArea.Bounds = new RectangleF(PointF.Empty, pageBounds.Size);
                surface.PrintAreas.Add(printArea);

                var pageItems = pages[i].Spread.Items
                    .Where(item => IsPrintable(item) && item.Bounds.IntersectsWith(pageBounds));

                MissingLinkImagesCollection missingLinkImages;
                FillContainers(context, surface, pageItems, pageBounds.Location, out missingLinkImages);

                product.Surfaces.Add(surface);
            }
        }

        /// <summary>
        /// Fills the surface's containers from every printable item of every spread. Linked images
        /// the package names but the template storage lacks are reported back by their names.
        /// </summary>
        public void FillSurfaceContainers(IdmlParserContext context, Surface surface, float rasterDpi,
            out MissingLinkImagesCollection missingLinkImages)
        {
            var items = context.Reader.Spreads.SelectMany(spread => spread.Items).Where(IsPrintable);

            FillContainers(context, surface, items, PointF.Empty, out missingLinkImages);
        }

        /// <summary>
        /// Every printable item becomes an item of one mockup container; frame markers choose no
        /// container here.
        /// </summary>
        public MockupContainer CreateMockupContainer(IdmlParserContext context)
        {
            var mockup = new MockupContainer();
            var missingLinkImages = new MissingLinkImagesCollection();

            foreach (var spreadItem in context.Reader.Spreads.SelectMany(spread => spread.Items).Where(IsPrintable))
            {
                var item = CreateItem(spreadItem, context, PointF.Empty, missingLinkImages);
                if (item != null)
                {
                    mockup.Items.Add(item);
                }
            }

            return mockup;
        }

        /// <summary>
        /// Items on visible layers that do not print are shown under the design and never printed.
        /// Returns null when the package has none.
        /// </summary>
        public MockupContainer CreateBackgroundMockupContainer(IdmlReader reader)
        {
            var items = reader.Spreads.SelectMany(spread => spread.Items)
                .Where(item => item.Layer != null && item.Layer.Visible && !item.Layer.Printable)
                .ToList();

            if (!items.Any())
            {
                return null;
            }

            var mockup = new MockupContainer();
            var missingLinkImages = new MissingLinkImagesCollection();
            foreach (var spreadItem in items)
            {
                var item = CreateItem(spreadItem, null, PointF.Empty, missingLinkImages);
                if (item != null)
                {
                    mockup.Items.Add(item);
                }
            }

            return mockup;
        }

        private static bool IsPrintable(SpreadItem item)
        {
            return item.Layer == null || (item.Layer.Visible && item.Layer.Printable);
        }

        private void FillContainers(IdmlParserContext context, Surface surface, IEnumerable<SpreadItem> spreadItems,
            PointF origin, out MissingLinkImagesCollection missingLinkImages)
        {
            missingLinkImages = new MissingLinkImagesCollection();
            var templateParserExceptions = new List<Exception>();

            foreach (var spreadItem in spreadItems)
            {
                try
                {
                    var frameConfig = _frameConfigHandler.GetConfig(spreadItem);
                    var container = ParserHelper.GetContainer(surface, frameConfig);

                    // The first region marker sets the main container's region; the frame itself
                    // becomes no item.
                    if (container == surface.MainContainer && frameConfig.Region == true)
                    {
                        if (!container.Region.HasValue)
                        {
                            container.Region = Offset(spreadItem.Bounds, origin);
                        }

                        continue;
                    }

                    var item = CreateItem(spreadItem, context, origin, missingLinkImages, frameConfig);
                    if (item == null)
                    {
                        continue;
                    }

                    if (item is Item modelItem)
                    {
                        ParserHelper.ApplyViolationSettings(modelItem, surface.PrintAreas, _itemHandlerFactory, frameConfig.ViolationSettings);
                    }

                    container?.Items.Add(item);
                }
                catch (Exception exc)
                {
                    _logger.ErrorExt(exc, $"Fail to parse idml item \"{spreadItem.Name}\".");

                    if (!_ignoreCreateItemExceptions)
                    {
                        templateParserExceptions.Add(new TemplateParserFrameException(spreadItem.Name, exc));
                    }
                }
            }

            if (!_ignoreCreateItemExceptions)
            {
                if (!_configuration.FontSubstitutionEnabled && context != null && context.MissingFontsCollection.Any())
                {
                    templateParserExceptions.Add(new MissingFontException { MissingFonts = context.MissingFontsCollection });
                }

                if (templateParserExceptions.Any())
                {
                    throw new TemplateParserException(templateParserExceptions);
                }
            }
        }

        private BaseItem CreateItem(SpreadItem spreadItem, IdmlParserContext context, PointF origin,
            MissingLinkImagesCollection missingLinkImages, IIdmlFrameConfig frameConfig = null)
        {
            frameConfig = frameConfig ?? _frameConfigHandler.GetConfig(spreadItem);
            Item item;

            var textFrame = spreadItem as TextFrame;
            var graphicItem = spreadItem as GraphicItem;

            if (textFrame != null && textFrame.Story != null)
            {
                item = CreateTextItem(textFrame, context, frameConfig, origin);
            }
            else if (frameConfig.Placeholder == true || ParserHelper.GetPlaceholderType(frameConfig).HasValue)
            {
                item = CreatePlaceholderItem(spreadItem, context, origin, missingLinkImages);
            }
            else if (graphicItem != null)
            {
                item = CreateImageItem(graphicItem, context, Offset(graphicItem.Bounds, origin), missingLinkImages);
            }
            else if (spreadItem.Items.Any())
            {
                var children = spreadItem.Items
                    .Select(child => CreateItem(child, context, origin, missingLinkImages))
                    .OfType<Item>()
                    .ToList();
                item = new GroupItem(children);
            }
            else
            {
                item = CreateShapeItem(spreadItem, origin);
            }

            if (item == null)
            {
                return null;
            }

            ParserHelper.ApplyManipulationPermissions(item, frameConfig);

            if (item is PlaceholderItem placeholder)
            {
                placeholder.IsCoverMode = ParserHelper.GetIsCoverMode(_configuration, frameConfig);
            }

            if (item is BaseTextItem textItem)
            {
                ParserHelper.ParseInStringPlaceholders(textItem);
            }

            if (string.IsNullOrEmpty(item.Name))
            {
                var name = spreadItem.Name ?? "";
                item.Name = (_markersRegex?.Replace(name, "") ?? name).Trim();
            }

            (frameConfig as TemplateConfig.FrameConfig)?.ApplyTo(item);

            return item;
        }

        private BaseTextItem CreateTextItem(TextFrame textFrame, IdmlParserContext context, IIdmlFrameConfig frameConfig, PointF origin)
        {
            var story = textFrame.Story;

            var item = new BoundedTextItem
            {
                TextRectangle = Offset(textFrame.Bounds, origin),
                Opacity = textFrame.Opacity
            };

            var textAndPalette = TextStoryParser.GetFormattedTextAndPalette(story);
            item.Text = textAndPalette.Item1;
            item.ColorPalette = textAndPalette.Item2;

            var font = TextStoryParser.GetFontSettings(story, _fontService);
            if (font != null)
            {
                item.Font = font;
            }

            var color = TextStoryParser.GetColor(story);
            if (color != null)
            {
                item.Color = _gmColorConverter.FromGmColor(color);
            }

            item.Underline = TextStoryParser.GetUnderline(story) ?? item.Underline;
            item.Tracking = TextStoryParser.GetTracking(story) ?? item.Tracking;
            item.Leading = TextStoryParser.GetLeading(story) ?? item.Leading;
            item.BaselineShift = TextStoryParser.GetBaselineShift(story) ?? item.BaselineShift;
            item.HorizontalScale = TextStoryParser.GetHorizontalScale(story) ?? item.HorizontalScale;
            item.VerticalScale = TextStoryParser.GetVerticalScale(story) ?? item.VerticalScale;
            item.OriginalHorizontalScale = item.HorizontalScale;
            item.OriginalVerticalScale = item.VerticalScale;
            item.Stroke = TextStoryParser.GetStrokeSettings(story, _gmColorConverter) ?? item.Stroke;
            item.OverprintText = TextStoryParser.GetTextOverprint(story);
            item.ParagraphSettings = TextStoryParser.GetParagraphSettings(story, item.ParagraphSettings);
            if (item.ParagraphSettings != null)
            {
                item.Alignment = item.ParagraphSettings.Justification;
            }

            if (context != null)
            {
                context.AddMissingFonts(_fontSubstitution.SubstituteFonts(item));
            }

            ParserHelper.ApplyRichTextModeFromIdml(item, frameConfig, story);

            return item;
        }

        /// <summary>
        /// A linked image is read from the template storage and loaded into the file cache. A link
        /// that cannot be found gives no item and is added to the missing links by its file name.
        /// </summary>
        private ImageItem CreateImageItem(GraphicItem graphicItem, IdmlParserContext context, RectangleF bounds,
            MissingLinkImagesCollection missingLinkImages)
        {
            var fileName = graphicItem.GetFileName();
            var stream = fileName != null ? context?.FindLinkedImage(fileName) : null;
            if (stream == null)
            {
                if (fileName != null && !missingLinkImages.Contains(fileName))
                {
                    missingLinkImages.Add(fileName);
                }

                return null;
            }

            var item = new ImageItem
            {
                SourceRectangle = bounds,
                Opacity = graphicItem.Opacity
            };

            using (stream)
            {
                _imageLoader.LoadImage(item, stream, false, false, false);
            }

            return item;
        }

        private PlaceholderItem CreatePlaceholderItem(SpreadItem spreadItem, IdmlParserContext context, PointF origin,
            MissingLinkImagesCollection missingLinkImages)
        {
            var bounds = Offset(spreadItem.Bounds, origin);
            var graphicItem = spreadItem as GraphicItem ?? spreadItem.Items.OfType<GraphicItem>().FirstOrDefault();

            ContentItem content = graphicItem != null
                ? CreateImageItem(graphicItem, context, Offset(graphicItem.Bounds, origin), missingLinkImages)
                : null;

            return new PlaceholderItem(content, bounds);
        }

        private ShapeItem CreateShapeItem(SpreadItem spreadItem, PointF origin)
        {
            if (spreadItem.Path == null)
            {
                return null;
            }

            var path = spreadItem.Path.ToModel();
            path.Translate(-origin.X, -origin.Y);

            var item = new ShapeItem(path)
            {
                BorderWidth = spreadItem.StrokeWidth,
                Opacity = spreadItem.Opacity
            };

            if (spreadItem.FillColor != null)
            {
                item.FillColor = _gmColorConverter.FromGmColor(spreadItem.FillColor);
            }

            if (spreadItem.StrokeColor != null)
            {
                item.BorderColor = _gmColorConverter.FromGmColor(spreadItem.StrokeColor);
            }

            return item;
        }

        private static RectangleF Offset(RectangleF bounds, PointF origin)
        {
            return new RectangleF(bounds.X - origin.X, bounds.Y - origin.Y, bounds.Width, bounds.Height);
        }
    }
}
