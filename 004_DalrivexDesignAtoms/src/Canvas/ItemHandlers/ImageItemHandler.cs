/*
 * Renders and sizes image items on the canvas on top of a content-item handler base. The handler
 * resolves the item's source into an id, an availability check and a read stream. The source can
 * be a file-cache storage id, a remote URL, a public-library path or a per-user path. While the
 * base builds a rendering pipeline, the effect and overlay overrides here turn the item's
 * ImageEffect and OverlayEffect into Graphics Mill transforms and color conversions. Sizing
 * methods read the source dimensions from the image loader so that the aspect ratio holds when
 * only width or height is set. Static helpers build effect, overlay and alpha-mask transforms that
 * can be used without a handler instance.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;
using Dalrivex.DesignAtoms.Canvas;
using Dalrivex.DesignAtoms.ColorManagement;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.Common.ExternalConverter;
using Dalrivex.DesignAtoms.Common.Interfaces;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.GmConverters;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Model.Color;
using Dalrivex.DesignAtoms.Model.Configuration;
using Dalrivex.DesignAtoms.Model.Effects;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Model.Math;
using Dalrivex.DesignAtoms.Services;
using Dalrivex.DesignAtoms.Services.Logger;
using Dalrivex.DesignAtoms.Services.RemoteImageLoader;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.Transforms;

namespace Dalrivex.DesignAtoms.Canvas.ItemHandlers
{
    using System.Collections.Generic;
    using System.IO;
    using Dalrivex.DesignAtoms.Canvas.Effects;
    using static Dalrivex.DesignAtoms.Canvas.ImageLoader;

    using Bitmap = Dalrivex.GraphicsMill.Bitmap;
    using BlendMode = Dalrivex.GraphicsMill.Transforms.BlendMode;
    using CmykColor = Dalrivex.DesignAtoms.Model.Color.CmykColor;
    using ColorConverter = Dalrivex.GraphicsMill.Transforms.ColorConverter;
    using ColorSpace = Dalrivex.DesignAtoms.Model.Color.ColorSpace;
    using CompressionType = Dalrivex.DesignAtoms.Configuration.RenderingConfig.CompressionType;
    using GmColor = Dalrivex.GraphicsMill.Color;
    using Graphics = Dalrivex.GraphicsMill.AdvancedDrawing.Graphics;
    using IO = System.IO;
    using PixelFormat = Dalrivex.DesignAtoms.Model.Color.PixelFormat;
    using PointF = Dalrivex.DesignAtoms.Model.Math.PointF;
    using RgbColor = Dalrivex.DesignAtoms.Model.Color.RgbColor;
    using Size = System.Drawing.Size;
    using Transform = Dalrivex.GraphicsMill.Transforms.Transform;
    using IColorManagement = Dalrivex.DesignAtoms.ColorManagement.IColorManagement;
    using IGmColorConverter = Dalrivex.DesignAtoms.ColorManagement.IGmColorConverter;

    public class ImageItemHandler : ContentItemHandler, IPipelineExtender
    {
        private readonly IImageLoader _imageLoader;
        private readonly IPublicImagesProvider _publicImagesProvider;
        private readonly IUserImagesProvider _userImagesProvider;
        private readonly IRemoteImageLoader _remoteImageLoader;
        private readonly ISessionContext _sessionContext;
        private string _remoteUrl;
        private string _sourceFileId;
        /// <summary>
        /// Backing field for TakeIntoAccountImageDpi. Its initializer of true is overwritten with
        /// false by the constructor, so every handler built through that constructor starts with
        /// false until internal code sets it.
        /// </summary>
        private bool _takeIntoAccountImageDpi = true;

        /// <summary>
        /// Keeps the loaders and providers that resolve each source type, and hands the item and
        /// its SourceRectangle to the base.
        /// </summary>
        public ImageItemHandler(IConfiguration configuration,
                                IFileCache fileCache,
                                IColorManagement colorManagement,
                                ILogger ccLogger,
                                IImageLoader imageLoader,
                                IItemHandlerFactory itemHandlerFactory,
                                IFontService fontService,
                                ISvgReaderFactory svgReaderFactory,
                                IGmColorConverter gmColorConverter,
                                IPublicImagesProvider publicImagesProvider,
                                IUserImagesProvider userImagesProvider,
                                IRemoteImageLoader remoteImageLoader,
                                ISessionContext sessionContext,
                                ImageItem item) : base(configuration, fileCache, colorManagement, ccLogger, itemHandlerFactory,
                                                       fontService, svgReaderFactory, gmColorConverter, item, item.SourceRectangle)
        {
            _imageLoader = imageLoader;

            _publicImagesProvider = publicImagesProvider;
            _userImagesProvider = userImagesProvider;
            _remoteImageLoader = remoteImageLoader;
            _sessionContext = sessionContext;

            // Both flags start false on every new handler; code that wants image download or
            // DPI-aware sizing must set them after construction.
            NeedToDownloadImage = false;
            TakeIntoAccountImageDpi = false;
        }

        /// <summary>
        /// Hides the base Item with a typed view. The 'as' cast yields null if the base item is not
        /// an ImageItem, and the members below dereference it without a check.
        /// </summary>
        public new ImageItem Item { get { return base.Item as ImageItem; } }

        public bool TakeIntoAccountImageDpi
        {
            get => _takeIntoAccountImageDpi;
            internal set => _takeIntoAccountImageDpi = value;
        }

        public bool NeedToDownloadImage { get; set; }

        internal float SourceImageHorizontalResolution { get; set; }

        internal float SourceImageVerticalResolution { get; set; }

        public int SourcePageIndex
        {
            get
            {
                // Reports -1 when the item has no Source object, so "no source" can be told apart
                // from page 0.
                return Item.Source?.PageIndex ?? -1;
            }

            set
            {
                // Unlike the getter, this has no null guard: setting a page index on an item whose
                // Source is null throws NullReferenceException.
                Item.Source.PageIndex = value;
            }
        }

        /// <summary>
        /// Passes straight through to the item, so a change made here is what the effect hooks
        /// below read when the pipeline is built.
        /// </summary>
        public ImageEffect Effect
        {
            get
            {
                return Item.Effect;
            }

            set
            {
                Item.Effect = value;
            }
        }

        /// <summary>
        /// Contains TRUE, if image is vector.
        /// </summary>
        public bool IsVector
        {
            get
            {
                // A null extended source and an unset IsVector both fall through to false, so
                // vector status counts as raster whenever it is unknown.
                var extendedImageSource = GetExtendedImageSource(Item.Source);
                if (extendedImageSource != null)
                {
                    if (extendedImageSource.IsVector.HasValue)
                    {
                        return extendedImageSource.IsVector.Value;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Builds a string key per source type. Public and user paths get different prefixes, so
        /// the same Path "a.png" becomes "public:a.png" or "user:a.png" and the two never share an
        /// id. A None source yields null.
        /// </summary>
        protected override string GetObjectId()
        {
            if (Item.Source.Type == ImageItem.ImageSource.SourceType.None)
            {
                return null;
            }

            if (Item.Source.Type == ImageItem.ImageSource.SourceType.StorageId)
            {
                return Item.Source.StorageId;
            }

            if (Item.Source.Type == ImageItem.ImageSource.SourceType.Url)
            {
                return Item.Source.Url.ToString();
            }

            if (Item.Source.Type == ImageItem.ImageSource.SourceType.PublicImage)
            {
                return "public:" + Item.Source.Path;
            }

            if (Item.Source.Type == ImageItem.ImageSource.SourceType.UserImage)
            {
                return "user:" + Item.Source.Path;
            }

            // Any source type not matched above ends here with the NotImplementedException built
            // by the helper at the bottom of the class.
            throw CreateUnexpectedSourceTypeException(Item.Source.Type);
        }

        /// <summary>
        /// Uses the same dispatch as GetObjectId. Storage ids are checked in the file cache without
        /// awaiting, URLs and public paths through their async services, and user paths for the
        /// current session's user.
        /// </summary>
        protected override async Task<bool> IsImageAvailableAsync()
        {
            if (Item.Source.Type == ImageItem.ImageSource.SourceType.None)
            {
                return false;
            }

            if (Item.Source.Type == ImageItem.ImageSource.SourceType.StorageId)
            {
                return _fileCache.FileExists(Item.Source.StorageId);
            }

            if (Item.Source.Type == ImageItem.ImageSource.SourceType.Url)
            {
                return await _remoteImageLoader.IsExistsAsync(Item.Source.Url).ConfigureAwait(false);
            }

            if (Item.Source.Type == ImageItem.ImageSource.SourceType.PublicImage)
            {
                return await _publicImagesProvider.IsExists(Item.Source.Path).ConfigureAwait(false);
            }

            if (Item.Source.Type == ImageItem.ImageSource.SourceType.UserImage)
            {
                // The user id comes from the session, so one Path can resolve to different images
                // for different users.
                var userId = _sessionContext.GetUserId();
                return await _userImagesProvider.IsExists(Item.Source.Path, userId).ConfigureAwait(false);
            }

            throw CreateUnexpectedSourceTypeException(Item.Source.Type);
        }

        /// <summary>
        /// Returns an open stream for the source, or null for a None source. The dpi, preview and
        /// color arguments play no part in choosing the stream.
        /// </summary>
        protected override async Task<Stream> GetImageStreamAsync(float dpi, bool isPreview,
                                                                  IColorProfilesProvider profilesProvider,
                                                                  IRenderingColorSettings colorSettings)
        {
            if (Item.Source.Type == ImageItem.ImageSource.SourceType.None)
            {
                return null;
            }

            if (Item.Source.Type == ImageItem.ImageSource.SourceType.StorageId)
            {
                return _fileCache.GetReadStream(Item.Source.StorageId, false);
            }

            if (Item.Source.Type == ImageItem.ImageSource.SourceType.Url)
            {
                // A URL is first downloaded into the file cache, and the stream is then opened on
                // the cache entry named by the returned id, so the caller reads a local copy.
                var cacheFileId = await _remoteImageLoader.DownloadImageToCacheAsync(Item.Source.Url).ConfigureAwait(false);
                return _fileCache.GetReadStream(cacheFileId, false);
            }

            if (Item.Source.Type == ImageItem.ImageSource.SourceType.PublicImage)
            {
                return await _publicImagesProvider.GetStream(Item.Source.Path).ConfigureAwait(false);
            }

            if (Item.Source.Type == ImageItem.ImageSource.SourceType.UserImage)
            {
                var userId = _sessionContext.GetUserId();
                return await _userImagesProvider.GetStream(Item.Source.Path, userId).ConfigureAwait(false);
            }

            throw CreateUnexpectedSourceTypeException(Item.Source.Type);
        }

        private ImageLoader.ExtendedImageSource GetExtendedImageSource(ImageItem.ImageSource itemSource)
        {
            return _imageLoader.GetExtendedImageSource(itemSource);
        }

        /// <summary>
        /// The name returned by GetItemHandlerDataType below matches the ImageHandlerData class
        /// created here.
        /// </summary>
        public override ItemHandlerData GetItemHandlerData()
        {
            return new ImageHandlerData(this);
        }

        public override string GetItemHandlerDataType()
        {
            return "ImageHandlerData";
        }

        /// <summary>
        /// The base sees the source page index, so an item without a source reports -1.
        /// </summary>
        protected override int PageIndex { get { return SourcePageIndex; } }

        protected override bool IsUpscaleRequired(bool isSingleColorTargetContainer, IImageParams sourceElement, float dpiX, float dpiY)
        {
            // Upscaling is requested when either the base logic asks for it or EffectsHandler says
            // the current Effect needs it.
            return base.IsUpscaleRequired(isSingleColorTargetContainer, sourceElement, dpiX, dpiY)
                   || EffectsHandler.IsUpscaleRequired(Effect);
        }

        protected override Pipeline AddImageEffectToPipeline(IConfiguration configuration, IImageParams source,
                                                             Pipeline pipeline,
                                                             PixelFormat colorizeDestPixelFormat,
                                                             IRenderingColorSettings colorSettings,
                                                             IColorProfilesProvider profilesProvider,
                                                             IList<IDisposable> deps)
        {
            // The colorize color passed in is the fill color. A null result, which
            // GetEffectPipelineElement gives for any effect without a case, leaves the pipeline
            // unchanged.
            var effectElements = GetEffectPipelineElement(_configuration, Effect, source, pipeline, _colorManagement,
                                                          colorSettings, _gmColorConverter,
                                                          GetFillColor(profilesProvider),
                                                          colorizeDestPixelFormat, deps);

            if (effectElements != null)
            {
                // HACK:
                // GM crashes if colorizing is enabled and at the end of pipeline
                // the pixelformat ARGB -> ARGB transform is executing.

                // The same situation (GM crash) on Filter Transform (FilterMatrix = Zero);

                if (Effect == ImageEffect.Colorize)
                {
                    // The pipeline built so far is wrapped and handed to deps for later disposal,
                    // and the effect elements start a fresh pipeline. Callers must therefore carry
                    // on with the returned pipeline, not the one they passed in.
                    deps.Add(new DisposablePipeline(pipeline));
                    pipeline = new Pipeline();
                }

                foreach (var element in effectElements)
                {
                    pipeline.Add(element);
                }
            }

            return pipeline;
        }

        protected override void AddOverlayEffectToPipeline(IImageParams reader, Pipeline pipeline,
                                                           IRenderingColorSettings colorSettings,
                                                           PixelFormat destinationPixelFormat,
                                                           IColorProfilesProvider profilesProvider)
        {
            // With no overlay object or no overlay color nothing is appended, not even the final
            // conversion to the destination format.
            if (Item.OverlayEffect?.Color == null)
            {
                return;
            }

            var effects = GetOverlayEffect(Item.OverlayEffect, reader, pipeline, _colorManagement, colorSettings, profilesProvider,
                                           _configuration, _gmColorConverter);
            foreach (var element in effects)
            {
                pipeline.Add(element);
            }

            // After the overlay the pipeline may end in another format, such as the ARGB or ACMYK
            // produced by the pre-conversion in GetOverlayEffect. The last format and profile are
            // therefore read again before converting.
            var sourcePixelFormat = pipeline.GetLastPixelFormat(reader, out var sourceProfile).ToModel();

            // The destination profile is picked for the destination pixel format's color space.
            // GetColorConverter may return null, in which case no conversion is appended.
            var gmColorSettings = colorSettings.WithDestination(_colorManagement.GetProfileOrDefault(destinationPixelFormat.GetColorSpace(), colorSettings.SourceProfiles));
            var colorConverter = _colorManagement.GetColorConverter(sourcePixelFormat, sourceProfile, gmColorSettings, destinationPixelFormat, null);
            colorConverter?.AddTo(pipeline);
        }

        protected internal override GmColor GetDrawingFillColor(PixelFormat destinationPixelFormat, IColorProfilesProvider profilesProvider)
        {
            // Colorize draws onto a transparent fill in the destination format; every other effect
            // uses the base fill color.
            if (Effect == ImageEffect.Colorize)
            {
                return _colorManagement.GetTransparentColor(destinationPixelFormat);
            }

            return base.GetDrawingFillColor(destinationPixelFormat, profilesProvider);
        }

        protected override void DrawContent(RenderingContext renderingContext,
                                            Graphics graphics, IImageParams destImageParams,
                                            IRenderingColorSettings colorSettings, IColorProfilesProvider profilesProvider,
                                            bool rasterizeVectorLayers, CompressionType? pdfCompression,
                                            bool isPreview, bool isSingleColorTargetContainer, bool isPdfRenderDeviceProfileEnabled,
                                            ImageEffect effect)
        {
            // If the availability check reports the image missing, nothing is drawn and no trace
            // entries are written.
            if (!IsImageAvailable())
            {
                return;
            }

            _logger.TraceExt($"[{Item.Id}#{Item.Name}] begin");
            // The item's own Effect goes to the base in place of the effect argument, so the drawn
            // effect always follows the item.
            base.DrawContent(renderingContext, graphics, destImageParams, colorSettings, profilesProvider, rasterizeVectorLayers, pdfCompression,
                             isPreview, isSingleColorTargetContainer, isPdfRenderDeviceProfileEnabled, Item.Effect);
            _logger.TraceExt($"[{Item.Id}#{Item.Name}] end");
        }

        protected override bool NeedRasterizeVectorContent()
        {
            // Colorize and any non-empty overlay are both applied as raster pipeline transforms,
            // so in either case vector content must be rasterized first.
            if (Effect == ImageEffect.Colorize)
            {
                return true;
            }

            return Item.OverlayEffect != null && !Item.OverlayEffect.IsEmpty();
        }

        /// <summary>
        /// Constant true: this handler always accepts extra pipeline elements.
        /// </summary>
        public bool CanExtendPipeline { get { return true; } }

        protected internal override Transform GetImageCombiner(IImageParams destImageParams,
                                                               IRenderingColorSettings colorSettings,
                                                               IColorProfilesProvider profilesProvider,
                                                               float scale, IEnumerable<IDisposable> deps,
                                                               ScaleAlpha alpha,
                                                               PointF offset,
                                                               bool isPreview, bool isSingleColorTargetContainer = false)
        {
            // A missing image gives no combiner; callers get null rather than an exception.
            if (!IsImageAvailable())
            {
                return null;
            }

            return base.GetImageCombiner(destImageParams, colorSettings, profilesProvider, scale, deps,
                                         alpha, offset, isPreview, isSingleColorTargetContainer);
        }

        public static IEnumerable<PipelineElement> GetOverlayEffect(OverlayEffect overlayEffect,
                                                                    IImageParams source,
                                                                    Pipeline currentPipeline,
                                                                    IColorManagement colorManagement,
                                                                    IRenderingColorSettings colorSettings,
                                                                    IColorProfilesProvider profilesProvider,
                                                                    IConfiguration conf, IGmColorConverter gmColorConverter)
        {
            // Builds an optional pre-conversion that gives the source a matching color space with
            // alpha, followed by one ColorOverlay in the overlay color at the effect's opacity.
            const float MaxOpacity = 255.0f;
            List<PipelineElement> newTransformations = new List<PipelineElement>();
            var sourcePixelFormat = currentPipeline.GetLastPixelFormat(source, out var sourceProfile).ToModel();

            IColorConverter preColorConverter = null;
            GmColor color = null;

            // Opacity is a 0..1 fraction scaled to a byte; 0.5 gives 127.5, which Math.Round
            // rounds to even, 128. A value that rounds outside 0..255, such as 1.01 giving 258,
            // makes Convert.ToByte throw OverflowException.
            byte opacity = System.Convert.ToByte(Math.Round(MaxOpacity * (overlayEffect.Opacity ?? conf.DefaultColorOverlayOpacity)));
            // Only RgbColor and CmykColor are handled. Any other color type leaves both color and
            // the pre-converter null, so the method returns an empty list.
            switch (overlayEffect.Color)
            {
                case RgbColor rgbColor:
                    // The model color is converted through the color profiles to a Graphics Mill
                    // color, then rebuilt with the computed opacity as its alpha.
                    var overlayColorRgb = (GraphicsMill.RgbColor)gmColorConverter.ToGmColor(overlayEffect.Color, profilesProvider);
                    color = new GraphicsMill.RgbColor(overlayColorRgb.R, overlayColorRgb.G, overlayColorRgb.B, opacity);

                    // colorize color can have RGB color space but white image is CMYK with transparent value in some areas
                    // we need to convert with alpha to avoid exception in SetAlpha transformation
                    if (!sourcePixelFormat.IsRgb() || !sourcePixelFormat.HasAlpha())
                    {
                        // The destination profile becomes an RGB one and the converter targets
                        // 32bpp ARGB, so the overlay receives an RGB source that carries alpha.
                        colorSettings = colorSettings.WithDestination(colorManagement.GetProfileOrDefault(ColorSpace.Rgb, colorSettings.SourceProfiles));
                        preColorConverter = colorManagement.GetColorConverter(sourcePixelFormat, sourceProfile, colorSettings, PixelFormat.Format32bppArgb, null);
                    }
                    break;

                case CmykColor cmykColor:
                    var overlayColorCmyk = (GraphicsMill.CmykColor)gmColorConverter.ToGmColor(overlayEffect.Color, profilesProvider);
                    color = new GraphicsMill.CmykColor(overlayColorCmyk.C, overlayColorCmyk.M, overlayColorCmyk.Y, overlayColorCmyk.K, opacity);

                    // colorize color can have RGB color space but white image is CMYK with transparent value in some areas
                    // we need to convert with alpha to avoid exception in SetAlpha transformation
                    if (!sourcePixelFormat.IsCmyk() || !sourcePixelFormat.HasAlpha())
                    {
                        // CMYK counterpart of the RGB branch: a CMYK destination profile and a
                        // 40bpp ACMYK target.
                        colorSettings = colorSettings.WithDestination(colorManagement.GetProfileOrDefault(ColorSpace.Cmyk, colorSettings.SourceProfiles));
                        preColorConverter = colorManagement.GetColorConverter(sourcePixelFormat, sourceProfile, colorSettings, PixelFormat.Format40bppAcmyk, null);
                    }

                    break;
            }

            if (preColorConverter != null)
            {
                preColorConverter.AddTo(newTransformations);
            }

            // When the effect sets no blend mode, the configured default is used.
            var blendMode = overlayEffect.BlendMode ?? conf.DefaultColorOverlayBlendMode;

            if (color != null)
            {
                var transformation = new ColorOverlay(color, blendMode.ToGm());
                newTransformations.Add(transformation);
            }

            return newTransformations;
        }

        internal static IEnumerable<PipelineElement>          GetEffectPipelineElement(IConfiguration configuration,
                                                                                    ImageEffect effect, IImageParams source,
                                                                                    Pipeline currentPipeline,
                                                                                    IColorManagement colorManagement,
                                                                                    IRenderingColorSettings colorSettings,
                                                                                    IGmColorConverter gmColorConverter,
                                                                                    GmColor colorizeColor, PixelFormat colorizeDestPixelFormat,
                                                                                    IList<IDisposable> deps)
        {
            // Returns null for any effect without a case; AddImageEffectToPipeline treats null as
            // "no effect".
            switch (effect)
            {
                case ImageEffect.BlackAndWhite:
                case ImageEffect.BlackAndWhiteWithColorDataset:

                    // Both black-and-white variants share one builder; only
                    // BlackAndWhiteWithColorDataset asks for the contone result.
                    var contone = effect == ImageEffect.BlackAndWhiteWithColorDataset;
                    return EffectsHandler.GetPipelineElementsBlackAndWhite(configuration, source, currentPipeline, contone);
                case ImageEffect.MirrorHorizontal:
                    // Each mirror effect becomes a single Flip transform with no color conversion.
                    return new List<PipelineElement> {new Flip(FlipType.Vertical)};
                case ImageEffect.MirrorVertical:
                    return new List<PipelineElement> {new Flip(FlipType.Horizontal)};
                case ImageEffect.Colorize:

                    // The colorize color arrives as a Graphics Mill color and is turned back into
                    // a model color for ColorizeEffect. Profiles are preloaded from that same
                    // color, and deps collects disposables created along the way.
                    return EffectsHandler.GetPipelineElements(new ColorizeEffect(gmColorConverter.FromGmColor(colorizeColor), colorizeDestPixelFormat),
                                                              currentPipeline, colorManagement, colorSettings.SourceProfiles,
                                                              colorSettings.TargetDeviceProfile, gmColorConverter,
                                                              ColorProfilesPreloader.From(colorizeColor), deps);

                case ImageEffect.SingleColor:

                    // SingleColor reuses the filters effect: a sepia color-matrix filter with
                    // Grayscale switched on.
                    return EffectsHandler.GetPipelineElements(new FiltersEffect(SepiaAlgorithm.ColorMatrix) {Grayscale = true},
                                                              source, currentPipeline, colorManagement, colorSettings);

                default:
                    return null;
            }
        }

        /// <summary>
        /// Determines whether the vector content is supported for the specified file format.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        /// <param name="fileFormat">The file format.</param>
        /// <param name="externalConverter">The external converter.</param>
        /// <returns>
        /// The true if vector content is supported otherwise - false.
        /// </returns>
        public static bool VectorContentSupported(
                IConfiguration configuration,
                FileFormat fileFormat,
                IExternalConverter externalConverter = null)
        {
            // Pdf and Svg always report true. Eps depends on an external converter accepting
            // "eps", and every other format reports false.
            switch (fileFormat)
            {
                case FileFormat.Pdf:
                case FileFormat.Svg:
                    return true;
                case FileFormat.Eps:
                    // When no converter is passed in, a new ExternalConverter is built from the
                    // configuration just for this check.
                    return (externalConverter ?? new ExternalConverter(configuration)).CanConvertFormat("eps");
                default:
                    return false;
            }
        }

        /// <summary>
        /// Gets the Alpha mask pipelines.
        /// </summary>
        /// <param name="bitmap">The bitmap.</param>
        /// <param name="size">The size of the mask.</param>
        /// <returns>
        /// Returns the PipelineElements collection.
        /// </returns>
        public static IEnumerable<PipelineElement> GetAlphaMaskPipelines(Bitmap bitmap, Size size)
        {
            // Builds a grayscale mask from the bitmap's content, then returns transforms that
            // apply that mask as the alpha channel.
            List<PipelineElement> transforms = new List<PipelineElement>();
            Bitmap bitmap1 = new Bitmap();
            var bitmapPixelFormat = bitmap.PixelFormat.ToModel();
            Pipeline pipeline = null;
            try
            {
                // Any alpha is flattened onto white, then thresholded to 1bpp with no dithering
                // and inverted. The result goes back to 8bpp grayscale and is resized into
                // bitmap1. A black pixel ends near 255 in the mask, and a white or transparent one
                // near 0.
                Pipeline pipeline1 = new Pipeline
                                     {
                                         bitmap,

                                         new ColorConverter(GraphicsMill.PixelFormat.DiscardAlpha(bitmapPixelFormat.ToGm()))
                                         {
                                             BackgroundColor = GraphicsMill.RgbColor.White
                                         },
                                         new ColorConverter(GraphicsMill.PixelFormat.Format1bppIndexed)
                                         {
                                             DitheringIntensity = 0,
                                             Dithering = DitheringType.None
                                         },
                                         new Invert(),
                                         new ColorConverter(GraphicsMill.PixelFormat.Format8bppGrayscale)
                                         {
                                             DitheringIntensity = 0
                                         },
                                         new GraphicsMill.Transforms.Resize(size),
                                         bitmap1
                                     };

                pipeline = pipeline1;
                pipeline.Run();
            }
            finally
            {
                // The source bitmap and bitmap1 are removed before DisposeAllElements, so only the
                // intermediate transforms are disposed. The caller keeps its bitmap, and bitmap1
                // lives on as the alpha source.
                pipeline?.Remove(bitmap);
                pipeline?.Remove(bitmap1);
                pipeline?.DisposeAllElements();
            }


            // When the bitmap lacks alpha, a converter that adds it is placed first, so SetAlpha
            // works on a format with an alpha channel.
            if (!bitmapPixelFormat.HasAlpha())
            {
                transforms.Add(new ColorConverter(bitmapPixelFormat.AddAlpha().ToGm()));
            }

            // AutoDisposeAlphaSource hands bitmap1's lifetime to the SetAlpha transform; nothing
            // else here keeps a reference to it.
            transforms.Add(new SetAlpha(bitmap1)
                           {
                               AutoDisposeAlphaSource = true
                           });

            return transforms;
        }

        public override void UpdateRectangle(bool keepLocation, PlaceholderItem.ResizeMode resizeMode,
                                             PlaceholderItem parentPlaceholder, float? sourceWidth = null,
                                             float? sourceHeight = null, float? dpiX = null, float? dpiY = null)
        {
            // The sizing arguments passed in are replaced by the loader's source width, height and
            // DPI, so the base always resizes from the loaded source's dimensions.
            var extendedImageSource = _imageLoader.GetExtendedImageSource(Item.Source);

            base.UpdateRectangle(keepLocation, resizeMode, parentPlaceholder,
                                 sourceWidth: extendedImageSource.Width, sourceHeight: extendedImageSource.Height,
                                 dpiX: extendedImageSource.DpiX, dpiY: extendedImageSource.DpiY);
        }

        public void SetWidth(float width, bool calculateHeight = true)
        {
            // The rectangle is read, changed and assigned back; the assignment applies the change
            // through the Item.SourceRectangle setter.
            var sourceRectangle = Item.SourceRectangle;
            sourceRectangle.Width = width;
            // Height is derived only on request and when a source exists, since
            // GetRatioWidthToHeight throws for a None source.
            if (calculateHeight && Item.Source.Type != ImageItem.ImageSource.SourceType.None)
            {
                sourceRectangle.Height = CalculateHeight(width);
            }

            Item.SourceRectangle = sourceRectangle;
        }

        public void SetHeight(float height, bool calculateWidth = true)
        {
            var sourceRectangle = Item.SourceRectangle;
            sourceRectangle.Height = height;
            // Mirrors SetWidth: width is derived from the ratio only on request and when a source
            // exists.
            if (calculateWidth && Item.Source.Type != ImageItem.ImageSource.SourceType.None)
            {
                sourceRectangle.Width = CalculateWidth(height);
            }

            Item.SourceRectangle = sourceRectangle;
        }

        private float CalculateHeight(float width)
        {
            // For an 800x600 source the ratio is about 1.333, so width 200 gives height 150.
            var ratio = GetRatioWidthToHeight();
            return width / ratio;
        }

        private float CalculateWidth(float height)
        {
            // With the same 800x600 source, height 150 gives width 200.
            var ratio = GetRatioWidthToHeight();
            return height * ratio;
        }

        private float GetRatioWidthToHeight()
        {
            // The ratio comes from the loader's source dimensions, never from the current
            // rectangle, so repeated resizes keep the source's proportions.
            if (Item.Source.Type == ImageItem.ImageSource.SourceType.None)
            {
                throw new InvalidOperationException(
                    $"Cannot calculate image size for source type {Item.Source.Type}.");
            }

            var extendedImageSource = _imageLoader.GetExtendedImageSource(Item.Source);

            // Throws when either dimension is unknown.
            if (!extendedImageSource.Width.HasValue || !extendedImageSource.Height.HasValue)
            {
                throw new InvalidOperationException(
                    "Cannot calculate image size because source width or heigth is empty.");
            }

            // The float cast makes the division floating-point, so 3x2 gives 1.5, not the integer
            // 1.
            return (float)extendedImageSource.Width.Value / extendedImageSource.Height.Value;
        }

        #region static members

        /// <summary>
        /// Creates a handler for any content item and calls UpdateRectangle only if that handler is
        /// a ContentItemHandler; any other handler is skipped. The call is virtual, so the
        /// factory's handler type decides which override runs.
        /// </summary>
        public static void UpdateImageItemRectangle(IItemHandlerFactory itemHandlerFactory, IImageLoader imageLoader, ContentItem contentItem,
                                                    bool keepLocation,
                                                    PlaceholderItem.ResizeMode resizeMode, PlaceholderItem parentPlaceholder)
        {
            (itemHandlerFactory.CreateItemHandler(contentItem) as ContentItemHandler)?.UpdateRectangle(keepLocation, resizeMode, parentPlaceholder);
        }

        #endregion

        /// <summary>
        /// Returns the exception rather than throwing it. Each call site throws the result, which
        /// lets those methods end without a return value.
        /// </summary>
        private System.Exception CreateUnexpectedSourceTypeException(ImageItem.ImageSource.SourceType type)
        {
            return new NotImplementedException($"Unexpected source type: {type}");
        }
    }
}
