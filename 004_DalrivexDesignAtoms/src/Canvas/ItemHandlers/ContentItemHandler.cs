/*
 * Renders a content item, either a raster image or vector PDF or SVG content, by drawing it onto
 * an advanced Graphics surface or by adding it to a GraphicsMill pipeline as a combiner or
 * blender. Subclasses supply the cache id, the availability check and the image stream. This base
 * recognises the format, builds a vector or raster draw object, and for raster data builds a
 * pipeline of resolution change, resize, effect hooks, optional single-colour dithering, colour
 * conversion and overlay hooks, then draws it with the item's rotation and opacity. The pipeline
 * route also adds alpha, a rasterised vector mask and a rotation transform, and places the result
 * at the rotated bounds. Geometry is kept in points and converted to pixels at a given DPI by
 * GetImageRectangle, while UpdateRectangle recomputes the item rectangle from a resize mode and
 * placeholder alignment.
 */
using Dalrivex.DesignAtoms.Canvas.Effects;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.Common.Interfaces;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.ColorManagement;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.ImageProcessing.Effects;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Model.Color;
using Dalrivex.DesignAtoms.Model.Configuration;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Model.Math;
using Dalrivex.DesignAtoms.Services;
using Dalrivex.DesignAtoms.Storage;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using Dalrivex.GraphicsMill.Codecs;
using Dalrivex.GraphicsMill.Transforms;
using Dalrivex.DesignAtoms.Services.Logger;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Dalrivex.DesignAtoms.GmConverters;
using Dalrivex.DesignAtoms.Model.Math.ExtensionMethods;
using Bitmap = Dalrivex.GraphicsMill.Bitmap;
using BlendMode = Dalrivex.DesignAtoms.Model.BlendMode;
using Color = Dalrivex.GraphicsMill.Color;
using ColorProfile = Dalrivex.GraphicsMill.ColorProfile;
using FileFormat = Dalrivex.DesignAtoms.Model.Configuration.FileFormat;
using Graphics = Dalrivex.GraphicsMill.AdvancedDrawing.Graphics;
using ImageParams = Dalrivex.DesignAtoms.ColorManagement.ColorManagement.ImageParams;
using PixelFormat = Dalrivex.DesignAtoms.Model.Color.PixelFormat;
using PointF = Dalrivex.DesignAtoms.Model.Math.PointF;
using Rectangle = System.Drawing.Rectangle;
using RectangleF = System.Drawing.RectangleF;
using RenderingConfig = Dalrivex.DesignAtoms.Configuration.RenderingConfig;
using IColorManagement = Dalrivex.DesignAtoms.ColorManagement.IColorManagement;
using IGmColorConverter = Dalrivex.DesignAtoms.ColorManagement.IGmColorConverter;
using Transform = Dalrivex.GraphicsMill.Transforms.Transform;
using Item = Dalrivex.DesignAtoms.Model.Items.Item;
using Matrix = Dalrivex.GraphicsMill.Transforms.Matrix;

namespace Dalrivex.DesignAtoms.Canvas.ItemHandlers
{
    /// <summary>
    /// Item content handlers base class.
    /// </summary>
    public abstract class ContentItemHandler : RectangleItemHandler
    {
        #region Fields

        /// <summary>
        /// Image item content handlers must create <see cref="RasterContentDrawObject"/>/<see cref="VectorContentDrawObject"/> with an image stream.
        /// </summary>
        private readonly IItemHandlerFactory _itemHandlerFactory;
        /// <summary>
        /// Font service.
        /// </summary>
        protected readonly IFontService _fontService;
        /// <summary>
        /// Svg reader factory.
        /// </summary>
        private readonly ISvgReaderFactory _svgReaderFactory;
        /// <summary>
        /// Resize interpolation mode for content item.
        /// </summary>
        private readonly ResizeInterpolationMode _resizeInterpolationMode;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates content item content handler object.
        /// </summary>
        /// <param name="item">Image content item.</param>
        /// <param name="fileCache">File cache.</param>
        /// <param name="colorManagement">Color management component.</param>
        /// <param name="configuration">Application configuration.</param>
        protected ContentItemHandler(IConfiguration configuration, IFileCache fileCache, IColorManagement colorManagement, ILogger ccLogger,
            IItemHandlerFactory itemHandlerFactory, IFontService fontService, ISvgReaderFactory svgReaderFactory, IGmColorConverter gmColorConverter,
            ContentItem item)
            : this(configuration, fileCache, colorManagement, ccLogger, itemHandlerFactory, fontService, svgReaderFactory, gmColorConverter, item, new RectangleF(0, 0, MinDimension, MinDimension))
        {
        }

        /// <summary>
        /// Creates an image content handler object.
        /// </summary>
        /// <param name="item">Image content item.</param>
        /// <param name="fileCache">File cache.</param>
        /// <param name="colorManagement">Color management component.</param>
        /// <param name="configuration">Application configuration.</param>
        /// <param name="rectangle">Canvas rectangle.</param>
        protected ContentItemHandler(IConfiguration configuration, IFileCache fileCache, IColorManagement colorManagement, ILogger ccLogger,
            IItemHandlerFactory itemHandlerFactory, IFontService fontService, ISvgReaderFactory svgReaderFactory, IGmColorConverter gmColorConverter,
            ContentItem item, RectangleF rectangle)
            : base(configuration, fileCache, colorManagement, ccLogger, gmColorConverter, rectangle, item)
        {
            // The handler factory is used only by UpdateRectangle, to measure cloned placeholders.
            // The font service and SVG reader factory are used on the SVG paths of
            // CreateContentDrawObject and AddVectorImageToPipeline.
            _itemHandlerFactory = itemHandlerFactory;
            _fontService = fontService;
            _svgReaderFactory = svgReaderFactory;
        }
        #endregion

        #region Properties

        /// <summary/>
        public ContentType ContentType { get; set; }

        /// <summary>
        /// Item.
        /// </summary>
        public new ContentItem Item => base.Item as ContentItem;

        /// <summary>
        /// <see cref="ContentItem.MaskOpacity"/>
        /// </summary>
        public double MaskOpacity
        {
            // The handled item must be a ContentItem, because Item is an as-cast of the base item
            // and gives null for any other type.
            get => Item.MaskOpacity;
            set => Item.MaskOpacity = value;
        }
        #endregion
        /// <summary>
        /// Gets a rotated content rectangle.
        /// </summary>
        /// <param name="dpi">DPI.</param>
        /// <returns></returns>
        internal RotatedRectangleF GetDrawingRectangle(float dpi = 72)
        {
            // The pixel rectangle at the given DPI is wrapped with the handler's Angle, so callers
            // can take its rotated Location, Center or Bounds. At the default of 72 DPI the factor
            // in GetImageRectangle is 1, so the pixel values equal the point values.
            return new RotatedRectangleF(GetImageRectangle(dpi), (float) Angle);
        }

        /// <summary>
        /// Gets page index for PDF.
        /// </summary>
        protected virtual int PageIndex => 0;

        /// <summary>
        /// Checks if the flag to rasterize vector image set true.
        /// </summary>
        /// <returns></returns>
        protected virtual bool NeedRasterizeVectorContent()
        {
            // When an override returns true, CreateContentDrawObject sends PDF and SVG data down
            // the raster path even when vector content is supported, and DrawRasterContent then
            // renders it through AddVectorImageToPipeline.
            return false;
        }

