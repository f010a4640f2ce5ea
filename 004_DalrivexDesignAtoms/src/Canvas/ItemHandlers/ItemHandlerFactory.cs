/*
 * Maps each design item to the handler that draws and edits it, choosing by the item's exact
 * runtime type and passing each handler the shared services it needs. NeedLegacyHandler routes
 * text items to either the legacy or the newer text handlers, and the legacy engine can also be
 * forced by configuration or by the caller. Placeholders, groups, cliparts and layouts get
 * handlers for their nested items through recursive calls that carry the same legacy flag. Image
 * and barcode handlers receive the factory itself, and any type not listed ends in
 * NotSupportedException.
 */
using Dalrivex.DesignAtoms.ColorManagement;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Model.Math;
using Dalrivex.DesignAtoms.Services;
using Dalrivex.DesignAtoms.Services.Logger;
using Dalrivex.DesignAtoms.Storage.FileCache;
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrivex.DesignAtoms.Common.Interfaces;
using Dalrivex.DesignAtoms.Services.RemoteImageLoader;
using Dalrivex.DesignAtoms.Services.Statistics;

namespace Dalrivex.DesignAtoms.Canvas.ItemHandlers
{
    public class ItemHandlerFactory : IItemHandlerFactory
    {
        /// <summary>
        /// Services handed to the handlers created here; the session context may stay null, while
        /// the request counter never does.
        /// </summary>
        private readonly IConfiguration _configuration;
        private readonly IFileCache _fileCache;
        private readonly IColorManagement _colorManagement;
        private readonly ILogger _ccLogger;
        private readonly IImageLoader _imageLoader;
        private readonly IUnsupportedGlyphService _unsupportedGlyphService;
        private readonly IFontService _fontService;
        private readonly IFileCacheImageParamsReader _fileCacheImageParamsReader;
        private readonly ISvgReaderFactory _svgReaderFactory;
        private readonly IGmColorConverter _gmColorConverter;
        private readonly IColorPreviewService _colorPreviewService;
        private readonly IRequestCounterService _requestCounterService;
        private readonly IUserImagesProvider _userImagesProvider;
        private readonly IPublicImagesProvider _publicImagesProvider;
        private readonly ISessionContext _sessionContext;
        private readonly IRemoteImageLoader _remoteImageLoader;

        /// <summary>
        /// Same as the full constructor with no session context, so image handlers get null for it.
        /// </summary>
        public ItemHandlerFactory(IConfiguration configuration, IFileCache fileCache,
            IColorManagement colorManagement, ILogger ccLogger, IImageLoader imageLoader, IFontService fontService,
            IUnsupportedGlyphService unsupportedGlyphService, IFileCacheImageParamsReader fileCacheImageParamsReader,
            ISvgReaderFactory svgReaderFactory, IGmColorConverter gmColorConverter, IColorPreviewService colorPreviewService, 
            IPublicImagesProvider publicImagesProvider, IUserImagesProvider userImagesProvider, IRemoteImageLoader remoteImageLoader,
            IRequestCounterService requestCounterService = null)
            : this(configuration, fileCache, colorManagement, ccLogger, imageLoader, fontService, unsupportedGlyphService, fileCacheImageParamsReader, svgReaderFactory, gmColorConverter, colorPreviewService, publicImagesProvider, userImagesProvider, remoteImageLoader, requestCounterService, null)
        {
        }

        public ItemHandlerFactory(IConfiguration configuration, IFileCache fileCache,
            IColorManagement colorManagement, ILogger ccLogger, IImageLoader imageLoader, IFontService fontService,
            IUnsupportedGlyphService unsupportedGlyphService, IFileCacheImageParamsReader fileCacheImageParamsReader,
            ISvgReaderFactory svgReaderFactory, IGmColorConverter gmColorConverter, IColorPreviewService colorPreviewService, 
            IPublicImagesProvider publicImagesProvider, IUserImagesProvider userImagesProvider, IRemoteImageLoader remoteImageLoader,
            IRequestCounterService requestCounterService = null, ISessionContext sessionContext = null)
        {
            _configuration = configuration;
            _fileCache = fileCache;
            _colorManagement = colorManagement;
            _ccLogger = ccLogger;
            _imageLoader = imageLoader;
            _unsupportedGlyphService = unsupportedGlyphService;
            _fontService = fontService;
            _fileCacheImageParamsReader = fileCacheImageParamsReader;
            _svgReaderFactory = svgReaderFactory;
            _gmColorConverter = gmColorConverter;
            _colorPreviewService = colorPreviewService;
            // A missing request counter is replaced by NullRequestCounterService, so this field is
            // never null.
            _requestCounterService = requestCounterService ?? new NullRequestCounterService();
            _publicImagesProvider = publicImagesProvider;
            _userImagesProvider = userImagesProvider;
            _sessionContext = sessionContext;
            _remoteImageLoader = remoteImageLoader;
        }

        public ItemHandler CreateItemHandler(Item item)
        {
            // Public entry point: the legacy text engine is forced whenever the configuration
            // enables it.
            return CreateItemHandler(item, _configuration.LegacyTextEngineEnabled);
        }

