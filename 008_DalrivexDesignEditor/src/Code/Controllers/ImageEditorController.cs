/*
 * Serves the image editor's HTTP endpoints for one cached image. It renders a resized preview with
 * effects applied, picks a text colour that contrasts with the last auto-erase point, and applies
 * an effect list to store a new image. Effects arrive as an ImageEditorData JSON list: a query
 * string for the GET actions, the request body for ProcessImage. Every action looks the image up
 * in the shared file cache by id. ProcessImage puts the result back into that cache and returns
 * the new id.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using Autofac;
using Dalrivex.DesignAtoms.Canvas;
using Dalrivex.DesignAtoms.Canvas.Effects;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.Common.ExternalConverter;
using Dalrivex.DesignAtoms.Common.Interfaces;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.GmConverters;
using Dalrivex.DesignAtoms.Model.Effects;
using Dalrivex.DesignAtoms.Services;
using Dalrivex.DesignAtoms.Services.Logger;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.DesignEditor.Code.Filters;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.Codecs;
using Dalrivex.GraphicsMill.Transforms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IColorManagement = Dalrivex.DesignAtoms.ColorManagement.IColorManagement;

namespace Dalrivex.DesignEditor.Code.Controllers
{
    [AwaitInitializationActionFilter]
    [ApiKeyAuthorizationFilter(false)]
    public class ImageEditorController : ApiController
    {
        /// <summary>
        /// The constructor receives these services, except the external converter, which it builds
        /// itself from the configuration.
        /// </summary>
        private readonly IFileCache _fileCache;
        private readonly IExternalConverter _externalConverter;
        private readonly IConfiguration _configuration;
        private readonly ILogger _ccLogger;
        private readonly IColorManagement _colorManagement;
        private readonly IFontService _fontService;
        private readonly ISourceImageParamsReader _imageParamsReader;
        private readonly IFileCacheImageParamsReader _fileCacheImageParamsReader;
        private readonly ISvgReaderFactory _svgReaderFactory;

        public ImageEditorController(IConfiguration configuration, IFileCache fileCache, ILogger ccLogger, IColorManagement colorManagement, IFontService fontService, 
            ISourceImageParamsReader imageParamsReader, IFileCacheImageParamsReader fileCacheImageParamsReader, ISvgReaderFactory svgReaderFactory)
        {
            _fileCache = fileCache;
            _configuration = configuration;
            _ccLogger = ccLogger;
            _colorManagement = colorManagement;
            _fontService = fontService;
            _externalConverter = new ExternalConverter(_configuration);
            _imageParamsReader = imageParamsReader;
            _fileCacheImageParamsReader = fileCacheImageParamsReader;
            _svgReaderFactory = svgReaderFactory;
        }

        /// <summary>
        /// Holds the ordered effect list sent by the client; the list starts empty rather than
        /// null.
        /// </summary>
        public class ImageEditorData
        {
            public List<BaseImageEffect> Effects = new List<BaseImageEffect>();
        }

        [HttpGet]
        public HttpResponseMessage GetPreview(string id, int width, int height, string data)
        {
            // Validation runs before any decoding: an unknown id gives 404, and a non-positive
            // size gives 400.
            if (!_fileCache.FileExists(id))
                return ControllerHelper.ErrorMessageToResponse(string.Format("Cannot find file with {0} id", id), HttpStatusCode.NotFound);

            if (width <= 0)
                return ControllerHelper.ErrorMessageToResponse("width is out of the range of valid values", HttpStatusCode.BadRequest);

            if (height <= 0)
                return ControllerHelper.ErrorMessageToResponse("height is out of the range of valid values", HttpStatusCode.BadRequest);

            // An empty or missing data string means no effects, so p stays null and p?.Effects
            // passes null to the resize options.
            var p = string.IsNullOrEmpty(data)
                ? null
                : JsonConvert.DeserializeObject<ImageEditorData>(data);

            var resizeOptions =
                new ResizeOptions(_configuration, _fileCache, _imageParamsReader, _fileCacheImageParamsReader, id, new System.Drawing.Size(width, height),
                    effects: p?.Effects, colorManagement: _colorManagement, preview: true);

            // The thumbnail task is waited on synchronously, so the request thread blocks until
            // the resized file exists in the cache.
            var thumbPath = new ImageResizer(_configuration, _fileCache, _fontService, _externalConverter, _svgReaderFactory, Injector.Instance.Resolve<DesignAtoms.ColorManagement.IGmColorConverter>(), _colorManagement).GetThumbnail(resizeOptions).GetAwaiter().GetResult();

            return ControllerHelper.CacheFileToResponse(_fileCache, thumbPath);
        }

        [HttpGet]
        public HttpResponseMessage GetContrastPixelColor(string id, string data)
        {
            // Black is the base colour when no auto-erase point is available.
            var color = RgbColor.Black;

            var editorData = string.IsNullOrEmpty(data)
                ? null
                : JsonConvert.DeserializeObject<ImageEditorData>(data);

            // Only the last effect counts: if it is not an AutoEraseEffect, for example a crop
            // added afterwards, no point is read and black is used.
            var autoEraseEffect = editorData?.Effects?.LastOrDefault() as AutoEraseEffect;

            var point = autoEraseEffect?.Points.LastOrDefault();

            // Colours in other spaces are converted to 24-bit RGB using the default preview colour
            // settings, so the luma below always works on RGB channels.
            if (point != null)
                color = point.PointColor is RgbColor
                    ? (RgbColor) point.PointColor
                    : (RgbColor) _colorManagement.ConvertColor(point.PointColor, _colorManagement.DefaultPreviewColorSettings,
                        DesignAtoms.Model.Color.PixelFormat.Format24bppRgb);

            color = CreateContrastColor(color);

            // The luma uses 0.299/0.587/0.114 channel weights. With black input the contrast
            // colour is white, giving luma 255, so isWhiteMode is true.
            var luma = 0.299*color.R + 0.587*color.G + 0.114*color.B;

            return ControllerHelper.ToJsonResponse(new
            {
                textColor = ColorUtils.ConvertToWebColor(color),
                isWhiteMode = luma > 128
            });
        }

        /// <summary>
        /// Low-saturation colours (S &lt; 0.2) are flipped to pure white or black by lightness.
        /// Other colours keep S and L and have their hue rotated half a turn. For example, H 0.7
        /// becomes 1.2, which wraps to 0.2. Black (S 0, L 0) becomes white.
        /// </summary>
        public static RgbColor CreateContrastColor(RgbColor color)
        {
            var hsl = new HslColor(color);
            if (hsl.S < 0.2)
            {
                hsl.L = hsl.L < 0.4 ? 1 : 0;
            }
            else
            {
                var temp = hsl.H + 0.5f;
                if (temp > 1)
                    temp -= 1;
                hsl.H = temp;
            }

            return hsl.ToRgbColor();
        }

        [HttpPost]
        public HttpResponseMessage ProcessImage(string id, ImageEditorData data)
        {
            if (!_fileCache.FileExists(id))
                return ControllerHelper.ErrorMessageToResponse(string.Format("Cannot find file with {0} id", id), HttpStatusCode.NotFound);

            if (data == null)
                return ControllerHelper.ErrorMessageToResponse("Parameter data cannot be null", HttpStatusCode.BadRequest);

            using (var source = GetSourceStream(id))
            using (var reader = new CcImageReader(source))
            {
                var disposeElements = new List<IDisposable>();
                var pipeline = reader.GetPipeline();
                var width = reader.Width;
                var height = reader.Height;
                List<PixelFormat> supportedPixelFormats = null;
                // Each effect may add several pipeline elements. The pixel formats kept are those
                // that every added element supports, narrowed by intersection as elements are
                // appended in effect order.
                if (data.Effects != null && data.Effects.Any())
                {
                    foreach (var effect in data.Effects)
                    {
                        var pipelineElements = EffectsHandler.GetPipelineElements(effect, _configuration, reader, pipeline, _colorManagement, disposeElements);
                        foreach (var pe in pipelineElements)
                        {
                            supportedPixelFormats = supportedPixelFormats != null
                                ? supportedPixelFormats.Intersect(pe.SupportedPixelFormats).ToList() ?? pe.SupportedPixelFormats.ToList()
                                : pe.SupportedPixelFormats.ToList();
                            pipeline.Add(pe);
                        }

                        // Crops change the output size that is reported to the client. If several
                        // crops appear, the last one sets width and height.
                        if (effect is CropEffect)
                        {
                            width = (effect as CropEffect).AfterCropWidth;
                            height = (effect as CropEffect).AfterCropHeight;
                        }
                    }
                }
                var format = reader.FileFormat;
                // PNG is chosen in two cases. The first is an auto-erase on a JPEG source, since
                // JPEG cannot store the erased transparency. The second is when the source pixel
                // format is not in the common supported set. Otherwise the source format is kept.
                if (((data.Effects != null && data.Effects.OfType<AutoEraseEffect>().Any()) && reader.FileFormat == FileFormat.Jpeg) ||
                    (supportedPixelFormats != null && !supportedPixelFormats.Contains(reader.PixelFormat)))
                {
                    format = FileFormat.Png;
                }
                var resFilePath = FsUtils.GetTempFilePath(_configuration, format);
                // The writer must be the last element so that it receives the output of every
                // effect.
                pipeline.Add(ImageWriter.Create(resFilePath));

                try
                {
                    pipeline.Run();
                    pipeline.DisposeAllElements();

                    // The temp file is copied into the cache before deletion, so the returned
                    // imageId stays valid. A failed delete is only logged.
                    var result = new
                    {
                        imageId = _fileCache.AddFile(resFilePath, true),
                        width,
                        height
                    };

                    // Delete temp file
                    try
                    {
                        File.Delete(resFilePath);
                    }
                    catch (System.Exception ex)
                    {
                        _ccLogger.Warning(string.Format("Unable to delete {0} file.", resFilePath), ex);
                    }

                    return ControllerHelper.ToJsonResponse(result);
                }
                catch (System.Exception)
                {
                    // On any failure the partial temp file is removed and the exception is
                    // rethrown to the caller.
                    if (File.Exists(resFilePath))
                        File.Delete(resFilePath);

                    throw;
                }
                finally
                {
                    // Extra disposables collected by EffectsHandler live until the pipeline has
                    // finished, so they are released only here.
                    pipeline.DisposeAllElements();
                    foreach (var disposeElement in disposeElements)
                        disposeElement.Dispose();
                }
            }
        }

        /// <summary>
        /// The id's source parameters are read first so that PSD sources can be routed through a
        /// TIFF conversion. Other formats are returned as the cached read stream.
        /// </summary>
        private Stream GetSourceStream(string id)
        {
            // Special case to handle psd files which were uplaoded to the server before
            // uploader started to convert psd to tiff.
            if (_fileCacheImageParamsReader.GetSourceImageParams(id, 0).FileFormat.ToGm() == FileFormat.Psd)
            {
                using (var srcStream = _fileCache.GetReadStream(id, false))
                {
                    // ConvertPsdToTiff copies psd into the temp file so it returns file stream that has to be disposed.
                    return ImageResizer.ConvertPsdToTiff(srcStream);
                }
            }
            else
            {
                return _fileCache.GetReadStream(id, false);
            }
        }
    }
}
