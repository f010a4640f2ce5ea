/*
 * Serves the HTTP endpoints behind a browser-side design viewer. It renders text items to images,
 * refreshes image, barcode and shape item state, builds color previews, resizes and streams cached
 * images and SVG previews, and serves fonts, CSS, fallback-font lists, license flags and embedded
 * resources. Most update endpoints follow one path: they turn the posted item JSON into an Item
 * with the injected serializer settings, get a handler from the factory, rebuild a Canvas from the
 * posted canvas data, and return the item together with the handler's data. The multi-call
 * endpoint sends its sub-requests into the same private update methods with bitmap rendering
 * turned on, then stacks the bitmaps into one cached PNG and disposes them. The file-serving
 * helpers share a static last-modified dictionary that decides If-Modified-Since answers.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using System.Web.Http.Cors;
using Dalrivex.DesignAtoms.Canvas;
using Dalrivex.DesignAtoms.Canvas.ItemHandlers;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.Common.Caching;
using Dalrivex.DesignAtoms.Common.ExternalConverter;
using Dalrivex.DesignAtoms.Common.Interfaces;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.ColorManagement;
using Dalrivex.DesignAtoms.ColorManagement.Storage;
using Dalrivex.DesignAtoms.Convert;
using Dalrivex.DesignAtoms.Controllers.Data;
using Dalrivex.DesignAtoms.Controllers.Helpers;
using Dalrivex.DesignAtoms.Exceptions;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.GmConverters;
using Dalrivex.DesignAtoms.Licensing;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Model.Color;
using Dalrivex.DesignAtoms.Model.Configuration;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Model.Math;
using Dalrivex.DesignAtoms.Rendering;
using Dalrivex.DesignAtoms.Services;
using ILogger = Dalrivex.DesignAtoms.Services.Logger.ILogger;
using IColorManagement = Dalrivex.DesignAtoms.ColorManagement.IColorManagement;
using IGmColorConverter = Dalrivex.DesignAtoms.ColorManagement.IGmColorConverter;
using Dalrivex.DesignAtoms.Services.Logger;
using Dalrivex.DesignAtoms.Storage;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.Codecs;
using NLog;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using JsonSerializer = Newtonsoft.Json.JsonSerializer;
using Bitmap = Dalrivex.GraphicsMill.Bitmap;
using Color = Dalrivex.DesignAtoms.Model.Color.Color;
using RgbColor = Dalrivex.GraphicsMill.RgbColor;
using PixelFormat = Dalrivex.GraphicsMill.PixelFormat;
using BlendMode = Dalrivex.DesignAtoms.Model.BlendMode;
using FileFormat = Dalrivex.DesignAtoms.Model.Configuration.FileFormat;

namespace Dalrivex.DesignAtoms.Controllers
{
    /// <summary>
    /// Lets a page on any origin call these routes, with any request header and any HTTP method.
    /// </summary>
    [EnableCors("*", "*", "*")]
    public class ViewerController : ApiController
    {
        /// <summary>
        /// Class-level NLog logger used for trace and error output. It is separate from the
        /// injected _ccLogger, which is only passed on to the Canvas and storage serializer objects
        /// built per request.
        /// </summary>
        private readonly Logger _logger = LogManager.GetCurrentClassLogger();

        private readonly IConfiguration _configuration;
        private readonly IFileCache _fileCache;
        private readonly ILogger _ccLogger;
        private readonly IItemHandlerFactory _itemHandlerFactory;
        private readonly IColorManagement _colorManagement;
        private readonly IMemoryCachingService _memoryCachingService;
        private readonly IGmColorConverter _gmColorConverter;
        private readonly IWatermarkItemsBuilder _watermarkItemsBuilder;
        private readonly IImageLoader _imageLoader;
        private readonly IFontService _fontService;
        /// <summary>
        /// Holds the same object as _fontService, cast to the extended interface, and is null when
        /// the injected service does not implement it. Only the Fonts endpoint uses it.
        /// </summary>
        private readonly IFontServiceExtended _fontServiceExt;
        private readonly ITextRenderer _textRenderer;
        private readonly IExternalConverter _externalConverter;
        /// <summary>
        /// Each ToObject&lt;Item&gt; call builds a JsonSerializer from these settings. The cast to
        /// a concrete item type after each call therefore depends on these settings producing that
        /// subtype. The multi-call JSON response is also written with them.
        /// </summary>
        private readonly JsonSerializerSettings _jsonSerializerSettings;
        private readonly Helpers.MobileTextEditorCssFontGenerator _fontGenerator;
        private readonly ISourceImageParamsReader _imageParamsReader;
        private readonly IFileCacheImageParamsReader _fileCacheImageParamsReader;
        private readonly ISvgReaderFactory _svgReaderFactory;
        private readonly IColorPreviewService _colorPreviewService;
        private readonly IColorProfileManager _colorProfileManager;
        /// <summary>
        /// Turns posted PreviewColorSettings into the rendering color settings used by previews,
        /// text rendering, barcodes and resizing.
        /// </summary>
        private readonly PreviewColorSettingsParser _previewColorSettingsParser;

        /// <summary>
        /// Stores the injected services and builds the three helpers that are not injected.
        /// Assignment order matters: _configuration, _fontService and _colorManagement are set
        /// before ExternalConverter, the CSS font generator and PreviewColorSettingsParser read
        /// them from their fields.
        /// </summary>
        public ViewerController(
            IConfiguration configuration,
            IFileCache fileCache,
            ILogger ccLogger,
            IItemHandlerFactory itemHandlerFactory,
            IWatermarkItemsBuilder watermarkItemsBuilder,
            IImageLoader imageLoader,
            IFontService fontService,
            ITextRenderer textRenderer,
            JsonSerializerSettings jsonSerializerSettings,
            ISourceImageParamsReader imageParamsReader,
            IFileCacheImageParamsReader fileCacheImageParamsReader,
            ISvgReaderFactory svgReaderFactory,
            IColorManagement colorManagement, 
            IGmColorConverter gmColorConverter,
            IColorPreviewService colorPreviewService,
            IMemoryCachingService memoryCachingService,
            IColorProfileManager colorProfileManager
            )
        {
            _configuration = configuration;
            _fileCache = fileCache;
            _ccLogger = ccLogger;
            _itemHandlerFactory = itemHandlerFactory;
            _watermarkItemsBuilder = watermarkItemsBuilder;
            _imageLoader = imageLoader;
            _fontService = fontService;
            _fontServiceExt = fontService as IFontServiceExtended;
            _textRenderer = textRenderer;
            _externalConverter = new ExternalConverter(_configuration);
            _jsonSerializerSettings = jsonSerializerSettings;
            _fontGenerator = new Helpers.MobileTextEditorCssFontGenerator(_fontService, _logger);
            _imageParamsReader = imageParamsReader;
            _fileCacheImageParamsReader = fileCacheImageParamsReader;
            _svgReaderFactory = svgReaderFactory;
            _colorManagement = colorManagement;
            _gmColorConverter = gmColorConverter;
            _colorPreviewService = colorPreviewService;
            _memoryCachingService = memoryCachingService;
            _colorProfileManager = colorProfileManager;
            _previewColorSettingsParser = new PreviewColorSettingsParser(_colorManagement);
        }

        /// <summary>
        /// Static, so one instance is shared by every controller instance in the process. Tasks
        /// started through this factory go to a limited-concurrency scheduler created with a level
        /// of 6.
        /// </summary>
        private static readonly TaskFactory _multiCallSubRequestTaskFactory = new TaskFactory(new LimitedConcurrencyLevelTaskScheduler(6));

        /// <summary>
        /// Converts the raw ColorData token to a Color array and rejects the request with 400 if
        /// the array is null, any entry is null, or ColorSettings is missing. For example, [red,
        /// null] gets 400, while an empty array passes and returns an empty Previews array. The
        /// profiles for every color are loaded once, and that one provider is shared by each
        /// GetPreview call.
        /// </summary>
        [HttpPost, Route("api/ccviewer/GetColorPreviews")]
        public async Task<GetColorPreviewsResponse> GetColorPreviews(GetColorPreviewsRequest request)
        {
            var colors = ((JToken) request.ColorData).ToObject<Color[]>(
                JsonSerializer.Create(_jsonSerializerSettings));

            if (colors == null || colors.Any(color => color == null) || request.ColorSettings == null)
            {
                throw new HttpResponseException(HttpStatusCode.BadRequest);
            }

            // The settings are parsed before the profiles load. Neither step needs HttpContext, so
            // resuming on any thread through ConfigureAwait(false) has no effect on the rest of
            // the method.
            var colorSettings = await _previewColorSettingsParser.Parse(request.ColorSettings).ConfigureAwait(false);

            var profilesProvider = await ColorProfilesPreloader
                .LoadProfilesOf(_colorProfileManager, colors)
                .ConfigureAwait(false);

            return new GetColorPreviewsResponse
            {
                Previews = colors.Select(color => _colorPreviewService.GetPreview(color, colorSettings, profilesProvider)).ToArray()
            };
        }

        /// <summary>
        /// Single-color form of GetColorPreviews. A null color or missing ColorSettings gives 400.
        /// Here the color settings are parsed inside the object initializer, after the color's
        /// profile has loaded.
        /// </summary>
        [HttpPost, Route("api/ccviewer/GetColorPreview")]
        public async Task<GetColorPreviewResponse> GetColorPreview(GetColorPreviewRequest request)
        {
            var color = ((JToken)request.ColorData).ToObject<Color>(
                JsonSerializer.Create(_jsonSerializerSettings));

            if (color == null || request.ColorSettings == null)
            {
                throw new HttpResponseException(HttpStatusCode.BadRequest);
            }

            var profilesProvider = await ColorProfilesPreloader
                .LoadProfileOf(_colorProfileManager, color)
                .ConfigureAwait(false);

            return new GetColorPreviewResponse
            {
                Preview = _colorPreviewService.GetPreview(color,
                    await _previewColorSettingsParser.Parse(request.ColorSettings).ConfigureAwait(false),
                    profilesProvider)
            };
        }

        /// <summary>
        /// Runs several item updates in one round trip. Each sub-request is dispatched by method
        /// name with bitmap rendering on. Successful results are returned, and their in-memory text
        /// bitmaps are stitched into one combined cached image described by
        /// CombinedImageDescription.
        /// </summary>
        [HttpPost, Route("api/ccviewer/UpdateByMultiCallRequest")]
        public async Task<IHttpActionResult> UpdateByMultiCallRequest([FromBody] MultiCallRequest request)
        {
            _logger.TraceExt("ViewerController.UpdateByMultiCallRequest start");
            
            // Read before any await. The continuations below run with ConfigureAwait(false), and
            // HttpContext.Current is not carried onto those threads.
            var removeColorProfile = IsChrome(HttpContext.Current.Request);

            // A null Items list becomes an empty task array. ToArray starts every sub-request
            // right away, so the sub-requests run at the same time rather than one after another.
            var subRequestTasks = (request.Items?.Select(i => ProcessSubRequest(i, removeColorProfile)) ?? new Task<MultiCallResponseItem>[0])
                .ToArray();

            _logger.TraceExt("ViewerController.UpdateByMultiCallRequest all processing tasks started. Waiting ...");

            // ProcessSubRequest catches its own exceptions and marks them with Error, so this wait
            // does not throw for a failed sub-request, and every t.Result below is available.
            await Task.WhenAll(subRequestTasks).ConfigureAwait(false);

            _logger.TraceExt("ViewerController.UpdateByMultiCallRequest All processing tasks completed.");

            // handle good bitmaps 
            var successfulSubRequestTasks = subRequestTasks.Where(t => !t.Result.Error).ToList();
            // Failed sub-requests are left out of both the combined image and the response Items;
            // their messages were only logged. A Result can still be null, for example for
            // UpdateByColorData items, which fill StringResult instead.
            var updateHandlerResponses = successfulSubRequestTasks.Select(t => t.Result.Result).ToList();
            try
            {
                _logger.TraceExt("ViewerController.UpdateByMultiCallRequest Creating combined bitmap.");

                // Built only when at least one sub-request succeeded; otherwise the description is
                // null. PrepareCombinedBitmap copies pixels from the bitmaps, so it must run
                // before the finally block disposes them.
                var combinedImageDescription = updateHandlerResponses.Any() ? PrepareCombinedBitmap(updateHandlerResponses) : null;
                
                _logger.TraceExt("ViewerController.UpdateByMultiCallRequest Combined bitmap created.");

                var multiCallResponse = new MultiCallResponse
                {
                    Items = successfulSubRequestTasks.Select(t => t.Result).ToArray(),
                    CombinedImageDescription = combinedImageDescription
                };

                _logger.TraceExt("ViewerController.UpdateByMultiCallRequest new JsonSerializerSettings");

                _logger.TraceExt("ViewerController.UpdateByMultiCallRequest end");

                return Json(multiCallResponse, _jsonSerializerSettings);
            }
            finally
            {
                // dispose all intermediate bitmaps 
                foreach (var updateHandlerResponse in updateHandlerResponses)
                {
                    // Runs whether or not combining or serialization setup throws. Bitmaps that
                    // were spilled to the cache as large images are already disposed and set to
                    // null, which the null-conditional skips.
                    updateHandlerResponse?.ImageBitmap?.Dispose();
                }
            }
        }

        /// <summary>
        /// Single-item endpoint. It passes renderToBitmap false, so the text is rendered straight
        /// to a file in the cache, and the response carries that cache id with no bitmap.
        /// </summary>
        [HttpPost, Route("api/ccviewer/UpdateArchedTextItemHandler")]
        public Task<UpdateHandlerResponse> UpdateArchedTextItemHandler(UpdateHandlerRequest request)
        {
            var removeColorProfile = IsChrome(HttpContext.Current.Request);
            return UpdateArchedTextItemHandler(request, removeColorProfile, false);
        }

        /// <summary>
        /// Same flow as the arched variant. The user-agent check decides whether the color profile
        /// is removed from the rendered output.
        /// </summary>
        [HttpPost, Route("api/ccviewer/UpdatePlainTextItemHandler")]
        public Task<UpdateHandlerResponse> UpdatePlainTextItemHandler([FromBody] UpdateHandlerRequest request)
        {
            bool removeColorProfile = IsChrome(HttpContext.Current.Request);
            return UpdatePlainTextItemHandler(request, removeColorProfile, false);
        }

        /// <summary>
        /// Forwards to the private overload that renders auto-scaled text to a cache file.
        /// </summary>
        [HttpPost, Route("api/ccviewer/UpdateAutoScaledTextItemHandler")]
        public Task<UpdateHandlerResponse> UpdateAutoScaledTextItemHandler([FromBody] UpdateHandlerRequest request)
        {
            bool removeColorProfile = IsChrome(HttpContext.Current.Request);
            return UpdateAutoScaledTextItemHandler(request, removeColorProfile, false);
        }

        /// <summary>
        /// Forwards to the private overload. That overload is the only text path that also applies
        /// the posted ItemHandlerData to the handler.
        /// </summary>
        [HttpPost, Route("api/ccviewer/UpdateCurvedTextItemHandler")]
        public Task<UpdateHandlerResponse> UpdateCurvedTextItemHandler([FromBody] UpdateHandlerRequest request)
        {
            bool removeColorProfile = IsChrome(HttpContext.Current.Request);
            return UpdateCurvedTextItemHandler(request, removeColorProfile, false);
        }

        /// <summary>
        /// Forwards to the private bounded-text overload with file rendering.
        /// </summary>
        [HttpPost, Route("api/ccviewer/UpdateBoundedTextItemHandler")]
        public Task<UpdateHandlerResponse> UpdateBoundedTextItemHandler([FromBody] UpdateHandlerRequest request)
        {
            bool removeColorProfile = IsChrome(HttpContext.Current.Request);
            return UpdateBoundedTextItemHandler(request, removeColorProfile, false);
        }

        /// <summary>
        /// Forwards to the private path-bounded-text overload with file rendering.
        /// </summary>
        [HttpPost, Route("api/ccviewer/UpdatePathBoundedTextItemHandler")]
        public Task<UpdateHandlerResponse> UpdatePathBoundedTextItemHandler([FromBody] UpdateHandlerRequest request)
        {
            var removeColorProfile = IsChrome(HttpContext.Current.Request);
            return UpdatePathBoundedTextItemHandler(request, removeColorProfile, false);
        }

        /// <summary>
        /// Sends color data through the storage JsonSerializer: it is read as ItemColorData entries
        /// and written back, so the client gets the data in the form that serializer produces. A
        /// new serializer is built on each call.
        /// </summary>
        [HttpPost, Route("api/ccviewer/UpdateByColorData")]
        public string UpdateByColorData([FromBody] UpdateColorsRequest request)
        {
            var serializer = new Storage.JsonSerializer(_configuration, _fileCache, _ccLogger, _colorManagement);
            var colors = serializer.Deserialize< ItemColorData[]>(request.ColorData);
            return serializer.Serialize(colors);
        }

        /// <summary>
        /// Refreshes an image item through the image loader. The handler's NeedToDownloadImage and
        /// TakeIntoAccountImageDpi flags, together with the request size, aspect and URL, steer the
        /// refresh. A fixed 72×72 dpi is passed.
        /// </summary>
        [HttpPost, Route("api/ccviewer/UpdateImageItemHandler")]
        public UpdateHandlerResponse UpdateImageItemHandler([FromBody] UpdateImageHandlerRequest request)
        {
            var item = (ImageItem)((JToken)request.ItemData)
                .ToObject<Item>(JsonSerializer.Create(_jsonSerializerSettings));
            
            var itemHandler = _itemHandlerFactory.CreateItemHandler(item) as ImageItemHandler;

            // Posted handler data is applied only when the source is missing or is not a
            // Collection. For collection sources, the handler keeps whatever Data the factory gave
            // it.
            if (item.Source == null || item.Source.Type != ImageItem.ImageSource.SourceType.Collection)
            {
                itemHandler.Data = request.ItemHandlerData;
            }

            int dpiX = 72;
            int dpiY = 72;

            _imageLoader.Update(item, itemHandler.NeedToDownloadImage, request.ActualSize, request.PreserveAspectRatio, itemHandler.TakeIntoAccountImageDpi, request.Url, dpiX, dpiY);

            return new UpdateHandlerResponse { ItemHandlerData = itemHandler.Data, Item = item };
        }

        /// <summary>
        /// Encodes a barcode item and, when needed, creates a stub image in its place.
        /// ItemHandlerData must be a JSON object, because JObject.Parse reads the optional dpi,
        /// size, stubPostScriptName, stubText and errorText keys from it.
        /// </summary>
        [HttpPost, Route("api/ccviewer/UpdateBarcodeItemHandler")]
        public async Task<UpdateHandlerResponse> UpdateBarcodeItemHandler([FromBody] UpdateHandlerRequest request)
        {
            var canvas = new Canvas.Canvas(_configuration, _fileCache, _ccLogger, _colorManagement) { Data = request.CanvasData };

            var item = (BarcodeItem)((JToken)request.ItemData)
                .ToObject<Item>(JsonSerializer.Create(_jsonSerializerSettings));
            var itemHandler = (BarcodeItemHandler)_itemHandlerFactory.CreateItemHandler(item);
            itemHandler.Data = request.ItemHandlerData;

            // The handler goes into the first layer of the canvas rebuilt from CanvasData. When
            // that canvas has no layers, a new layer is made and appended, so the handler is
            // always attached before encoding.
            var layer = (canvas.Layers.Count > 0) ? canvas.Layers[0] : new Layer();
            layer.ItemHandlers.Add(itemHandler);

            if (!canvas.Layers.Contains(layer))
            {
                canvas.Layers.Add(layer);
            }

            var data = JObject.Parse(request.ItemHandlerData);
            // When the handler data has no "dpi" key, 300 is used.
            var resolution = data["dpi"]?.ToObject<int>() ?? 300;

            var isLinePerimetryBarcode = item.BarcodeFormat == WritableBarcodeFormat.CODE_128;
            // Size updating is turned on only for CODE_128 items where both the edge resize grips
            // and the arbitrary corner grips are disabled. Any other format, or either grip
            // allowed, leaves updateSize false.
            var isResizeLocked = isLinePerimetryBarcode && !item.ManipulationPermissions.ResizeGrips.Edge && !item.ManipulationPermissions.ResizeGrips.CornerArbitrary;

            var profilesProvider = await ColorProfilesPreloader
                .LoadProfilesOf(_colorProfileManager, item.GetAllColors())
                .ConfigureAwait(false);

            // A request without ColorSettings falls back to the default preview settings of color
            // management. The same rule appears in every text update method.
            var colorSettings = request.ColorSettings == null
                ? _colorManagement.DefaultPreviewColorSettings
                : await _previewColorSettingsParser.Parse(request.ColorSettings).ConfigureAwait(false);

            itemHandler.Encode(resolution, profilesProvider, colorSettings, useRgbColorSpace: false, updateSize: isResizeLocked);

            // An explicit "size" wins. Otherwise the larger rectangle side is used, truncated to
            // an int. For example, a 120.7×40.2 rectangle gives max(120, 40) = 120.
            var stubTextSize = data["size"]?.ToObject<int>() ?? Math.Max((int)itemHandler.Rectangle.Width, (int)itemHandler.Rectangle.Height);
            var fontPostScriptName = data["stubPostScriptName"]?.ToString();

            // Blank content gets a black stub that reads stubText, or "No data" when none is
            // given. A handler error message with non-blank content gets a red stub that reads
            // errorText, or "Error". Only one of the two file ids is set.
            if (string.IsNullOrWhiteSpace(item.BarcodeContent))
            {
                itemHandler.StubTextImageFileId = itemHandler.CreateStubTextImage(resolution, stubTextSize, data["stubText"]?.ToString() ?? "No data", RgbColor.Black, fontPostScriptName);
            }
            else if (!string.IsNullOrWhiteSpace(itemHandler.ErrorMessage))
            {
                itemHandler.ErrorTextImageFileId = itemHandler.CreateStubTextImage(resolution, stubTextSize, data["errorText"]?.ToString() ?? "Error", RgbColor.Red, fontPostScriptName);
            }

            return new UpdateHandlerResponse { ItemHandlerData = itemHandler.Data, Item = item };
        }

        /// <summary>
        /// No rendering is done. The posted handler data is assigned, and the response returns
        /// whatever the handler's Data getter then produces, together with the deserialized shape
        /// item.
        /// </summary>
        [HttpPost, Route("api/ccviewer/UpdateShapeItemHandler")]
        public UpdateHandlerResponse UpdateShapeItemHandler([FromBody] UpdateHandlerRequest request)
        {
            var item = (ShapeItem)((JToken)request.ItemData)
                .ToObject<Item>(JsonSerializer.Create(_jsonSerializerSettings));

            var itemHandler = (ShapeItemHandler)_itemHandlerFactory.CreateItemHandler(item);
            itemHandler.Data = request.ItemHandlerData;

            return new UpdateHandlerResponse { ItemHandlerData = itemHandler.Data, Item = item };
        }

        /// <summary>
        /// A null ImageId returns a size with both fields null. An id missing from the file cache
        /// throws FileNotFoundException. Otherwise the size is read through the file-cache params
        /// reader for the given page, and the DPI values read alongside it are dropped.
        /// </summary>
        [HttpPost, Route("api/ccviewer/GetImageSize")]
        public NullAbleSize GetImageSize([FromBody] GetImageSizeRequest request)
        {
            if (request.ImageId == null)
            {
                return new NullAbleSize();
            }

            if (!_fileCache.FileExists(request.ImageId))
            {
                throw new FileNotFoundException();
            }

            Size size;
            float dpiX, dpiY;
            ImageUtils.GetImageSize(_fileCacheImageParamsReader, request.ImageId, request.PageIndex, out size, out dpiX, out dpiY);

            return new NullAbleSize { Width = size.Width, Height = size.Height };
        }

        /// <summary>
        /// Nullable fields, so "no image" reaches the client as null width and height rather than
        /// 0×0.
        /// </summary>
        public class NullAbleSize
        {
            public int? Width;
            public int? Height;
        }


        /// <summary>
        /// Parses SVG path data into the model Path and returns its bounding rectangle. A null
        /// request or null path string throws ArgumentNullException before parsing.
        /// </summary>
        [HttpPost, Route("api/ccviewer/GetShapeBounds")]
        public RectangleF GetShapeBounds(GetShapeBoundsRequest request)
        {
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }

            if (request.Path == null)
            {
                throw new ArgumentNullException("Path");
            }

            var shapePath = Dalrivex.DesignAtoms.Model.Math.Path.FromSvgString(request.Path);

            return shapePath.GetBounds();
        }

        /// <summary>
        /// The name is matched case-insensitively, so "Background" and "background" both serve the
        /// embedded GIF. Any other name gives 404.
        /// </summary>
        [HttpGet, Route("api/ccviewer/resource")]
        public HttpResponseMessage Resource(string image)
        {
            switch (image.ToLowerInvariant())
            {
                case "background":
                    return GetResource("Dalrivex.DesignAtoms.Resources.Background.gif");
                case "waitclock":
                    return GetResource("Dalrivex.DesignAtoms.Resources.WaitClock.gif");
                default:
                    throw new HttpResponseException(HttpStatusCode.NotFound);
            }
        }

        /// <summary>
        /// Serves the cached PNG whose file id is in the "f" parameter, which is where text
        /// rendered to file is read back from.
        /// </summary>
        [HttpGet, Route("api/ccviewer/txt")]
        public HttpResponseMessage Txt()
        {
            return ReturnTextImage(HttpContext.Current);
        }

        /// <summary>
        /// Streams a resized thumbnail of a cached image. Every exception, including cancellation
        /// and a missing or unparsable source, is logged and becomes 404 rather than an error
        /// status.
        /// </summary>
        [HttpGet, Route("api/ccviewer/img")]
        public async Task<HttpResponseMessage> Img(CancellationToken token)
        {
            try
            {
                var sourceFileId = ParseImageFileId(HttpContext.Current);
                var resizeOptions = await ParseResizeOptions(HttpContext.Current, sourceFileId).ConfigureAwait(false);
                // Marks the source as recently used in the file cache before the resize.
                _fileCache.UpdateLastAccessTime(sourceFileId);

                var imageResizer = new ImageResizer(_configuration, _fileCache, _fontService, _externalConverter, _svgReaderFactory, _gmColorConverter, _colorManagement);
                var thumbnailId = await imageResizer.GetThumbnail(resizeOptions, token).ConfigureAwait(false);

                return ReturnFile(HttpContext.Current, thumbnailId, ImageUtils.GetImageMimeType(resizeOptions.FileFormat));
            }
            catch (System.Exception exception)
            {
                _logger.ErrorExt(exception, "Exception in Img");
                return new HttpResponseMessage(HttpStatusCode.NotFound);
            }
        }

        /// <summary>
        /// Serves the cached file named by "f" as text/plain.
        /// </summary>
        [HttpGet, Route("api/ccviewer/pth")]
        public HttpResponseMessage Pth()
        {
            return ReturnPath(HttpContext.Current);
        }

        /// <summary>
        /// SVGs that contain text are handed to Img and so get the raster thumbnail path. Other
        /// SVGs get an uncompressed SVG preview. No await comes before the Img call, so Img still
        /// starts on the request thread, where its own HttpContext.Current reads work.
        /// </summary>
        [HttpGet, Route("api/ccviewer/svg")]
        public async Task<HttpResponseMessage> Svg(CancellationToken cancellationToken)
        {
            var context = HttpContext.Current;
            var fileId = ParseImageFileId(context);

            if (IsSvgContainsText(fileId))
            {
                return await Img(cancellationToken).ConfigureAwait(false);
            }

            var options = await ParseResizeOptions(context, fileId, FileFormat.SvgUncompressed).ConfigureAwait(false);
            var preview = GetSvgPreview(fileId, options, cancellationToken);
            return ReturnFile(context, preview, "image/svg+xml");
        }

        [HttpPost, Route("api/ccviewer/GetWatermarkItems")]
        public Container GetWatermarkItems([FromBody] GetWatermarkItemsRequest request)
        {
            // Watermark items are built only when the watermark config makes them visible on the
            // canvas. Otherwise an empty container is returned. Either way the container is
            // locked.
            var watermarkItems = request.WatermarkConfig.Visibility.Canvas
                ? _watermarkItemsBuilder.GetWatermarkItems(request.Width, request.Height, request.WatermarkConfig, CanvasType.ClientCanvas, true)
                : new List<Item>();
            return new Container(watermarkItems) {Locked = true};
        }

        /// <summary>
        /// Request body for GetWatermarkItems: the canvas width and height plus the watermark
        /// configuration.
        /// </summary>
        public class GetWatermarkItemsRequest
        {
            public float Width { get; set; }
            public float Height { get; set; }
            public WatermarkConfig WatermarkConfig { get; set; }
        }

        /// <summary>
        /// Bound from the request for CssFonts: the requested PostScript names, a mode flag, and
        /// the base URL given to the CSS generator.
        /// </summary>
        public class FontsMethodData
        {
            public IEnumerable<string> requestedFontsByPsName;
            public bool advancedMode;
            public string baseUrl;
        }

        /// <summary>
        /// Returns the compressed font stream for a PostScript name, or 404 when the service
        /// returns null. Ownership of the stream passes to the response content.
        /// </summary>
        [HttpGet, Route("api/ccviewer/fonts/{psName}")]
        public async Task<HttpResponseMessage> Fonts(string psName)
        {
            var compressedFontStream = await _fontServiceExt.GetCompressedFontStreamAsync(psName).ConfigureAwait(false);
            
            if (compressedFontStream == null)
            {
                return new HttpResponseMessage(HttpStatusCode.NotFound);
            }

            return StreamToResponse(compressedFontStream, "application/octet-stream");
        }

        /// <summary>
        /// Payload for GetFallbackFonts: the usable font names and any warning text collected while
        /// checking them.
        /// </summary>
        private class FallbackFontsResult
        {
            public string[] Fonts { get; set; }

            public string Message { get; set; }
        }

        /// <summary>
        /// Logs any collected warnings and also returns them to the client in Message. An empty
        /// Message means every configured fallback font passed, so nothing is logged. Serialization
        /// uses JsonConvert defaults, not the controller's settings.
        /// </summary>
        [HttpGet, Route("api/ccviewer/GetFallbackFonts")]
        public HttpResponseMessage GetFallbackFonts()
        {
            var result = GetFallbackFontsResult();

            if (!string.IsNullOrEmpty(result.Message))
            {
                _logger.WarnExt(result.Message);
            }

            string json = Newtonsoft.Json.JsonConvert.SerializeObject(result);

            return new HttpResponseMessage(HttpStatusCode.OK) {Content = new StringContent(json, Encoding.UTF8, "application/json")};
        }

        [HttpGet, Route("api/ccviewer/license")]
        public HttpResponseMessage GetLicense()
        {
            // Flag values come straight from License. The expiration is first turned into a
            // millisecond timestamp and then into a JSON UTC date string by TimeUtils.
            var json = JsonConvert.SerializeObject(new
            {
                IsTrial = License.IsTrial,
                IsDeveloper = License.IsDeveloper,
                IsDesktopOnly = License.IsDesktopOnly,
                IsEnterprise = License.IsEnterprise,
                ExpirationDate = TimeUtils.JsonUtcDateString(TimeUtils.MilliTimeStampFromCompEra(License.ExpirationDate))
            });

            return new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(json, Encoding.UTF8, "application/json") };
        }

        [HttpGet, HttpPost]
        public HttpResponseMessage CssFonts(FontsMethodData data)
        {
            // Returns the CSS text that the font generator produces for the requested names, with
            // a text/css content type.
            return CssResponse(_fontGenerator.GetFonts(data.requestedFontsByPsName, data.advancedMode, data.baseUrl));
        }

        /// <summary>
        /// Resolves a font key to a registered font path and streams the file with a MIME type
        /// chosen from its path. An unregistered key throws ArgumentException. On any failure the
        /// opened stream is closed and the exception rethrown. On success the response owns the
        /// stream.
        /// </summary>
        [HttpGet]
        public async Task<HttpResponseMessage> GetCssFont(string fontKey)
        {
            Stream fontStream = null;
            try
            {
                string fontFileName = _fontService.GetFontPath(fontKey);

                if (string.IsNullOrWhiteSpace(fontFileName))
                {
                    throw new ArgumentException($"Font key ({fontKey} is not registered)");
                }

                fontStream = await _fontService.GetFontStreamByPathAsync(fontFileName).ConfigureAwait(false);
                string mime = FontService.GetFontMimeType(fontFileName);
                return StreamToResponse(fontStream, mime);
            }
            catch (System.Exception)
            {
                fontStream?.Close();
                throw;
            }
        }

        /// <summary>
        /// Reads the file id from "f" and serves it as PNG through ReturnFile, which checks
        /// existence and client caching first.
        /// </summary>
        private HttpResponseMessage ReturnTextImage(HttpContext context)
        {
            var fileId = context.Request["f"];
            return ReturnFile(context, fileId, "image/png");
        }

        /// <summary>
        /// Serves an embedded GIF resource through the file cache. On the first request the
        /// resource is copied into the cache under its resource name, and later requests read the
        /// cached copy. The content type is always image/gif.
        /// </summary>
        private HttpResponseMessage GetResource(string resource)
        {
            var stream = _fileCache.GetReadStream(resource, false);
            if (stream == null)
            {
                using (var resourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resource))
                {
                    _fileCache.AddFileWithId(resource, resourceStream, false);
                }

                stream = _fileCache.GetReadStream(resource, false);
            }

            return new HttpResponseMessage(HttpStatusCode.OK)
            {
                Content = new StreamContent(stream)
                {
                    Headers = {ContentType = new MediaTypeHeaderValue("image/gif")}
                }
            };
        }

        /// <summary>
        /// Shared text-update pattern: deserialize the item, create its handler, pick the color
        /// settings, rebuild the canvas from CanvasData, render, then build the response. In this
        /// variant the posted ItemHandlerData is not applied to the handler.
        /// </summary>
        private async Task<UpdateHandlerResponse> UpdatePathBoundedTextItemHandler([FromBody]UpdateHandlerRequest request, bool removeColorProfile, bool renderToBitmap = false)
        {
            var pathBoundedTextItem = (PathBoundedTextItem)((JToken)request.ItemData)
                .ToObject<Item>(JsonSerializer.Create(_jsonSerializerSettings));
            
            var pathBoundedText = (PathBoundedTextItemHandler)CreateItemHandler(pathBoundedTextItem);
            
            var colorSettings = request.ColorSettings == null
                ? _colorManagement.DefaultPreviewColorSettings
                : await _previewColorSettingsParser.Parse(request.ColorSettings).ConfigureAwait(false);

            var canvas = new Canvas.Canvas(_configuration, _fileCache, _ccLogger, _colorManagement) {Data = request.CanvasData};

            await UpdateTextItemHandler(pathBoundedText, canvas, removeColorProfile, renderToBitmap, colorSettings).ConfigureAwait(false);

            return ToUpdateHandlerResponse(pathBoundedTextItem, pathBoundedText);
        }

        /// <summary>
        /// Zoom 0 is rejected because the render resolution is ScreenXDpi × Zoom. For example, 96
        /// dpi at zoom 1.5 renders at 144, while zoom 0 would give 0. The rendering itself runs on
        /// the thread pool through Task.Run.
        /// </summary>
        private async Task UpdateTextItemHandler(BaseTextItemHandler itemHandler, ICanvas canvas, bool removeColorProfile, bool renderToBitmap, Dalrivex.DesignAtoms.ColorManagement.IRenderingColorSettings textImageColorSettings)
        {
            if (canvas.Zoom == 0)
            {
                throw new ViewerControllerException(string.Format("Invalid zoom value: {0}", canvas.Zoom));
            }

            await Task.Run(async () =>
            {
                await UpdateTextItemHandlerImpl(itemHandler, canvas, removeColorProfile, renderToBitmap, textImageColorSettings).ConfigureAwait(false);
            })
            .ConfigureAwait(false);
        }

        /// <summary>
        /// Puts the handler on the canvas, sizes it, loads the color profiles of its colors, then
        /// renders. With renderToBitmap the result is an in-memory bitmap, which may be spilled to
        /// the cache; without it, the result is only a cache file id. Either way CurrentTextImage
        /// holds the outcome.
        /// </summary>
        private async Task UpdateTextItemHandlerImpl(BaseTextItemHandler itemHandler, ICanvas canvas, bool removeColorProfile, bool renderToBitmap, IRenderingColorSettings textImageColorSettings)
        {
            var layer = (canvas.Layers.Count > 0) ? canvas.Layers[0] : new Layer();
            layer.ItemHandlers.Add(itemHandler);

            if (!canvas.Layers.Contains(layer))
            {
                canvas.Layers.Add(layer);
            }

            var clearItemText = false;
            var item = itemHandler.Item;
            // An empty placeholder is measured and rendered with its OriginalText, so the user
            // sees the hint. The text is blanked again at the end, so the returned item still
            // reads as empty.
            if (item.IsTextPlaceholder && itemHandler.IsEmpty)
            {
                item.Text = item.OriginalText;
                clearItemText = true;
            }

            // Runs before rendering so that the render uses the handler's updated size.
            itemHandler.UpdateSize();

            var profilesProvider = await ColorProfilesPreloader
                .LoadProfilesOf(_colorProfileManager, item.GetAllColors())
                .ConfigureAwait(false);

            if (renderToBitmap)
            {
                bool? textCropped;
                string cacheFileId;

                // Also returns whether the text was cropped and the cache id under which a large
                // result is stored.
                itemHandler.CurrentTextImage.ImageBitmap = _textRenderer.RenderToBitmap(
                    itemHandler,
                    canvas.ScreenXDpi * canvas.Zoom,
                    removeColorProfile,
                    textImageColorSettings,
                    profilesProvider,
                    out textCropped,
                    out cacheFileId);

                itemHandler.CurrentTextImage.TextCropped = textCropped;
                itemHandler.CurrentTextImage.CacheFileId = cacheFileId;

                // Bitmaps at or above the pixel threshold are saved to the cache under
                // cacheFileId, disposed and nulled, and flagged IsLargeBitmap.
                // PrepareCombinedBitmap then lists them in LargeImagesIds instead of stitching
                // them into the combined image.
                if (IsLargeBitmap(itemHandler.CurrentTextImage.ImageBitmap))
                {
                    _fileCache.WriteToStream(cacheFileId, stream =>
                    {
                        itemHandler.CurrentTextImage.ImageBitmap.Save(stream, ImageUtils.GetWriterSettings(TextRenderer.FileFormat));
                    });
                    itemHandler.CurrentTextImage.IsLargeBitmap = true;
                    itemHandler.CurrentTextImage.ImageBitmap.Dispose();
                    itemHandler.CurrentTextImage.ImageBitmap = null;
                }
            }
            else
            {
                bool? textCropped;
                var cacheFileId = _textRenderer.RenderToFile(
                    itemHandler,
                    canvas.ScreenXDpi * canvas.Zoom,
                    textImageColorSettings,
                    profilesProvider,
                    out textCropped);

                itemHandler.CurrentTextImage.TextCropped = textCropped;
                itemHandler.CurrentTextImage.CacheFileId = cacheFileId;
            }

            if (clearItemText)
            {
                item.Text = "";
            }
        }

        /// <summary>
        /// When the factory is the concrete ItemHandlerFactory, its two-argument overload is called
        /// with true. The interface call is used when the factory is another type, or when that
        /// overload returns null.
        /// </summary>
        private ItemHandler CreateItemHandler(Item item)
        {
            return (_itemHandlerFactory as ItemHandlerFactory)?.CreateItemHandler(item, true) ?? _itemHandlerFactory.CreateItemHandler(item);
        }

        /// <summary>
        /// True only when the user agent is present and contains "Chrome" but not "Edge". A null
        /// agent gives false. An agent string with both tokens also gives false. Without an
        /// argument it reads the current request.
        /// </summary>
        private static bool IsChrome(HttpRequest currentRequest = null)
        {
            currentRequest = currentRequest ?? HttpContext.Current.Request;
            return currentRequest.UserAgent != null && currentRequest.UserAgent.Contains("Chrome") && !currentRequest.UserAgent.Contains("Edge");
        }

        private async Task<UpdateHandlerResponse> UpdateBoundedTextItemHandler(UpdateHandlerRequest request, bool removeColorProfile, bool renderToBitmap = false)
        {
            var boundedTextItem = (BoundedTextItem)((JToken)request.ItemData)
                .ToObject<Item>(JsonSerializer.Create(_jsonSerializerSettings));

            var boundedText = (BoundedTextItemHandler)CreateItemHandler(boundedTextItem);

            var colorSettings = request.ColorSettings == null
                ? _colorManagement.DefaultPreviewColorSettings
                : await _previewColorSettingsParser.Parse(request.ColorSettings).ConfigureAwait(false);

            var canvas = new Canvas.Canvas(_configuration, _fileCache, _ccLogger, _colorManagement) {Data = request.CanvasData};

            await UpdateTextItemHandler(boundedText, canvas, removeColorProfile, renderToBitmap, colorSettings).ConfigureAwait(false);

            return ToUpdateHandlerResponse(boundedTextItem, boundedText);
        }

        /// <summary>
        /// Copies the render outcome into the response. In file mode ImageBitmap is null, and for
        /// spilled large bitmaps IsLargeBitmap is true with a null bitmap.
        /// </summary>
        private UpdateHandlerResponse ToUpdateHandlerResponse(BaseTextItem item, BaseTextItemHandler itemHandler)
        {
            return new UpdateHandlerResponse
                       {
                           ItemId = item.Id,
                           ItemHandlerData = itemHandler.Data,
                           ImageFileCacheId = itemHandler.CurrentTextImage.CacheFileId,
                           Item = item,
                           ImageBitmap = itemHandler.CurrentTextImage.ImageBitmap,
                           IsLargeBitmap = itemHandler.CurrentTextImage.IsLargeBitmap
                       };
        }

        /// <summary>
        /// Curved-text variant. It traces the full request and is the only text path that copies
        /// the posted ItemHandlerData into the handler before rendering.
        /// </summary>
        private async Task<UpdateHandlerResponse> UpdateCurvedTextItemHandler([FromBody]UpdateHandlerRequest request, bool removeColorProfile, bool renderToBitmap = false)
        {
            _logger.TraceExt($"UpdateCurvedTextItemHandler\n\r" +
                      $"CanvasData:\n\r{request.CanvasData}\n\r" +
                      $"ItemData\n\r{request.ItemData}\n\r" +
                      $"ItemHandlerData:\n\r{request.ItemHandlerData}");

            var curvedTextItem = (CurvedTextItem)((JToken)request.ItemData)
                .ToObject<Item>(JsonSerializer.Create(_jsonSerializerSettings));
            
            var curvedTextItemHandler = (CurvedTextItemHandler)CreateItemHandler(curvedTextItem);
            curvedTextItemHandler.Data = request.ItemHandlerData;

            var colorSettings = request.ColorSettings == null
                ? _colorManagement.DefaultPreviewColorSettings
                : await _previewColorSettingsParser.Parse(request.ColorSettings).ConfigureAwait(false);

            var canvas = new Canvas.Canvas(_configuration, _fileCache, _ccLogger, _colorManagement) { Data = request.CanvasData };

            await UpdateTextItemHandler(curvedTextItemHandler, canvas, removeColorProfile, renderToBitmap, colorSettings).ConfigureAwait(false);

            return ToUpdateHandlerResponse(curvedTextItem, curvedTextItemHandler);
        }

        /// <summary>
        /// Auto-scaled text variant of the shared pattern. The handler keeps the factory's data.
        /// </summary>
        private async Task<UpdateHandlerResponse> UpdateAutoScaledTextItemHandler([FromBody]UpdateHandlerRequest request, bool removeColorProfile, bool renderToBitmap = false)
        {
            var autoScaledTextItem = (AutoScaledTextItem)((JToken)request.ItemData)
                .ToObject<Item>(JsonSerializer.Create(_jsonSerializerSettings));

            var autoScaledText = (AutoScaledTextItemHandler)CreateItemHandler(autoScaledTextItem);

            var colorSettings = request.ColorSettings == null
                ? _colorManagement.DefaultPreviewColorSettings
                : await _previewColorSettingsParser.Parse(request.ColorSettings).ConfigureAwait(false);

            var canvas = new Canvas.Canvas(_configuration, _fileCache, _ccLogger, _colorManagement) { Data = request.CanvasData };

            await UpdateTextItemHandler(autoScaledText, canvas, removeColorProfile, renderToBitmap, colorSettings).ConfigureAwait(false);

            return ToUpdateHandlerResponse(autoScaledTextItem, autoScaledText);
        }

        /// <summary>
        /// Plain text variant of the shared pattern. The cast fails if the posted item is not a
        /// PlainTextItem.
        /// </summary>
        private async Task<UpdateHandlerResponse> UpdatePlainTextItemHandler(UpdateHandlerRequest request, bool removeColorProfile, bool renderToBitmap = false)
        {
            var plainTextItem = (PlainTextItem)((JToken)request.ItemData)
                .ToObject<Item>(JsonSerializer.Create(_jsonSerializerSettings));

            var plainText = (PlainTextItemHandler)CreateItemHandler(plainTextItem);

            var colorSettings = request.ColorSettings == null
                ? _colorManagement.DefaultPreviewColorSettings
                : await _previewColorSettingsParser.Parse(request.ColorSettings).ConfigureAwait(false);

            var canvas = new Canvas.Canvas(_configuration, _fileCache, _ccLogger, _colorManagement) { Data = request.CanvasData };

            await UpdateTextItemHandler(plainText, canvas, removeColorProfile, renderToBitmap, colorSettings).ConfigureAwait(false);

            return ToUpdateHandlerResponse(plainTextItem, plainText);
        }

        /// <summary>
        /// Arched text variant. The item and handler are cast to the arched types, and the rest
        /// follows the shared render pattern.
        /// </summary>
        private async Task<UpdateHandlerResponse> UpdateArchedTextItemHandler(UpdateHandlerRequest request, bool removeColorProfile, bool renderToBitmap = false)
        {
            var roundTextItem = (ArchedTextItem)((JToken)request.ItemData)
                .ToObject<Item>(JsonSerializer.Create(_jsonSerializerSettings));

            var roundText = (ArchedTextItemHandler)CreateItemHandler(roundTextItem);

            var colorSettings = request.ColorSettings == null
                ? _colorManagement.DefaultPreviewColorSettings
                : await _previewColorSettingsParser.Parse(request.ColorSettings).ConfigureAwait(false);

            var canvas = new Canvas.Canvas(_configuration, _fileCache, _ccLogger, _colorManagement) { Data = request.CanvasData };
            await UpdateTextItemHandler(roundText, canvas, removeColorProfile, renderToBitmap, colorSettings).ConfigureAwait(false);
            return ToUpdateHandlerResponse(roundTextItem, roundText);
        }

        /// <summary>
        /// Stacks in-memory bitmaps top to bottom on a transparent 32-bit ARGB canvas and saves the
        /// result to the cache. For example, bitmaps of 200×50 and 120×30 give a 200×80 image, with
        /// rectangles (0,0,200,50) and (0,50,120,30) keyed by their cache ids. The output DPI is
        /// taken from the first bitmap.
        /// </summary>
        private CombinedImageDescription PrepareCombinedBitmap(List<UpdateHandlerResponse> updateHandlerResponses)
        {
            var resultDescription = new CombinedImageDescription();

            var bitmaps = new List<Bitmap>();
            var cachedFilesIds = new List<string>();
            var largeCachedFilesIds = new List<string>();
            
            foreach (var response in updateHandlerResponses)
            {
                // A response with a bitmap is stitched. A spilled large one only has its id passed
                // on. Null responses, and responses with neither, are ignored.
                if (response?.ImageBitmap != null)
                {
                    bitmaps.Add(response.ImageBitmap);
                    cachedFilesIds.Add(response.ImageFileCacheId);
                }
                else if (response?.IsLargeBitmap == true)
                {
                    largeCachedFilesIds.Add(response.ImageFileCacheId);
                }
            }

            if (bitmaps.Any())
            {
                var sizes = bitmaps.Select(x => new Size(x.Width, x.Height));
                var maxWidth = sizes.Max(x => x.Width);
                var totalHeight = sizes.Sum(x => x.Height);
                var resultDpiX = bitmaps.First().DpiX;
                var resultDpiY = bitmaps.First().DpiY;
                // The id is derived from the joined cache ids, so the same ids in the same order
                // give the same file name, and the file is written again under that name.
                var resultFileId = "cmb" + Md5Utils.ComputeStringId(string.Join(",", cachedFilesIds)) + ".png";
                int y = 0;

                using (var resultBitmap = new Bitmap(maxWidth, totalHeight, PixelFormat.Format32bppArgb,
                    new RgbColor(0,0,0,0)))
                {
                    resultBitmap.DpiX = resultDpiX;
                    resultBitmap.DpiY = resultDpiY;
                    using (var g = resultBitmap.GetAdvancedGraphics())
                    {
                        int responseIndex = 0;
                        foreach (var bitmap in bitmaps)
                        {
                            g.DrawImage(bitmap, 0, y);
                            // Keyed by cache file id, so a repeated id keeps only the rectangle of
                            // its last bitmap.
                            resultDescription.ItemsRectangles[cachedFilesIds[responseIndex]] =
                                    new Rectangle(0, y, bitmap.Width, bitmap.Height);
                            y += bitmap.Height;
                            responseIndex++;
                        }
                    }

                    _fileCache.WriteToStream(resultFileId, stream =>
                    {
                        resultBitmap.Save(stream, ImageUtils.GetWriterSettings(TextRenderer.FileFormat));
                    });
                    resultDescription.FileCacheId = resultFileId;
                }
            }

            resultDescription.LargeImagesIds = largeCachedFilesIds;

            return resultDescription;
        }

        private bool IsLargeBitmap(IImageParams bitmap)
        {
            // The threshold is a pixel count. For example, 4000×4000 = 16,000,000 counts as large,
            // while 3999×4000 does not.
            return bitmap.Width * bitmap.Height >= 16000000;
        }

        /// <summary>
        /// Dispatches one multi-call item by exact, case-sensitive method name, matched through
        /// nameof against this class's methods. Text methods render to bitmaps, shapes only echo
        /// their data, and color data fills StringResult. An unknown name returns an item with no
        /// result and no error. Exceptions are caught, logged with the serialized request item, and
        /// reported through Error and ErrorMessage.
        /// </summary>
        private async Task<MultiCallResponseItem> ProcessSubRequest(MultiCallRequestItem requestItem,
            bool removeColorProfile)
        {
            var result = new MultiCallResponseItem();
            string method = null;
            try
            {
                method = requestItem.MethodName;
                switch (requestItem.MethodName)
                {
                    case nameof(UpdateArchedTextItemHandler):
                        result.Result = await UpdateArchedTextItemHandler(new UpdateHandlerRequest(requestItem),
                            removeColorProfile, renderToBitmap: true).ConfigureAwait(false);
                        break;
                    case nameof(UpdatePlainTextItemHandler):
                        result.Result = await UpdatePlainTextItemHandler(new UpdateHandlerRequest(requestItem),
                            removeColorProfile, renderToBitmap: true).ConfigureAwait(false);
                        break;
                    case nameof(UpdateBoundedTextItemHandler):
                        result.Result = await UpdateBoundedTextItemHandler(new UpdateHandlerRequest(requestItem),
                            removeColorProfile, renderToBitmap: true).ConfigureAwait(false);
                        break;
                    case nameof(UpdateAutoScaledTextItemHandler):
                        result.Result = await UpdateAutoScaledTextItemHandler(new UpdateHandlerRequest(requestItem),
                            removeColorProfile, renderToBitmap: true).ConfigureAwait(false);
                        break;
                    case nameof(UpdateCurvedTextItemHandler):
                        result.Result = await UpdateCurvedTextItemHandler(new UpdateHandlerRequest(requestItem),
                            removeColorProfile, renderToBitmap: true).ConfigureAwait(false);
                        break;
                    case nameof(UpdatePathBoundedTextItemHandler):
                        result.Result = await UpdatePathBoundedTextItemHandler(new UpdateHandlerRequest(requestItem),
                            removeColorProfile, renderToBitmap: true).ConfigureAwait(false);
                        break;
                    case nameof(UpdateShapeItemHandler):
                        result.Result = UpdateShapeItemHandler(new UpdateHandlerRequest(requestItem));
                        break;
                    case nameof(UpdateByColorData):
                        result.StringResult = UpdateByColorData(new UpdateColorsRequest(requestItem));
                        break;
                }
            }
            catch (System.Exception ex)
            {
                result.Error = true;
                result.ErrorMessage = ex.Message;
                _logger.ErrorExt(ex, $"[{method}] Exception while updating item handler: requestItem" + Environment.NewLine +
                                     JsonConvert.SerializeObject(requestItem));
            }

            return result;
        }

        #region GetShapePreview stuff

        /// <summary>
        /// Serves the cached file named by "f" as plain text.
        /// </summary>
        private HttpResponseMessage ReturnPath(HttpContext context)
        {
            var fileId = context.Request["f"];
            return ReturnFile(context, fileId, "text/plain");
        }

        /// <summary>
        /// The HttpRequest indexer looks up "f" in the query string, form, cookies and server
        /// variables, in that order.
        /// </summary>
        private string ParseImageFileId(HttpContext context)
        {
            return context.Request["f"];
        }

        /// <summary>
        /// Builds resize options from request parameters. It throws InvalidOperationException when
        /// there are no parameters or the file id is empty or not cached. Numeric, boolean and enum
        /// values that are missing or invalid fall back to 0, false or None. Width and height are
        /// parsed in the current culture, while rw and rh use the invariant culture, so "12.5"
        /// means 12.5 whatever the server locale.
        /// </summary>
        private async Task<ResizeOptions> ParseResizeOptions(HttpContext context, string fileId, FileFormat? targetFileFormat = null)
        {
            var request = context.Request;

            if (request.Params.Count == 0 || string.IsNullOrEmpty(fileId) || !_fileCache.FileExists(fileId))
            {
                throw new InvalidOperationException();
            }

            int width;
            if (!int.TryParse(request["w"], out width))
            {
                width = 0;
            }

            int height;
            if (!int.TryParse(request["h"], out height))
            {
                height = 0;
            }

            float? rectWidth = null;
            float? rectHeight = null;

            float rectWidth_parsed;
            if (float.TryParse(request["rw"], NumberStyles.Float, CultureInfo.InvariantCulture, out rectWidth_parsed))
            {
                rectWidth = rectWidth_parsed;
            }

            float rectHeight_parsed;
            if (float.TryParse(request["rh"], NumberStyles.Float, CultureInfo.InvariantCulture, out rectHeight_parsed))
            {
                rectHeight = rectHeight_parsed;
            }

            // Each profile name may be null when its parameter is absent; the parser decides what
            // that means.
            var colorSettings = await _previewColorSettingsParser.Parse(new PreviewColorSettings
            {
                RgbColorProfileName = request["rgb"],
                CmykColorProfileName = request["cmyk"],
                GrayscaleColorProfileName = request["grayscale"],
                HiResDestinationColorProfileName = request["target"],
            }).ConfigureAwait(false);

            bool squared;
            if (!bool.TryParse(request["sq"], out squared))
            {
                squared = false;
            }

            ImageEffect effect;
            // Matched case-insensitively, so "grayscale" selects ImageEffect.Grayscale.
            if (!Enum.TryParse(request["effect"], true, out effect))
            {
                effect = ImageEffect.None;
            }

            var isUpscaleRequired = Dalrivex.DesignAtoms.Canvas.Effects.EffectsHandler.IsUpscaleRequired(effect);

            List<Model.Effects.BaseImageEffect> imageEffects = null;
            // Grayscale is expressed as an extra filter effect with Grayscale set. No other effect
            // adds entries here, so imageEffects stays null for them.
            if (effect == ImageEffect.Grayscale)
            {
                imageEffects =
                    new List<Model.Effects.BaseImageEffect>()
                        {new Model.Effects.FiltersEffect(Model.Effects.SepiaAlgorithm.Vintage1) {Grayscale = true}};
            }

            bool keepProportions;
            if (!bool.TryParse(request["kp"], out keepProportions))
            {
                keepProportions = false;
            }

            Dalrivex.GraphicsMill.Color colorizeColor = null;
            if (!string.IsNullOrEmpty(request["color"]))
            {
                colorizeColor = ColorUtils.ParseWebColorGm(request["color"]);
            }

            BlendMode? overlayBlendMode = null;
            if (!string.IsNullOrEmpty(request["obm"]))
            {
                BlendMode blendMode;
                // Unlike the effect parameter, this parse is case-sensitive. An unknown name
                // leaves the blend mode null.
                if (Enum.TryParse(request["obm"], out blendMode))
                {
                    overlayBlendMode = blendMode;
                }
            }

            float? overlayOpacity = null;
            if (!string.IsNullOrEmpty(request["oo"]))
            {
                // Parsed as JSON, so text such as "0.5" gives 0.5, and invalid text throws, which
                // Img turns into 404.
                overlayOpacity = JsonConvert.DeserializeObject<float>(request["oo"]);
            }

            bool alphaMask;
            if (!bool.TryParse(request["alphaMask"], out alphaMask))
            {
                alphaMask = false;
            }

            int page;
            if (!int.TryParse(request["page"], out page))
            {
                page = 0;
            }

            Dalrivex.GraphicsMill.Color cmykConversionColor = null;
            // The "colorizeColor" parameter fills the CMYK conversion color. The separate "color"
            // parameter above fills the colorize color.
            if (!string.IsNullOrEmpty(request["colorizeColor"]))
            {
                cmykConversionColor = ColorUtils.ParseWebColorGm(request["colorizeColor"]);
            }

            var resizeOptions = new ResizeOptions(
                _configuration,
                _fileCache,
                _imageParamsReader,
                _fileCacheImageParamsReader,
                fileId,
                new Size(width, height),                
                _colorManagement,
                colorSettings,
                squared,
                keepProportions,
                effect,
                imageEffects,
                IsChrome(context.Request),
                colorizeColor,
                overlayBlendMode,
                overlayOpacity,
                page,
                alphaMask,
                cmykConversionColor,
                targetFileFormat: targetFileFormat,
                shouldUpscale: isUpscaleRequired,
                rectWidth: rectWidth,
                rectHeight: rectHeight);

            return resizeOptions;
        }

        /// <summary>
        /// Returns 404 for an empty or uncached id and 304 when the client copy is current.
        /// Otherwise it streams the file with public caching for 12 hours. Each full serve records
        /// the current time as the file's last-modified value, so later If-Modified-Since checks
        /// compare against the last serve, not the last change to the file.
        /// </summary>
        private HttpResponseMessage ReturnFile(HttpContext context, string fileId, string mimeType)
        {
            if (string.IsNullOrEmpty(fileId) || !_fileCache.FileExists(fileId))
            {
                return new HttpResponseMessage(HttpStatusCode.NotFound);
            }

            if (IsClientCached(context, fileId))
            {
                return new HttpResponseMessage(HttpStatusCode.NotModified);
            }

            DateTime lastModified = DateTime.Now;
            lock (_filesLastModifed)
            {
                _filesLastModifed[fileId] = lastModified;
            }

            return new HttpResponseMessage()
            {
                Headers =
                    {
                        CacheControl = new CacheControlHeaderValue() { Public = true, MaxAge = new TimeSpan(0, 12, 0, 0) }
                    },
                Content = new StreamContent(_fileCache.GetReadStream(fileId, false))
                {
                    Headers =
                    {
                        LastModified = new DateTimeOffset(lastModified),
                        Expires = new DateTimeOffset(DateTime.UtcNow.AddHours(12.0)),
                        ContentType = new MediaTypeHeaderValue(mimeType ?? "application/octet-stream")
                    }
                }
            };
        }   

        private bool IsSvgContainsText(string fileId)
        {
            // The stream is disposed as soon as the text check finishes.
            using (var stream = _fileCache.GetReadStream(fileId))
            {
                return ImageUtils.IsSvgContainsText(stream);
            }
        }

        /// <summary>
        /// Static and shared by every request. Every read and write locks on the dictionary itself.
        /// This class only adds or overwrites entries, one per distinct file id served.
        /// </summary>
        private static readonly Dictionary<string, DateTime> _filesLastModifed = new Dictionary<string, DateTime>();

        /// <summary>
        /// Returns true only when If-Modified-Since parses and this process has served the file
        /// before at or before that time. A missing header, an unparsable date, or an id never
        /// served all return false.
        /// </summary>
        private static bool IsClientCached(HttpContext context, string fileId)
        {
            var modifiedSince = context.Request.Headers["If-Modified-Since"];
            DateTime modifiedSince_parsed;
            if (modifiedSince != null && DateTime.TryParse(modifiedSince, out modifiedSince_parsed))
            {
                DateTime? lastModified = null;
                lock (_filesLastModifed)
                {
                    if (_filesLastModifed.ContainsKey(fileId))
                    {
                        lastModified = _filesLastModifed[fileId];
                    }
                }
                if (lastModified.HasValue)
                {
                    return lastModified <= modifiedSince_parsed.ToUniversalTime();
                }
            }

            return false;
        }

        #endregion

        #region Fonts stuff

        /// <summary>
        /// The response takes ownership of the stream and disposes it with the content.
        /// </summary>
        private HttpResponseMessage StreamToResponse(Stream stream, string mimeType)
        {
            return new HttpResponseMessage(HttpStatusCode.OK)
                       {
                           Content = new StreamContent(stream)
                                         {
                                             Headers =
                                                 {
                                                     ContentType =
                                                         new MediaTypeHeaderValue(
                                                         mimeType)
                                                 }
                                         }
                       };
        }

        /// <summary>
        /// Wraps CSS text in a 200 response and replaces the content type with text/css.
        /// </summary>
        private static HttpResponseMessage CssResponse(string css)
        {
            var response = new HttpResponseMessage(HttpStatusCode.OK);
            response.Content = new StringContent(css);
            response.Content.Headers.ContentType = new MediaTypeHeaderValue("text/css");

            return response;
        }

        /// <summary>
        /// Checks each configured fallback font against the available fonts. Missing fonts are left
        /// out and noted; oversized fonts are kept but noted. For example, if A is missing and B is
        /// over the threshold, Fonts is ["B"] and Message has two lines. With nothing configured,
        /// Fonts and Message are both null.
        /// </summary>
        private FallbackFontsResult GetFallbackFontsResult()
        {
            string[] fallbackFonts = _configuration.GetFallbackFonts();
            if (fallbackFonts == null || fallbackFonts.Length == 0)
            {
                return new FallbackFontsResult
                {
                    Fonts = null,
                    Message = null
                };
            }

            var messageBuilder = new StringBuilder();
            var resultFonts = new List<string>();

            foreach (var fontName in fallbackFonts)
            {
                if (!_fontService.AllFontsByPsName.ContainsKey(fontName))
                {
                    messageBuilder.AppendLine($"Fallback font '{fontName}' was not found in the collection of available fonts.");
                    continue;
                }

                long fontSize = _fontService.AllFontsByPsName[fontName].FontSize;
                if (fontSize > _fontService.FontSizeWarningThreshold)
                {
                    messageBuilder.AppendLine($"Fallback font '{fontName}' size {fontSize} exceeded configured threshold of {_fontService.FontSizeWarningThreshold}.");
                }
                resultFonts.Add(fontName);
            }

            return new FallbackFontsResult
            {
                Fonts = resultFonts.ToArray(),
                Message = messageBuilder.ToString()
            };
        }

        #endregion

        #region SVG processing

        /// <summary>
        /// Returns the cached preview id if the preview exists. Otherwise it renders the SVG,
        /// removes any file under that id, and writes the new preview. The rendered stream is
        /// rewound before copying, because the writer leaves it positioned after the written
        /// content.
        /// </summary>
        private string GetSvgPreview(string sourceFileId, IResizeOptions options, CancellationToken cancellationToken)
        {
            if (_fileCache.FileExists(options.ThumbnailId))
            {
                return options.ThumbnailId;
            }

            using (var sourceImage = _fileCache.GetReadStream(sourceFileId))
            {
                using(var preview = RenderSvgPreview(sourceImage, options.ColorSettings, cancellationToken))
                {
                    _fileCache.RemoveFile(options.ThumbnailId);

                    _fileCache.WriteToStream(options.ThumbnailId, stream => { preview.Position = 0; preview.CopyTo(stream); });
                }
            }

            return options.ThumbnailId;
        }

        /// <summary>
        /// Reads the SVG with the font service's registry, runs the item processor over its content
        /// in 32-bit ARGB, and redraws the processed container into a new SVG of the same width and
        /// height. The caller owns the returned MemoryStream and must rewind it before reading.
        /// </summary>
        private Stream RenderSvgPreview(Stream sourceImage, IRenderingColorSettings colorSettings, CancellationToken cancellationToken)
        {
            using (var reader = _svgReaderFactory.Create(sourceImage, _fontService.GetFontRegistry()))
            {
                using (var graphicsContainer = reader.GetContent())
                {
                    var graphicsContainerItemsProcessor = new GraphicsContainerItemsProcessor(
                        1, 
                        false, 
                        true, 
                        _colorManagement,
                        colorSettings,
                        PixelFormatConverter.ToModel(PixelFormat.Format32bppArgb));

                    graphicsContainerItemsProcessor.ProcessContainerItems(graphicsContainer, cancellationToken);                    

                    var stream = new MemoryStream();
                    using (var writer = new SvgWriter(stream, reader.Width, reader.Height))
                    {
                        using (var g = writer.GetGraphics())
                        {
                            g.DrawContainer(graphicsContainer, 0, 0);
                        }
                    }

                    return stream;
                }
            }
        }
        #endregion
    }
}