        internal ItemHandler CreateItemHandler(Item item, bool forceLegacyTextItemHandler, IMethodMeasurer methodMeasurer)
        {
            // Attaches the measurer only to the top-level handler, and only when it is a text
            // handler; nested handlers built by the recursive calls do not get it, and a null
            // measurer leaves the handler unchanged.
            var itemHandler = CreateItemHandler(item, forceLegacyTextItemHandler);
            if (itemHandler is BaseTextItemHandler && methodMeasurer != null)
                (itemHandler as BaseTextItemHandler).MethodMeasurer = methodMeasurer;
            return itemHandler;
        }

        public ItemHandler CreateItemHandler(Item item, bool forceLegacyTextItemHandler)
        {
            // Matching uses exact type equality, so a subclass of a listed item type is not
            // matched by its base entry and can end in NotSupportedException; a null item throws
            // on GetType.
            var type = item.GetType();
            if (type == typeof(ShapeItem))
                return new ShapeItemHandler(_configuration, _fileCache, _colorManagement, _ccLogger, _gmColorConverter, item as ShapeItem);
            if (type == typeof(RectangleItem))
                return new RectangleItemHandler(_configuration, _fileCache, _colorManagement, _ccLogger, _gmColorConverter, item as RectangleItem);
            // AutoScaledTextItem is matched before the text branch, so it always gets
            // AutoScaledTextItemHandler whatever the legacy flag is.
            if (type == typeof(AutoScaledTextItem))
                return new AutoScaledTextItemHandler(_configuration, _fileCache, _colorManagement, _ccLogger, _fontService, _unsupportedGlyphService, _gmColorConverter, _colorPreviewService, item as AutoScaledTextItem);
            // Any other BaseTextItem is routed by NeedLegacyHandler; a text type not listed in the
            // chosen branch falls through to the checks below.
            if (item is BaseTextItem textItem)
            {
                if (NeedLegacyHandler(textItem, forceLegacyTextItemHandler))
                {
                    // Legacy handlers also get the unsupported-glyph and color preview services,
                    // which the newer handlers below do not take.
                    if (type == typeof(BoundedTextItem))
                        return new BoundedTextItemHandler(_configuration, _fileCache, _colorManagement, _ccLogger, _fontService, _unsupportedGlyphService, _gmColorConverter, _colorPreviewService, item as BoundedTextItem);
                    if (type == typeof(PathBoundedTextItem))
                        return new PathBoundedTextItemHandler(_configuration, _fileCache, _colorManagement, _ccLogger, _fontService, _unsupportedGlyphService, _gmColorConverter, _colorPreviewService, item as PathBoundedTextItem);
                    if (type == typeof(PlainTextItem))
                        return new PlainTextItemHandler(_configuration, _fileCache, _colorManagement, _ccLogger, _fontService, _unsupportedGlyphService, _gmColorConverter, _colorPreviewService, item as PlainTextItem);
                    if (type == typeof(CurvedTextItem))
                        return new CurvedTextItemHandler(_configuration, _fileCache, _colorManagement, _ccLogger, _fontService, _unsupportedGlyphService, _gmColorConverter, _colorPreviewService, item as CurvedTextItem);
                    if (type == typeof(ArchedTextItem))
                        return new ArchedTextItemHandler(_configuration, _fileCache, _colorManagement, _ccLogger, _fontService, _unsupportedGlyphService, _gmColorConverter, _colorPreviewService, item as ArchedTextItem);
                }
                else
                {
                    // BoundedTextItem and PathBoundedTextItem share one newer handler through the
                    // IBoundedTextItem view.
                    if (type == typeof(BoundedTextItem) || type == typeof(PathBoundedTextItem))
                        return new NewBoundedTextItemHandler(_configuration, _fileCache, _colorManagement, _ccLogger, _fontService, _gmColorConverter, item as IBoundedTextItem);
                    if (type == typeof(PlainTextItem))
                        return new NewPlainTextItemHandler(_configuration, _fileCache, _colorManagement, _ccLogger, _fontService, _gmColorConverter, item as PlainTextItem);
                    if (type == typeof(CurvedTextItem))
                        return new NewCurvedTextItemHandler(_configuration, _fileCache, _colorManagement, _ccLogger, _fontService, _gmColorConverter, item as CurvedTextItem);
                    if (type == typeof(ArchedTextItem))
                        return new NewArchedTextItemHandler(_configuration, _fileCache, _colorManagement, _ccLogger, _fontService, _gmColorConverter, item as ArchedTextItem);
                }
            }
            // Image and barcode handlers receive this factory, so they can create further handlers
            // with the same services.
            if (type == typeof(ImageItem))
                return new ImageItemHandler(_configuration, _fileCache, _colorManagement, _ccLogger, _imageLoader, this, _fontService, _svgReaderFactory, _gmColorConverter, _publicImagesProvider, _userImagesProvider, _remoteImageLoader, _sessionContext, item as ImageItem);
            if (type == typeof(BarcodeItem))
                return new BarcodeItemHandler(_configuration, _fileCache, _colorManagement, _fontService, _ccLogger, item as BarcodeItem, this, _fileCacheImageParamsReader, _svgReaderFactory, _gmColorConverter, _colorPreviewService);
            if (type == typeof(LineItem))
                return new LineItemHandler(_configuration, _fileCache, _colorManagement, _ccLogger, _gmColorConverter, item as LineItem);
            if (type == typeof(DashedLineItem))
                return new DashedLineItemHandler(_configuration, _fileCache, _colorManagement, _ccLogger, _gmColorConverter, item as DashedLineItem);
            if (type == typeof(GridItem))
                return new GridItemHandler(_configuration, _fileCache, _colorManagement, _ccLogger, _gmColorConverter, item as GridItem);
            if (type == typeof(EllipseItem))
                return new EllipseItemHandler(_configuration, _fileCache, _colorManagement, _ccLogger, _gmColorConverter, item as EllipseItem);
            if (type == typeof(PolylineItem))
                return new PolylineItemHandler(_configuration, _fileCache, _colorManagement, _ccLogger, _gmColorConverter, item as PolylineItem);
            if (type == typeof(PlaceholderItem))
            {
                // Content and frames get their own handlers by recursion with the same flag; the
                // as cast leaves an entry null when the created handler is not a
                // ContentItemHandler.
                var handler = new PlaceholderItemHandler(_configuration, _fileCache, _colorManagement, _ccLogger, _gmColorConverter, item as PlaceholderItem);
                var placeholderItem = item as PlaceholderItem;
                if (placeholderItem?.Content != null)
                    handler.Content = CreateItemHandler(placeholderItem.Content, forceLegacyTextItemHandler) as ContentItemHandler;
                if (placeholderItem?.BottomFrames != null)
                {
                    // Frame lists are built only when the item has them, so a null list on the
                    // item stays null on the handler, and frame order is kept.
                    handler.BottomFrames = new List<ContentItemHandler>();
                    foreach (var frame in placeholderItem.BottomFrames)
                        handler.BottomFrames.Add(CreateItemHandler(frame, forceLegacyTextItemHandler) as ContentItemHandler);
                }
                if (placeholderItem?.TopFrames != null)
                {
                    handler.TopFrames = new List<ContentItemHandler>();
                    foreach (var frame in placeholderItem.TopFrames)
                        handler.TopFrames.Add(CreateItemHandler(frame, forceLegacyTextItemHandler) as ContentItemHandler);
                }
                return handler;
            }
            // Child handlers are created eagerly and in order: ToList runs the recursion before
            // the handler is returned, so one nested unsupported item makes the whole call throw.
            if (type == typeof(GroupItem))
                return new GroupItemHandler(_configuration, _fileCache, _colorManagement, _ccLogger, _gmColorConverter, (GroupItem)item) { ItemHandlers = ((GroupItem)item).Items.Select(i => CreateItemHandler(i, forceLegacyTextItemHandler)).ToList() };
            if (type == typeof(ClipartItem))
                return new ClipartItemHandler(_configuration, _fileCache, _colorManagement, _ccLogger, _gmColorConverter, (ClipartItem)item) { ItemHandlers = ((ClipartItem)item).Items.Select(i => CreateItemHandler(i, forceLegacyTextItemHandler)).ToList() };
            if (type == typeof(LayoutItem))
                return new LayoutItemHandler(_configuration, _fileCache, _colorManagement, _ccLogger, _gmColorConverter, (LayoutItem)item) { ItemHandlers = ((LayoutItem)item).Items.Select(i => CreateItemHandler(i, forceLegacyTextItemHandler)).ToList() };

            // Reached for any type not matched above, including text types without a handler in
            // the chosen branch.
            throw new NotSupportedException();
        }