        /// <summary>
        /// Returns true if image at least one image layer is available.
        /// </summary>
        /// <returns></returns>
        protected bool IsImageAvailable()
        {
            // Blocks on the asynchronous check; ConfigureAwait(false) means the continuation does
            // not need to resume on a captured synchronisation context.
            return IsImageAvailableAsync().ConfigureAwait(false).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Returns id for file cache.
        /// </summary>
        /// <returns></returns>
        protected abstract string GetObjectId();

        /// <summary>
        /// Returns true if image has at least one imageLayer to render.
        /// </summary>
        /// <returns></returns>
        protected abstract Task<bool> IsImageAvailableAsync();

        /// <summary>
        /// Gets image stream.
        /// </summary>
        /// <param name="dpi"></param>
        /// <param name="isPreview"></param>
        /// <param name="profilesProvider"></param>
        /// <param name="colorSettings"></param>
        /// <returns></returns>
        private Stream GetImageStream(float dpi, bool isPreview,
            IColorProfilesProvider profilesProvider, IRenderingColorSettings colorSettings)
        {
            // Synchronous wrapper used by GetContentObject and GetCombinerPipeline; it blocks
            // until the subclass has produced the stream for the requested DPI and preview mode.
            return GetImageStreamAsync(dpi, isPreview, profilesProvider, colorSettings).ConfigureAwait(false).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Gets image stream.
        /// </summary>
        /// <param name="dpi"></param>
        /// <param name="isPreview"></param>
        /// <param name="profilesProvider"></param>
        /// <param name="colorSettings"></param>
        /// <returns></returns>
        protected abstract Task<Stream> GetImageStreamAsync(float dpi, bool isPreview,
            IColorProfilesProvider profilesProvider, IRenderingColorSettings colorSettings);
        /// <summary>
        /// Add image effect to Pipeline.
        /// </summary>
        protected virtual Pipeline AddImageEffectToPipeline(IConfiguration configuration, IImageParams source,
            Pipeline currentPipeline, PixelFormat colorizeDestPixelFormat, IRenderingColorSettings colorSettings,
            IColorProfilesProvider profilesProvider, IList<IDisposable> deps)
        {
            // The default returns the pipeline unchanged. Callers always reassign their pipeline
            // from the result, so an override may return a different pipeline and may register
            // objects to dispose in deps.
            return currentPipeline;
        }

        /// <summary>
        /// Add overlay effect to Pipeline.
        /// </summary>
        protected virtual void AddOverlayEffectToPipeline(IImageParams reader, Pipeline pipeline,
            IRenderingColorSettings colorSettings, PixelFormat destinationPixelFormat,
            IColorProfilesProvider profilesProvider)
        {
        }



        /// <summary>
        /// Entry point for drawing on a Graphics surface: it checks the bounds, then draws the
        /// shape and the content inside the item's clipping path.
        /// </summary>
        internal override void Draw(RenderingContext renderingContext, Graphics graphics, IImageParams destImageParams,
            IRenderingColorSettings colorSettings, IColorProfilesProvider profilesProvider, bool rasterizeVectorLayers,
            RenderingConfig.CompressionType? pdfCompression, bool isPreview, bool isSingleColorTargetContainer,
            bool isPdfRenderDeviceProfileEnabled)
        {
            var rect = Bounds;
            // A zero or negative width or height skips both the shape and the content, so nothing
            // at all is drawn for such an item.
            if (rect.Width <= 0 || rect.Height <= 0)
            {
                // empty placeholder image
                return;
            }
            // A compression value is present only when rendering to PDF, and that presence is what
            // tells DrawShape it is drawing on PDF.
            var renderOnPdf = pdfCompression.HasValue;
            // The shape is drawn before the content inside the same clipping callback, so the
            // content is painted over the shape and both are clipped alike.
            DrawClippingPath(graphics, () =>
            {
                DrawShape(renderingContext, graphics, destImageParams, colorSettings, profilesProvider, rasterizeVectorLayers, renderOnPdf, isPreview, isSingleColorTargetContainer);
                // ImageEffect.None is passed here; an override of DrawContent, or a subclass
                // calling it, can pass another effect that may force vector content to be
                // rasterised.
                DrawContent(
                    renderingContext,
                    graphics,
                    destImageParams,
                    colorSettings,
                    profilesProvider,
                    rasterizeVectorLayers,
                    pdfCompression,
                    isPreview,
                    isSingleColorTargetContainer,
                    isPdfRenderDeviceProfileEnabled,
                    ImageEffect.None);
            });
        }

        /// <param name="renderingContext"></param>
        /// <param name="graphics"></param>
        /// <param name="destImageParams"></param>
        /// <param name="colorSettings"></param>
        /// <param name="profilesProvider"></param>
        /// <param name="rasterizeVectorLayers"></param>
        /// <param name="pdfCompression"></param>
        /// <param name="isPreview"></param>
        /// <param name="isSingleColorTargetContainer"></param>
        /// <param name="isPdfRenderDeviceProfileEnabled"></param>
        /// <param name="effect"></param>
        protected virtual void DrawContent(RenderingContext renderingContext, Graphics graphics, IImageParams destImageParams,
            IRenderingColorSettings colorSettings, IColorProfilesProvider profilesProvider, bool rasterizeVectorLayers,
            RenderingConfig.CompressionType? pdfCompression, bool isPreview, bool isSingleColorTargetContainer,
            bool isPdfRenderDeviceProfileEnabled, ImageEffect effect)
        {
            // The horizontal DPI of the target surface is used for both axes when converting the
            // item rectangle to pixels.
            float dpi = graphics.DpiX;
            // The draw object is disposed when this using block ends, after whichever branch has
            // drawn it.
            using (var contentDrawObject = GetContentObject(renderingContext, dpi, profilesProvider, colorSettings, destImageParams.PixelFormat.ToModel(), isPdfRenderDeviceProfileEnabled, isPreview))
            {
                // Vector objects are rasterised first when EffectsHandler reports that the effect
                // needs pixels; otherwise they are drawn as vectors with the item's own location
                // and angle.
                if (contentDrawObject is VectorContentDrawObject)
                {
                    if (EffectsHandler.IsRasterizationRequired(effect))
                    {
                        using (var rasterContentDrawObject = GetRasterizedContentObject(contentDrawObject as VectorContentDrawObject,
                            colorSettings, profilesProvider, destImageParams.PixelFormat.ToModel(), dpi))
                        {
                            // The rasterised PNG goes through the normal raster path, which
                            // applies resize, colour conversion, rotation and opacity just as for
                            // a bitmap.
                            DrawRasterContent(graphics, rasterContentDrawObject, colorSettings, destImageParams.PixelFormat.ToModel(), profilesProvider, dpi, pdfCompression, isPreview, isSingleColorTargetContainer, isPdfRenderDeviceProfileEnabled);
                        }
                    }
                    else
                    {
                        // Passing false for overrideLocationAndAngle makes DrawGraphicsContainer
                        // translate, rotate and scale the container into the item's rectangle on
                        // the surface.
                        DrawVectorContent(graphics, contentDrawObject as VectorContentDrawObject, colorSettings, profilesProvider, destImageParams.PixelFormat.ToModel(), isSingleColorTargetContainer, isPdfRenderDeviceProfileEnabled, false);
                    }
                }
                else if (contentDrawObject is RasterContentDrawObject)
                {
                    DrawRasterContent(graphics, contentDrawObject as RasterContentDrawObject, colorSettings, destImageParams.PixelFormat.ToModel(), profilesProvider, dpi, pdfCompression, isPreview, isSingleColorTargetContainer, isPdfRenderDeviceProfileEnabled);
                }
                else
                {
                    // Any other draw object type is only logged as a warning, and nothing is drawn
                    // for it.
                    _logger.WarnExt($"Unknown draw object type: {contentDrawObject.GetType()}");
                }
            }
        }

        /// <summary>
        /// Renders a vector object into a transparent bitmap the size of the image rectangle at the
        /// given DPI, encodes it as PNG in memory and wraps it as a raster draw object.
        /// </summary>
        private RasterContentDrawObject GetRasterizedContentObject(VectorContentDrawObject contentDrawObject,
            IRenderingColorSettings colorSettings, IColorProfilesProvider profilesProvider, PixelFormat destinationPixelFormat, float dpi)
        {
            var rect = GetImageRectangle(dpi);
            using (var transparentColor = _colorManagement.GetTransparentColor(destinationPixelFormat))
            using (var rastered = new Bitmap(rect.Width, rect.Height, destinationPixelFormat.ToGm(), transparentColor))
            {
                // The bitmap's DPI is set to the requested value because DrawGraphicsContainer
                // reads the DPI back from the graphics, so the container is scaled to exactly the
                // bitmap's pixel size.
                rastered.DpiX = rastered.DpiY = dpi;
                using (var rasteredGraphics = rastered.GetAdvancedGraphics())
                {
                    // With overrideLocationAndAngle set to true, the content is drawn at the
                    // origin without rotation so it fills the bitmap. Rotation and placement are
                    // applied later by DrawRasterContent.
                    DrawVectorContent(graphics: rasteredGraphics, drawObject: contentDrawObject, colorSettings: colorSettings,
                        profilesProvider: profilesProvider, destinationPixelFormat: destinationPixelFormat, isSingleColorTargetContainer: false, isPdfRenderDeviceProfileEnabled: false,
                        overrideLocationAndAngle: true);
                }
                // The memory stream is left open and handed to the returned draw object, which
                // reads the PNG from it.
                var pngStream = new MemoryStream();
                rastered.Save(pngStream, new PngSettings());
                // The stream is rewound so the raster reader starts at the PNG header rather than
                // at the end of what was written.
                pngStream.Seek(0, SeekOrigin.Begin);
                return new RasterContentDrawObject(pngStream, FileFormat.Png);
            }
        }

        /// <summary>
        /// Gets image.
        /// </summary>
        /// <param name="renderContext"></param>
        /// <param name="dpi"></param>
        /// <param name="profilesProvider"></param>
        /// <param name="colorSettings"></param>
        /// <param name="destinationPixelFormat"></param>
        /// <param name="isPdfRenderDeviceProfileEnabled"></param>
        /// <param name="isPreview"></param>
        /// <returns></returns>
        private ContentDrawObject GetContentObject(RenderingContext renderContext,
            float dpi, IColorProfilesProvider profilesProvider, IRenderingColorSettings colorSettings,
            PixelFormat destinationPixelFormat, bool isPdfRenderDeviceProfileEnabled, bool isPreview)
        {
            // One factory serves both routes. The drawing cache calls it with reuse enabled, and
            // the direct route calls it with reuse disabled.
            Func<Stream, bool, ContentDrawObject> getDrawObject = (stream, reuseEnabled) =>
                CreateContentDrawObject(stream, dpi, colorSettings, destinationPixelFormat, reuseEnabled, isPdfRenderDeviceProfileEnabled);

            // The cache is given this delegate so it can open the cached file by id itself.
            Func<string, Stream> getStream = (id) => _fileCache.GetReadStream(id, true);

            // The cache is used only when it is enabled overall and also enabled for this
            // handler's object id; otherwise the subclass produces a fresh stream at this DPI.
            if (renderContext.ContentDrawingCache.Enabled &&
                renderContext.ContentDrawingCache.IsCachingEnabled(GetObjectId()))
            {
                // The cache receives the id, page index and DPI along with both delegates, so it
                // can build a draw object itself or return one it already holds.
                return renderContext.ContentDrawingCache.GetContentDrawObject(GetObjectId(), PageIndex, dpi,
                    getStream, getDrawObject);
            }
            else
            {
                _logger.TraceExt($"GetContentObject for file {GetObjectId()}");

                // The stream is disposed once the draw object exists, which is why
                // CreateContentDrawObject copies raster bytes and, with reuse disabled, keeps the
                // vector container it returns.
                using (Stream stream = GetImageStream(dpi, isPreview, profilesProvider, colorSettings))
                   return getDrawObject(stream, false);
            }
        }

        /// <summary>
        /// Creates a content draw object.
        /// </summary>
        /// <param name="stream"> </param>
        /// <param name="dpi"></param>
        /// <param name="colorSettings"></param>
        /// <param name="destinationPixelFormat"></param>
        /// <param name="reuseEnabled"></param>
        /// <param name="isPdfRenderDeviceProfileEnabled"></param>
        internal virtual ContentDrawObject CreateContentDrawObject(Stream stream, float dpi,
            IRenderingColorSettings colorSettings, PixelFormat destinationPixelFormat, bool reuseEnabled,
            bool isPdfRenderDeviceProfileEnabled)
        {
            // Format recognition reads from the stream, so later readers of the same stream either
            // open a new reader on it or rewind it first.
            var format = ImageReader.RecognizeFormat(stream).ToModel();
            // The vector branch runs only when the configuration supports vector content for this
            // format and the subclass does not force rasterisation.
            if (ImageItemHandler.VectorContentSupported(_configuration, format) && !NeedRasterizeVectorContent())
            {
                if (format == FileFormat.Pdf)
                {
                    // The PDF is opened at the target DPI on both axes, and PageIndex picks the
                    // frame (page 0 unless a subclass overrides it).
                    using (var reader = new PdfReader(stream, dpi, dpi))
                    {
                        var frame = (PdfFrame) reader.Frames[PageIndex];
                        var container = frame.GetContent();
                        // Records the container's preferred pixel format and the profile it
                        // prefers for the destination colour space, so later colour handling knows
                        // what the vector source holds.
                        var imageParams = new ImageParams(container.GetPreferredPixelFormat().ToModel(),
                            container.GetPreferredColorProfile(destinationPixelFormat.GetColorSpace().ToGm()));
                        // Without reuse, the raw container is returned unprocessed, and
                        // DrawVectorContent later applies destination colour conversion while
                        // drawing it.
                        if (!reuseEnabled)
                        {
                            return new VectorContentDrawObject(container, isPreprocessed: reuseEnabled, isReUsable: reuseEnabled, imageParams);
                        }

                        // With reuse, the source container is drawn into a new container of the
                        // same size and DPI with colours already converted, then disposed. Marking
                        // the result as preprocessed makes DrawVectorContent skip a second
                        // conversion.
                        using (container)
                        {
                            // workaround to avoid pdf viruses
                            var gContainer = new GraphicsContainer(container.Width, container.Height, container.DpiX, container.DpiY);
                            PreProcessGraphicsContainer(gContainer, container, colorSettings, destinationPixelFormat, isPdfRenderDeviceProfileEnabled);

                            return new VectorContentDrawObject(gContainer, isPreprocessed: reuseEnabled, isReUsable: reuseEnabled, imageParams);
                        }
                    }
                }

                // SVG is read with a font registry so text in the SVG can resolve fonts. Both the
                // registry and the reader are disposed once the content container has been taken.
                if (format == FileFormat.Svg)
                {
                    try
                    {
                        using (var fontRegistry = _fontService.GetFontRegistry())
                        using (var reader = _svgReaderFactory.Create(stream, fontRegistry, dpi))
                        {
                            var container = reader.GetContent();
                            var imageParams = new ImageParams(reader.PixelFormat.ToModel(), reader.ColorProfile);
                            // SVG objects are never marked preprocessed or reusable, whatever
                            // reuseEnabled says.
                            return new VectorContentDrawObject(container, isPreprocessed: false, isReUsable: false, imageParams);
                        }
                    }
                    catch (global::System.Exception ex)
                    {
                        // The error is logged and then rethrown with throw; so the original stack
                        // trace is kept for the caller.
                        _logger.ErrorExt(ex, "Exception " + ex.Message);
                        throw;
                    }
                }

                // A format the configuration treats as vector but which is neither PDF nor SVG
                // yields an empty draw object.
                return new EmptyContentDrawObject();
            }

            // The bytes are copied into a separate stream because the source stream is disposed by
            // the caller. The rewinds are needed because format recognition has read from the
            // stream and the raster path reads the copy from its current position.
            var imageStream = new MemoryStream();

            stream.Seek(0, SeekOrigin.Begin);
            stream.CopyTo(imageStream);
            imageStream.Seek(0, SeekOrigin.Begin);

            // The original format travels with the raster object: when it is PDF or SVG, meaning
            // rasterisation was forced, DrawRasterContent parses the bytes as vector again instead
            // of decoding them as a bitmap.
            return new RasterContentDrawObject(imageStream, format);
        }
        /// <summary>
        /// This method prepares the target container which will be used in drawing process, adjusts colors to the destination color profile.
        /// We are using this prepared container to avoid drawing the original content in its original form.
        /// </summary>
        /// <param name="targetGraphicsContainer">GraphicsContainer which is prepared to drawing process.</param>
        /// <param name="gContainer">Source GraphicsContainer.</param>
        /// <param name="colorSettings"> </param>
        /// <param name="destinationPixelFormat"> </param>
        /// <param name="isPdfRenderDeviceProfileEnabled"> </param>
        private void PreProcessGraphicsContainer(GraphicsContainer targetGraphicsContainer, GraphicsContainer gContainer, IRenderingColorSettings colorSettings, PixelFormat destinationPixelFormat, bool isPdfRenderDeviceProfileEnabled)
        {
            // The source is redrawn at an opacity of 1 so the item's opacity is not baked into the
            // prepared container; DrawGraphicsContainer applies Opacity each time it is drawn.
            using (var graphics = targetGraphicsContainer.GetGraphics())
            {
                var gDrawer = new GraphicsContainerDrawer(_colorManagement, isPdfRenderDeviceProfileEnabled, 1f, colorSettings, destinationPixelFormat);
                gDrawer.DrawGraphicsContainer(graphics, gContainer);
            }
        }

        /// <summary>
        /// Draws the image with the specified rendering configuration.
        /// Normally, used to print the image.
        /// </summary>
        /// <param name="drawObject"> </param>
        /// <param name="graphics"></param>
        /// <param name="colorSettings"></param>
        /// <param name="profilesProvider"></param>
        /// <param name="destinationPixelFormat"></param>
        /// <param name="isSingleColorTargetContainer"></param>
        /// <param name="isPdfRenderDeviceProfileEnabled"></param>
        /// <param name="overrideLocationAndAngle"></param>
        private void DrawVectorContent(Graphics graphics,
            VectorContentDrawObject drawObject,
            IRenderingColorSettings colorSettings, IColorProfilesProvider profilesProvider,
            PixelFormat? destinationPixelFormat, bool isSingleColorTargetContainer, bool isPdfRenderDeviceProfileEnabled, bool overrideLocationAndAngle)
        {
            // pdf specific settings
            if (_configuration.PdfRenderKeepOriginalColors || drawObject.IsPreprocessed)
            {
                // When the configuration keeps the original PDF colours, or the container was
                // already converted during preprocessing, the destination profile and pixel format
                // are cleared so the drawer performs no destination conversion.
                colorSettings = colorSettings.WithDestination(null);
                destinationPixelFormat = null;
            }

            // Vector content drawn from here is never overprinted, because overprint is always
            // false.
            DrawGraphicsContainer(drawObject.Container, graphics, colorSettings, profilesProvider, destinationPixelFormat,
                isSingleColorTargetContainer, false, isPdfRenderDeviceProfileEnabled, overrideLocationAndAngle);
        }

        private void DrawGraphicsContainer(GraphicsContainer container, Graphics graphics,
            IRenderingColorSettings colorSettings, IColorProfilesProvider profilesProvider,
            PixelFormat? destinationPixelFormat, bool isSingleColorTargetContainer, bool overprint, bool isPdfRenderDeviceProfileEnabled, bool overrideLocationAndAngle)
        {
            // The DPI is read from the target graphics, so the same container scales correctly
            // whether it is drawn on the page or into a rasterisation bitmap.
            float dpi = graphics.DpiX;
            var angle = overrideLocationAndAngle ? 0f : (float)Angle;
            // In override mode the content is drawn at the origin with no rotation; otherwise it
            // is placed at the rotated drawing rectangle's location and turned by Angle.
            var offset = overrideLocationAndAngle ? new PointF(0, 0) : GetDrawingRectangle(dpi).Location;
            var rect = GetImageRectangle(dpi);
            // The transform is cloned because Translate, Rotate and Scale change the graphics
            // transform in place, and the saved copy is put back after drawing.
            System.Drawing.Drawing2D.Matrix oldTransform = graphics.Transform.Clone();

            // The scale factors map the container's size onto the image rectangle in pixels. For
            // example, a 300 px wide rectangle and a container 150 wide give a horizontal factor
            // of 2.
            var scaleWidth = rect.Width / container.Width;
            var scaleHeight = rect.Height / container.Height;

            // Each call prepends to the System.Drawing matrix by default, so a content point is
            // scaled first, then rotated, then moved to the offset.
            graphics.Transform.Translate(offset.X, offset.Y);
            graphics.Transform.Rotate(angle);
            graphics.Transform.Scale(scaleWidth, scaleHeight);

            // The drawer applies the item's Opacity and the given colour settings, which may have
            // been cleared in DrawVectorContent.
            var gcDrawer = new GraphicsContainerDrawer(_colorManagement, isPdfRenderDeviceProfileEnabled, Opacity, colorSettings,
                destinationPixelFormat);

            // In a single-colour target container all content is drawn with one output colour from
            // GetSingleColorContainerOutputColor; otherwise no colour is passed.
            Color singleColorContainerColor = isSingleColorTargetContainer ?
                GetSingleColorContainerOutputColor().ToGmColor(profilesProvider) : null;
            gcDrawer.DrawGraphicsContainer(graphics, container, overprint, isSingleColorTargetContainer, singleColorContainerColor);

            // The saved transform is restored so later items are drawn without this item's
            // translation, rotation and scale.
            graphics.Transform = oldTransform;
        }

        /// <summary>
        /// Draws the image with the specified rendering configuration.
        /// Normally, used to print the image.
        /// </summary>
        /// <param name="graphics"></param>
        /// <param name="drawObject"></param>
        /// <param name="colorSettings"></param>
        /// <param name="destinationPixelFormat"></param>
        /// <param name="profilesProvider"></param>
        /// <param name="dpi"></param>
        /// <param name="pdfCompression"></param>
        /// <param name="isPreview"></param>
        /// <param name="isSingleColorTargetContainer"> </param>
        /// <param name="isPdfRenderDeviceProfileEnabled"> </param>
        private void DrawRasterContent(Graphics graphics, RasterContentDrawObject drawObject,
            IRenderingColorSettings colorSettings, PixelFormat destinationPixelFormat, IColorProfilesProvider profilesProvider, float dpi, RenderingConfig.CompressionType? pdfCompression, bool isPreview, bool isSingleColorTargetContainer, bool isPdfRenderDeviceProfileEnabled)
        {
            // Collects objects that AddVectorImageToPipeline needs kept alive, such as the SVG
            // font registry.
            var disposables = new List<IDisposable>();
            // The target rectangle in device pixels, at the DPI passed in by the caller.
            var imageRect = GetImageRectangle(dpi);

            // The pipeline is declared outside the try block so the finally block can dispose its
            // elements on every exit, including the early return and exceptions.
            Pipeline coloredPipeline = null;
            try
            {
                // The reader is opened on the stream even for vector formats, because the hooks
                // and GetLastPixelFormat take it as the source description.
                using (var reader = new CcImageReader(drawObject.Stream))
                {
                    IImageParams source;
                    // A PDF or SVG format here means rasterisation was forced, so the vector data
                    // is rendered straight to the image rectangle's size at this DPI.
                    if (ImageItemHandler.VectorContentSupported(_configuration, drawObject.Format))
                    {
                        coloredPipeline = new Pipeline();
                        // we will draw vector graphics later
                        // no need in PDF compression and destinationPixelFormat
                        AddVectorImageToPipeline(coloredPipeline, drawObject.Stream, dpi, imageRect.Size, isPreview, isSingleColorTargetContainer, disposables);
                        // When no element was added, there is nothing to draw and the method
                        // returns early; the finally block still disposes the empty pipeline.
                        if (coloredPipeline.Count >= 1)
                        {
                            // The first element is the source whose DPI and size decide the resize
                            // steps below.
                            source = (IImageParams)coloredPipeline.First();
                        }
                        else
                        {
                            return;
                        }
                    }
                    else
                    {
                        // For a bitmap, the reader's own pipeline is the start of the chain and
                        // the reader describes the source.
                        coloredPipeline = reader.GetPipeline();
                        source = reader;
                    }

                    // 1. Resize
                    if (!source.DpiX.EqualsOfFloatNumbers(graphics.DpiX) || !source.DpiY.EqualsOfFloatNumbers(graphics.DpiY))
                    {
                        // The resolution is changed only when either axis differs beyond the
                        // tolerance of EqualsOfFloatNumbers, so near-equal values do not add a
                        // step.
                        coloredPipeline.Add(new ResolutionModifier(graphics.DpiX, graphics.DpiY));
                    }

                    float? scaleWidth = null, scaleHeight = null;
                    // Downscaling resamples to the exact rectangle when the source is larger on
                    // either axis.
                    if (IsDownscaleRequired(imageRect, source))
                    {
                        // The configuration can force Anisotropic9; otherwise the mode depends on
                        // the target size, through GetInterpolationModeForSize.
                        var mode = _configuration.UseAnisotropic9ResizeMode ? ResizeInterpolationMode.Anisotropic9 : GetInterpolationModeForSize(imageRect.Width, imageRect.Height);
                        coloredPipeline.Add(new Resize(imageRect.Width, imageRect.Height, mode));
                    }
                    else if (IsUpscaleRequired(isSingleColorTargetContainer,source, graphics.DpiX, graphics.DpiY))
                    {
                        // Upscaling by resampling happens only when IsUpscaleRequired agrees,
                        // which by default means a single-colour container whose source DPI is
                        // below the surface DPI.
                        var mode = _configuration.UseAnisotropic9ResizeMode ? ResizeInterpolationMode.Anisotropic9 : GetInterpolationModeForSize(imageRect.Width, imageRect.Height);
                        coloredPipeline.Add(new Resize(imageRect.Width, imageRect.Height, mode));
                    }
                    else if(source.Width != imageRect.Width || source.Height != imageRect.Height)
                    {
                        // Otherwise a smaller source is enlarged with the graphics transform
                        // instead of being resampled. For example, a 200x100 source in a 400x200
                        // rectangle gives factors of 2 and 2.
                        scaleWidth = (float)imageRect.Width / source.Width;
                        scaleHeight = (float)imageRect.Height / source.Height;
                    }

                    // Describes the output the caller asked for: the destination pixel format with
                    // the destination profile from the colour settings.
                    var currentImageParams = new ImageParams(destinationPixelFormat, colorSettings.DestinationProfile);

                    // 3. Colorize
                    coloredPipeline = AddImageEffectToPipeline(_configuration, reader, coloredPipeline, destinationPixelFormat, colorSettings,
                        profilesProvider, disposables);

                    // Set when the pipeline has been collapsed into a single dithered bitmap, so
                    // that no colour converter is appended afterwards.
                    bool stopAddingPipelineElements = false;
                    if (isSingleColorTargetContainer)
                    {
                        // Passing whether this is a PDF render lets the black ink colour be
                        // resolved for the PDF or the raster output.
                        var isPdfRender = pdfCompression.HasValue;
                        // Black is mapped into the destination colour space with the item's
                        // opacity, giving the single ink used for the dithered bitmap.
                        var singleColorBitmapColor = GetDestinationColor(RgbColors.Black.ToGmColor(profilesProvider), profilesProvider, colorSettings, currentImageParams.PixelFormat.ToModel(),
                            Opacity, isPdfRender);
                        // The whole pipeline is turned into one Floyd-Steinberg dithered bitmap in
                        // that colour, and the pipeline is then cleared and reduced to just that
                        // bitmap.
                        var singleColorBitmap = BlackAndWhite.GetBitmap(coloredPipeline, DitheringType.FloydSteinberg, 0.7f, true, singleColorBitmapColor);
                        coloredPipeline.Clear();
                        coloredPipeline.Add(singleColorBitmap);
                        stopAddingPipelineElements = true;
                    }

                    // Reads the pixel format and embedded profile at the pipeline's current end,
                    // after any effects or dithering, as the source for colour conversion.
                    var sourceImageParams = new ImageParams(coloredPipeline.GetLastPixelFormat(reader, out var embeddedProfile).ToModel(), embeddedProfile);

                    // 2. Convert
                    var renderColorSettings = new ImageParams(_configuration.PdfRenderKeepOriginalColors ? sourceImageParams : currentImageParams);
                    // For JPEG-preferred PDF compression, the render parameters go through
                    // ConvertToSimple; the nested check keeps indexed formats out when original
                    // colours are kept.
                    if (pdfCompression == RenderingConfig.CompressionType.JpegPreferred)
                    {
                        renderColorSettings.ConvertToSimple();
                        if (_configuration.PdfRenderKeepOriginalColors)
                        {
                            // we don't want indexed pixel formats with embeddedProfile cause of Jpeg2000 support
                            renderColorSettings.EnsurePixelFormatNotIndexed();
                        }
                    }
                    // The colour converter is skipped after single-colour dithering because that
                    // bitmap is already in its final ink colour.
                    if (!stopAddingPipelineElements)
                    {
                        // The target profile is the source's own profile when original colours are
                        // kept, and the destination profile otherwise.
                        var pipelineColorSettings = colorSettings.WithDestination(renderColorSettings.ColorProfile);
                        var colorConverter = _colorManagement.GetColorConverter(
                            sourceImageParams.PixelFormat.ToModel(), embeddedProfile,
                            pipelineColorSettings,
                            renderColorSettings.PixelFormat.ToModel());
                        // A null converter adds nothing to the pipeline.
                        if (colorConverter != null)
                            colorConverter.AddTo(coloredPipeline);
                    }

                    // 4. Overlay effects
                    AddOverlayEffectToPipeline(reader, coloredPipeline, colorSettings, destinationPixelFormat, profilesProvider);

                    // 5. Draw
                    var angle = (float) Angle;
                    // The rotation pivot is the centre of the rotated drawing rectangle, so the
                    // image turns about its own middle.
                    var center = GetDrawingRectangle(dpi).Center.ToPointF();
                    // The rotation is applied to the surface's transform and is undone after
                    // drawing by rotating back by minus the angle.
                    graphics.Transform.RotateAt(angle, center);
                    var location = imageRect.Location;

                    // When the transform scales the image, the location is divided by the factors
                    // so it lands correctly after scaling. For example, location (100, 50) with a
                    // factor of 2 becomes (50, 25), which the scale maps back to (100, 50);
                    // Ceiling rounds any fraction up.
                    if (scaleWidth.HasValue)
                    {
                        graphics.Transform.Scale(scaleWidth.Value, scaleHeight.Value);
                        var scaledlocation = new PointF(location).Scale(1 / scaleWidth.Value, 1 / scaleHeight.Value);
                        location = new Point(System.Convert.ToInt32(Math.Ceiling(scaledlocation.X)), System.Convert.ToInt32(Math.Ceiling(scaledlocation.Y)));
                    }
                    // The item's opacity applies only to the normal rendering type; otherwise 1 is
                    // used.
                    var opacity = IsNormalRenderingType() ? Opacity : 1f;
                    if (isPdfRenderDeviceProfileEnabled)
                    {
                        // With the device profile enabled, the pipeline is run into a bitmap whose
                        // profile is removed, and that bitmap is drawn instead of the pipeline.
                        using (var bitmapWithoutProfile = GetImageBitmapWithoutProfile(coloredPipeline, reader, colorSettings, destinationPixelFormat))
                        {
                            graphics.DrawImage(bitmapWithoutProfile, location.X, location.Y, opacity);
                        }
                    }
                    else
                    {
                        graphics.DrawImage(coloredPipeline, location.X, location.Y, Opacity);
                    }

                    // The scale is undone before the rotation, in the reverse order of how they
                    // were applied, so the surface transform returns to its earlier state.
                    if (scaleWidth.HasValue)
                        graphics.Transform.Scale(1 / scaleWidth.Value, 1 / scaleHeight.Value);

                    graphics.Transform.RotateAt(-angle, center);
                }
            }
            finally
            {
                // Disposes every element in the pipeline on all exits, including the early return
                // when no vector element was added.
                coloredPipeline?.DisposeAllElements();
            }
        }


        /// <summary>
        /// Determines if the downscale is needed.
        /// </summary>
        protected bool IsDownscaleRequired(Rectangle imageRect, IImageParams firstElement)
        {
            // Compares with strictly greater than on each axis, so a source equal to the
            // rectangle, or smaller on both axes, is not downscaled.
            return firstElement.Width > imageRect.Width || firstElement.Height > imageRect.Height;
        }

        /// <summary>
        /// Determines if the upscale is needed.
        /// </summary>
        protected virtual bool IsUpscaleRequired(bool isSingleColorTargetContainer, IImageParams sourceElement, float dpiX, float dpiY)
        {
            // Only single-colour containers ever upscale. A null source, which is how the vector
            // route calls this, always upscales, and a raster source upscales when either of its
            // DPI values is below the target.
            if (isSingleColorTargetContainer)
            {
                if (sourceElement == null)
                {
                    // if the source element has vector graphics, let's upscale it for better looks
                    return true;
                }
                if (sourceElement.DpiX < dpiX || sourceElement.DpiY < dpiY)
                {
                    return true;
                }
            }
            return false;
        }

        private ResizeInterpolationMode GetInterpolationModeForSize(int width, int height)
        {
            // Either side above 21000 pixels selects Anisotropic9; otherwise the configured mode
            // is used. For example, 25000x100 gives Anisotropic9 and 2000x1000 gives the
            // configured mode.
            return width > 21000 || height > 21000
                ? ResizeInterpolationMode.Anisotropic9
                : _resizeInterpolationMode;
        }

        /// <summary>
        /// Returns the image bitmap without a color profile to draw on PDF without a profile.
        /// </summary>
        /// <returns></returns>
        private Bitmap GetImageBitmapWithoutProfile(Pipeline inputPipeline, IImageParams source, IRenderingColorSettings colorSettings, PixelFormat destinationPixelFormat)
        {
            // The empty bitmap is appended as the last pipeline element and receives the output
            // when the pipeline runs.
            var im = new Bitmap();
            // Built from the input pipeline so a converter can be appended without changing the
            // caller's pipeline variable.
            var preparationPipeline = new Pipeline(inputPipeline);
            IColorConverter colorConv = null;

            ColorProfile embeddedProfile;
            var sourcePixelFormat =
                inputPipeline.GetLastPixelFormat(source, out embeddedProfile).ToModel();
            // A converter is added only when the pixel format or the profile at the pipeline's end
            // differs from the destination.
            if (sourcePixelFormat != destinationPixelFormat ||
                !_colorManagement.CompareProfiles(colorSettings.DestinationProfile, embeddedProfile))
            {
                new ImageParams(sourcePixelFormat, embeddedProfile);

                colorConv = _colorManagement.GetColorConverter(sourcePixelFormat, embeddedProfile, colorSettings, destinationPixelFormat);
                colorConv.AddTo(preparationPipeline);
            }

            preparationPipeline.Add(im);
            // Running the pipeline pushes the image through the optional converter into the
            // bitmap.
            preparationPipeline.Run();
            // The profile is removed after conversion so the bitmap is drawn on the PDF without a
            // profile attached.
            im.ColorProfile = null;

            // The converter is disposed once the pipeline has run, and only when one was created.
            if (colorConv != null)
                colorConv.Dispose();
            return im;
        }
        #region ExtendPipeline

        /// <summary>
        /// Extends pipeline with this image.
        /// </summary>
        /// <param name="pipeline"></param>
        /// <param name="destImageParams"></param>
        /// <param name="colorSettings"></param>
        /// <param name="scale"></param>
        /// <param name="deps"></param>
        /// <param name="offset"></param>
        /// <param name="isPreview"></param>
        /// <param name="profilesProvider"> </param>
        /// <param name="isSingleColorContainer"></param>
        public void ExtendPipeline(Pipeline pipeline, IImageParams destImageParams, IRenderingColorSettings colorSettings, IColorProfilesProvider profilesProvider, float scale, out IEnumerable<IDisposable> deps, PointF offset, bool isPreview
            , bool isSingleColorContainer)
        {
            _logger.TraceExt("begin");

            // The list is created here, filled by GetImageCombiner and GetCombinerPipeline, and
            // handed back to the caller through deps.
            deps = new List<IDisposable>();

            // The shape drawer is added before the image combiner, so the content is composited
            // over the shape.
            pipeline.Add(GetShapeDrawer(colorSettings, destImageParams.PixelFormat.ToModel(), scale, offset, profilesProvider));

            // Alpha scaling carries the item's opacity only for the normal rendering type;
            // otherwise it scales by 1.
            var alpha = new ScaleAlpha(IsNormalRenderingType() ? Opacity : 1);
            var imageCombiner = GetImageCombiner(destImageParams, colorSettings, profilesProvider, scale, deps, alpha, offset, isPreview, isSingleColorContainer);
            // A null combiner, given when there is no image or the rectangle is empty, leaves only
            // the shape in the pipeline.
            if (imageCombiner != null)
                pipeline.Add(imageCombiner);

            _logger.TraceExt("end");
        }
        
        /// <summary>
        /// Gets image with shape combiner.
        /// </summary>
        /// <param name="destImageParams"></param>
        /// <param name="colorSettings"></param>
        /// <param name="scale"></param>
        /// <param name="deps"></param>
        /// <param name="alpha"></param>
        /// <param name="offset"></param>
        /// <param name="profilesProvider"> </param>
        /// <param name="isSingleColorTargetContainer"></param>
        /// <param name="isPreview"></param>
        /// <returns></returns>
        protected internal virtual Transform GetImageCombiner(IImageParams destImageParams, IRenderingColorSettings colorSettings,IColorProfilesProvider profilesProvider, float scale, IEnumerable<IDisposable> deps, ScaleAlpha alpha, PointF offset, bool isPreview, bool isSingleColorTargetContainer = false)
        {
            // The scaled DPI is used only to locate the rotated bounds; the pipeline itself is
            // built by GetCombinerPipeline.
            var dpi = destImageParams.DpiX * scale;
            var pipeline = GetCombinerPipeline(destImageParams, colorSettings, profilesProvider, scale, deps, alpha, isPreview, isSingleColorTargetContainer);
            // A null pipeline means there is nothing to combine, so the caller adds no combiner.
            if (pipeline == null)
            {
                _logger.WarnExt($"[{GetType()} id: {Item.Id} name: {Item.Name}] Got null pipeline from GetCombinerPipeline");
                return null;
            }

            // The top-left of the rotated rectangle's bounding box is used because the rotated
            // pipeline output covers that box.
            var location = GetDrawingRectangle(dpi).Bounds.Location;

            // Normal and pass-through blending use a plain copy combiner; any other mode uses a
            // Blender with the mapped blend mode.
            if (Item.BlendMode == BlendMode.BlendNormal || Item.BlendMode == BlendMode.BlendPassThrough)
            {
                // Location and offset are truncated to int separately before adding. For example,
                // 10.7 and 2.6 give 10 + 2 = 12.
                return new Combiner(CombineMode.Copy, pipeline, true)
                {
                    X = (int)location.X + (int)offset.X,
                    Y = (int)location.Y + (int)offset.Y
                };
            }

            return new Blender(Item.BlendMode.ToGm(), pipeline, true)
            {
                X = (int)location.X + (int)offset.X,
                Y = (int)location.Y + (int)offset.Y
            };
        }

        /// <summary>
        /// Creates and returns a prepared Gm pipeline.
        /// </summary>
        /// <returns>A proper Gm pipeline.</returns>
        private Pipeline GetCombinerPipeline(IImageParams destImageParams, IRenderingColorSettings colorSettings, IColorProfilesProvider profilesProvider,
            float scale, IEnumerable<IDisposable> deps, ScaleAlpha alpha, bool isPreview, bool isSingleColorTargetContainer)
        {
            // Returns null when the subclass reports no image layer, so no stream is requested at
            // all.
            if (!IsImageAvailable())
                return null;

            // The caller must pass a real IList, as ExtendPipeline does; the cast lets this method
            // register disposables.
            var depList = (IList<IDisposable>) deps;

            // The stream is requested at the unscaled destination DPI, while the rectangles below
            // use scaled and unscaled DPI.
            Stream resultStream = GetImageStream(destImageParams.DpiX, isPreview, profilesProvider, colorSettings);
            depList.Add(resultStream);
            var format = ImageReader.RecognizeFormat(resultStream).ToModel();

            // With a destination DPI of 300 and a scale of 0.5 the approximate DPI is 150, so a 72
            // pt wide item gives an imageRect 150 px wide and a finalImageRect 300 px wide.
            var approximateDpiX = destImageParams.DpiX*scale;
            var imageRect = GetImageRectangle(approximateDpiX);
             var finalImageRect = GetImageRectangle(destImageParams.DpiX);
            // A zero width or height at the scaled DPI gives a null pipeline, and the combiner is
            // then skipped.
            if (imageRect.Width == 0 || imageRect.Height == 0)
            {
                _logger.WarnExt($"[{GetType()} id: {Item.Id} name: {Item.Name}] GetCombinerPipeline ImageRectangle size is [{imageRect.Width}x{imageRect.Height}] returning null.");
                return null;
            }

            // A null source is passed, so by default this is true for every single-colour
            // container.
            var isUpscaleRequired = IsUpscaleRequired(isSingleColorTargetContainer, null, destImageParams.DpiX, destImageParams.DpiY);
            Pipeline coloredPipeline;
            IImageParams firstElement;
            if (ImageItemHandler.VectorContentSupported(_configuration, format))
            {
                coloredPipeline = new Pipeline();
            
                // When upscaling, vector content is rendered at full DPI and final size; the
                // resize step below brings it back to imageRect if the sizes differ.
                var size = isUpscaleRequired ? finalImageRect.Size : imageRect.Size;
                float dpi = isUpscaleRequired ? destImageParams.DpiX : approximateDpiX;
                var element = AddVectorImageToPipeline(coloredPipeline, resultStream, dpi, size, isPreview, isSingleColorTargetContainer, depList);
                // A null element from AddVectorImageToPipeline, for example for a PDF page with no
                // size, gives a null pipeline.
                if (element != null)
                {
                    firstElement = element;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                // For a bitmap, the reader is both the source description and the start of the
                // pipeline.
                firstElement = new CcImageReader(resultStream);
                coloredPipeline = ((CcImageReader) firstElement).GetPipeline();
            }
            // The first element is registered for disposal together with the stream.
            depList.Add((IDisposable)firstElement);
            depList.Add(resultStream);

            // Unlike the drawing path, this path does not switch to Anisotropic9 for very large
            // sizes; it uses the configuration flag or the configured mode.
            var mode = _configuration.UseAnisotropic9ResizeMode ? ResizeInterpolationMode.Anisotropic9 : _resizeInterpolationMode;

            // Effect hook. The returned pipeline replaces the current one and may begin with a
            // different element.
            coloredPipeline = AddImageEffectToPipeline(_configuration, firstElement, coloredPipeline, destImageParams.PixelFormat.ToModel(),
                colorSettings, profilesProvider, depList);

            // Resizing is skipped when the first element is not an IImageParams. Otherwise any
            // size difference, up or down, is resampled to imageRect.
            var sourceElement = coloredPipeline.First() as IImageParams;
            if (sourceElement != null)
            {
                if (sourceElement.Width != imageRect.Width || sourceElement.Height != imageRect.Height)
                {
                    coloredPipeline.Add(new Resize(imageRect.Width, imageRect.Height, mode));
                }
            }

            bool stopAddingPipelineElements = false;
            if (isSingleColorTargetContainer)
            {
                // Single-colour ink is black mapped into the destination colour space with the
                // item's opacity, always resolved as non-PDF here.
                var singleColorBitmapColor = GetDestinationColor(RgbColors.Black.ToGmColor(profilesProvider), profilesProvider, colorSettings, destImageParams.PixelFormat.ToModel(), Opacity, false);
                // The pipeline is collapsed into one dithered bitmap in that ink colour, which
                // later steps then build on.
                var singleColorBitmap = BlackAndWhite.GetBitmap(coloredPipeline, DitheringType.FloydSteinberg, 0.7f, true, singleColorBitmapColor);
                coloredPipeline.Clear();
                coloredPipeline.Add(singleColorBitmap);
                stopAddingPipelineElements = true;
            }

            ColorProfile embeddedProfile;
            // Reads the pixel format and profile at the pipeline's current end, the input to the
            // destination converter.
            var actualPixelFormat = coloredPipeline.GetLastPixelFormat(firstElement, out embeddedProfile).ToModel();
            var currentImageParams = new ImageParams(actualPixelFormat, embeddedProfile);

            // Add ColorConverter to the processing pipeline
            var colorConverter = _colorManagement.GetColorConverter(actualPixelFormat, embeddedProfile, colorSettings,
                destImageParams.PixelFormat.ToModel());

            // Conversion is appended only when a converter exists and the pipeline has not been
            // collapsed to a single-colour bitmap.
            if (colorConverter != null && !stopAddingPipelineElements)
                colorConverter.AddTo(coloredPipeline);

            // Alpha scaling comes after colour conversion so the opacity acts on the converted
            // pixels.
            if (alpha != null)
                coloredPipeline.Add(alpha);

            // Rotation and vector masks both produce transparent areas, so an alpha channel is
            // ensured before either is added.
            if (!Angle.Equals(0) || Item.Mask?.VectorMask != null)
            {
                coloredPipeline.EnsureSetAlphaChannel();
            }

            if (Item.Mask?.VectorMask != null)
            {
                // The clipping path is rasterised at the approximate DPI into a mask matching
                // imageRect, then applied as a pipeline step.
                var clippingPathRaster = ItemMaskHandler.ConvertClippingPathToRasterMask(GetClippingPath(approximateDpiX, false),
                    imageRect, destImageParams, approximateDpiX, depList);
                coloredPipeline.Add(clippingPathRaster);
            }

            // Rotation uses nearest-neighbour sampling and a transparent background in the
            // destination colour space; the enlarged output matches the bounding box that
            // GetImageCombiner uses for placement.
            if (!Angle.Equals(0))
            {
                var rotator = new MatrixTransform
                {
                    Matrix = Matrix.CreateRotate((float) Angle),
                    InterpolationMode = InterpolationMode.NearestNeighbor,
                    BackgroundColor = _colorManagement.GetTransparentColor(destImageParams.PixelFormat.ColorSpace.ToModel())
                };
                coloredPipeline.Add(rotator);
            }

            // Overlay effects are the last step, after rotation and masking.
            AddOverlayEffectToPipeline(firstElement, coloredPipeline, colorSettings, destImageParams.PixelFormat.ToModel(), profilesProvider);

            return coloredPipeline;
        }

        /// <summary>
        /// Add copies of the vector images itself.
        /// </summary>
        protected virtual IImageParams AddVectorImageToPipeline(Pipeline pipeline, Stream stream, float destDpi,
            Size destSize, bool isPreview, bool isSingleColorTargetContainer, IList<IDisposable> disposables)
        {
            IImageParams firstElement;
            // The format is recognised again here because callers pass the raw stream, which may
            // come from a subclass or the file cache.
            var format = ImageReader.RecognizeFormat(stream).ToModel();
            if (format == FileFormat.Pdf)
            {
                float scale;
                // A first reader measures the page at the destination DPI to compute the scale,
                // and it is disposed before the page is opened again.
                using (var reader = new PdfReader(stream, destDpi, destDpi))
                {
                    var frame = (PdfFrame)reader.Frames[PageIndex];

                    var originalImageSize = new Size(frame.Width, frame.Height);
                    // A page with a zero or negative size is logged, and null is returned so
                    // callers draw nothing.
                    if (frame.Width <= 0 || frame.Height <= 0)
                    {
                        _logger.WarnExt($"[{GetType()} id: {Item.Id} name: {Item.Name}] AddVectorImageToPipeline: frame size is [{frame.Width}x{frame.Height}] returning null.");
                        return null;
                    }
                    // ImageResizer.CalculateScale relates the page's pixel size at this DPI to the
                    // requested size.
                    scale = ImageResizer.CalculateScale(originalImageSize, destSize);
                }

                // Rewinds the stream because both format recognition and the first reader have
                // read from it.
                stream.Seek(0, SeekOrigin.Begin);

                // The page is reopened at the DPI times the scale. This reader is not disposed
                // here, because its frame or the reader itself stays in use as the first element.
                var document = new PdfReader(stream, destDpi * scale, destDpi * scale);
                var frame1 = (PdfFrame)document.Frames[PageIndex];
                // For a preview the frame is added to the pipeline directly; otherwise the vector
                // content is turned into a pipeline element sized to destSize with
                // ResizeMode.Space.
                if (isPreview)
                {
                    pipeline.Add(frame1);
                    firstElement = frame1;
                }
                else
                {
                    pipeline.Add(ImageResizer.GraphicsContainerToPipelineElement(_colorManagement, frame1.GetContent(), destSize, ResizeMode.Space));
                    firstElement = document;
                }
            }
            else if (format == FileFormat.Svg)
            {
                // The font registry is kept alive past the reader's creation and is added to the
                // caller's disposables, because the second reader still uses it.
                var fontRegistry = _fontService.GetFontRegistry();
                float scale;
                using (var svgReader = _svgReaderFactory.Create(stream, fontRegistry, destDpi))
                {
                    // The first SVG reader is used only to compute the scale from its size to
                    // destSize, then disposed.
                    scale = ImageResizer.CalculateScale(svgReader.Size, destSize);
                }

                // The stream is rewound and read a second time at DPI times the scale.
                stream.Seek(0, SeekOrigin.Begin);
                // This reader is returned as the first element, so the caller is the one that
                // disposes it.
                var gContainer = _svgReaderFactory.Create(stream, fontRegistry, destDpi * scale);
                pipeline.Add(ImageResizer.GraphicsContainerToPipelineElement(_colorManagement, gContainer.GetContent(), destSize, ResizeMode.Space));
                disposables.Add(fontRegistry);
                firstElement = gContainer;
            }
            else
            {
                // Any format other than PDF or SVG throws, so callers must check vector support
                // before calling.
                throw new MediaUnsupportedException("Unsupported vector image format.");
            }
            return firstElement;
        }
        #endregion

        /// <summary>
        /// Gets image rectangle for specific resolution.
        /// </summary>
        /// <param name="dpi"></param>
        /// <returns></returns>
        internal Rectangle GetImageRectangle(float dpi)
        {
            // The item rectangle is in points, and dividing the DPI by 72 gives pixels per point.
            RectangleF rect = Rectangle.ToRectangleF();
            float coeff = dpi / 72.0f;

            float[] vals = { rect.X * coeff, rect.Y * coeff, rect.Width * coeff, rect.Height * coeff };
            for (int i = 0; i < vals.Length; i++)
            {
                double rounded = Math.Round(vals[i]);

                // Values within 0.01 of a whole number are snapped to it, so float error does not
                // add a pixel. For example, 72 pt at 300 DPI gives about 300.00001, snapped to 300
                // rather than rounded up to 301, while 100 pt gives 416.67, which becomes 417.
                if (Math.Abs(rounded - vals[i]) < 0.01f)
                {
                    vals[i] = (float)rounded;
                }
            }

            // The position is rounded down and the size up, so the pixel rectangle covers the
            // whole item. For example, x = 10.4 gives 10 and a width of 20.2 gives 21.
            int x = (int)Math.Floor(vals[0]);
            int y = (int)Math.Floor(vals[1]);
            int width = (int)Math.Ceiling(vals[2]);
            int height = (int)Math.Ceiling(vals[3]);

            return new Rectangle(x, y, width, height);
        }


        /// <summary>
        /// Updates the item canvas positon and size according to its content fit placeholder group and parent placeholder restrictions.
        /// </summary>
        /// <param name="keepLocation"></param>
        /// <param name="resizeMode"></param>
        /// <param name="parentPlaceholder"></param>
        /// <param name="sourceWidth"></param>
        /// <param name="sourceHeight"></param>
        /// <param name="dpiX"></param>
        /// <param name="dpiY"></param>
        public virtual void UpdateRectangle(bool keepLocation,
            PlaceholderItem.ResizeMode resizeMode, PlaceholderItem parentPlaceholder, float? sourceWidth = null, float? sourceHeight = null, float? dpiX=null, float? dpiY=null)
        {
            RotatedRectangleF rectangle = Rectangle;

            // Only the width is changed to match the aspect ratio, keeping the height and
            // location. For example, a 400x200 source and a height of 50 give a width of 100.
            if (keepLocation) // Only scales the image
            {
                float ratio = sourceWidth != null && sourceHeight != null
                    ? sourceWidth.Value/sourceHeight.Value
                    : Rectangle.Width/Rectangle.Height;

                // The location is saved before the width changes and restored afterwards, so the
                // rectangle keeps the same location.
                PointF location = rectangle.Location;

                rectangle.Width = rectangle.Height*ratio;

                rectangle.Location = location;
            }
            else
            {
                // Without keepLocation, the rectangle starts from the parent placeholder's
                // rectangle, read from a handler built on a deep clone so the real placeholder is
                // not changed.
                if (Item.ParentPlaceholder != null)
                {
                    var cloned = Item.ParentPlaceholder.DeepClone<Item>();
                    using (var itemHandler = _itemHandlerFactory.CreateItemHandler(cloned) as BaseRectangleItemHandler)
                    {
                        rectangle = itemHandler.Rectangle;
                    }
                }
                // The resize mode then fits the source size into that rectangle; see
                // ApplyResizeMode for the factors.
                rectangle = ApplyResizeMode(rectangle, resizeMode, sourceWidth, sourceHeight, dpiX, dpiY);
            }
            // Alignment uses the parentPlaceholder argument, which can differ from
            // Item.ParentPlaceholder used above.
            if (parentPlaceholder != null)
            {
                RotatedRectangleF placeholderRectangle;
                // Again a deep clone is measured through a temporary handler, which is disposed
                // once its rectangle has been read.
                var cloned = parentPlaceholder.DeepClone<Item>();
                using (var clippedPlaceholderHandler = _itemHandlerFactory.CreateItemHandler(cloned) as BaseRectangleItemHandler)
                {
                    placeholderRectangle = clippedPlaceholderHandler.Rectangle;
                }

                // The offsets are computed from the centres and the size difference. For example,
                // a placeholder with CenterY 100 and height 80 holding content of height 40 gives
                // Top => 100 - 20 = 80, Center => 100, Bottom => 100 + 20 = 120. Any alignment
                // value not listed leaves CenterY unchanged.
                switch (parentPlaceholder.ContentVerticalAlignment)
                {
                    case PlaceholderItem.VerticalContentAlignment.Top:
                        rectangle.CenterY =
                            placeholderRectangle.CenterY - ((placeholderRectangle.Height - rectangle.Height)/2);
                        break;
                    case PlaceholderItem.VerticalContentAlignment.Center:
                        rectangle.CenterY = placeholderRectangle.CenterY;
                        break;
                    case PlaceholderItem.VerticalContentAlignment.Bottom:
                        rectangle.CenterY =
                            placeholderRectangle.CenterY + ((placeholderRectangle.Height - rectangle.Height)/2);
                        break;
                }

                // The horizontal offsets work the same way as the vertical ones. With CenterX 100,
                // a placeholder width of 80 and content width 40: Left => 80, Center => 100, Right
                // => 120. Any other alignment value leaves CenterX unchanged.
                switch (parentPlaceholder.ContentHorizontalAlignment)
                {
                    case PlaceholderItem.HorizontalContentAlignment.Left:
                        rectangle.CenterX = placeholderRectangle.CenterX -
                                            ((placeholderRectangle.Width - rectangle.Width)/2);
                        break;
                    case PlaceholderItem.HorizontalContentAlignment.Center:
                        rectangle.CenterX = placeholderRectangle.CenterX;
                        break;
                    case PlaceholderItem.HorizontalContentAlignment.Right:
                        rectangle.CenterX = placeholderRectangle.CenterX +
                                            ((placeholderRectangle.Width - rectangle.Width)/2);
                        break;
                }
            }

            // The final rectangle is written back through the Rectangle property, replacing the
            // item's canvas rectangle.
            Rectangle = rectangle;
        }

        private RotatedRectangleF ApplyResizeMode(RotatedRectangleF rectangle,
            PlaceholderItem.ResizeMode resizeMode, float? sourceWidth = null, float? sourceHeight = null, float? dpiX = null, float? dpiY = null)
        {
            // The default ratio of 1 applies to any mode not listed, so the rectangle takes the
            // source size unscaled.
            float ratio = 1;
            // The source size falls back to the handler's current Rectangle, not to the rectangle
            // passed in.
            float width = sourceWidth ?? Rectangle.Width;
            float height = sourceHeight ?? Rectangle.Height;

            // The factors relate the target rectangle to the source. For example, a 200x100 target
            // and a 400x400 source give 0.5 and 0.25: Adjust picks 0.25 (100x100, fits inside) and
            // Visible picks 0.5 (200x200, covers it).
            var xFactor = rectangle.Width / (sourceWidth ?? width);
            var yFactor = rectangle.Height / (sourceHeight ?? height);

            switch (resizeMode)
            {
                case PlaceholderItem.ResizeMode.Adjust:
                    ratio = Math.Min(xFactor, yFactor);
                    break;
                case PlaceholderItem.ResizeMode.Visible:
                    ratio = Math.Max(xFactor, yFactor);
                    break;
                case PlaceholderItem.ResizeMode.Fit:
                    // Fit converts the source pixel size to points only when both DPIs are given;
                    // otherwise the target rectangle is returned unchanged.
                    if (dpiX != null && dpiY != null)
                    {
                        rectangle.Width = dpiX.Value.ConvertPixelsToPoints(width);
                        rectangle.Height = dpiY.Value.ConvertPixelsToPoints(height);
                    }
                    return rectangle;
            }
            // The chosen ratio is applied to both sides, so the source's aspect ratio is kept.
            rectangle.Width = width * ratio;
            rectangle.Height = height * ratio;

            return rectangle;
        }
    }

}