        /// <summary>
        /// True when a text item needs the legacy engine: forced, right-to-left characters in the
        /// text, a shadow, auto-scaling, curved text fit to its path, or bounded or path-bounded
        /// text whose FirstBaselineMinOffset is zero within float tolerance. Example: a
        /// BoundedTextItem with offset 5, no shadow and left-to-right text gets the newer handler;
        /// with offset 0 it gets the legacy one.
        /// </summary>
        private static bool NeedLegacyHandler(BaseTextItem item, bool force)
        {
            if (force)
                return true;
            if (TextUtils.ContainsRtlChars(item.Text))
                return true;
            if (item.Shadow != null)
                return true;
            if (item is AutoScaledTextItem)
                return true;
            switch (item)
            {
                // The three guarded case labels share one return, so any of these conditions
                // selects the legacy handler; items matching none of them reach false.
                case CurvedTextItem curvedItem when
                    curvedItem.FitToPath:
                case BoundedTextItem boundedItem when
                    Model.Math.Utils.EqualsOfFloatNumbers(boundedItem.FirstBaselineMinOffset, 0):
                case PathBoundedTextItem pathBoundedItem when
                    Model.Math.Utils.EqualsOfFloatNumbers(pathBoundedItem.FirstBaselineMinOffset, 0):
                    return true;
            }

            return false;
        }
    }
}
