/*
 * Serves font previews and manages font files over HTTP. The preview actions check query input,
 * pass the font, text and geometry to the preview service, and stream back the PNG or SVG it
 * returns. The batch action draws many fonts into one PNG stored in the file cache. It also caches
 * a small JSON response keyed by the request hash, so a repeated request is answered from the
 * cache, and the client later fetches the PNG through the batch download action by its file id.
 * The Font actions read, upload and delete files and folders through the managed font storage.
 * Directory listings are matched against the font service's PostScript-name index to describe each
 * face.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using Dalrivex.DesignEditor.Code.Model;
using Dalrivex.DesignAtoms.Services;
using Dalrivex.DesignEditor.Code.Filters;
using Newtonsoft.Json;
using System.Linq;
using Dalrivex.DesignAtoms;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.DesignEditor.Code.Extensions;
using NLog;
using Stream = System.IO.Stream;
using Path = System.IO.Path;
using Dalrivex.GraphicsMill.Codecs;
using Dalrivex.DesignAtoms.Model.Math;
using Dalrivex.GraphicsMill.Drawing;
using VerticalAlignment = Dalrivex.GraphicsMill.AdvancedDrawing.VerticalAlignment;
using Dalrivex.DesignAtoms.Services.Statistics;
using HorizontalAlignment = Dalrivex.GraphicsMill.Drawing.HorizontalAlignment;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.GraphicsMill;

namespace Dalrivex.DesignEditor.Code.Controllers
{
    [ApiKeyAuthorizationFilter]
    [AwaitInitializationActionFilter]
    public class FontsController : ApiController
    {
        private static readonly NLog.Logger _logger = LogManager.GetCurrentClassLogger();

        private readonly IFontService _fontService;
        private readonly IFontPreviewService _fontPreviewService;
        /// <summary>
        /// Set by an "as" cast of the injected storage, so it is null when that IFontStorage does
        /// not also implement IManagedFontStorage; the Get, Post and Delete actions all go through
        /// it.
        /// </summary>
        private readonly IManagedFontStorage _fontStorage;
        /// <summary>
        /// Holds both the rendered batch PNGs and the cached JSON responses that point to them.
        /// </summary>
        private readonly IFileCache _fileCache;
        private readonly IRequestCounterService _requestCounterService;

        public FontsController(IFontService fontService, IFontPreviewService fontPreviewService, IFontStorage fontStorage, IFileCache fileCache, IRequestCounterService requestCounterService)
        {
            _fontService = fontService;
            _fontPreviewService = fontPreviewService;
            _fontStorage = fontStorage as IManagedFontStorage;
            _fileCache = fileCache;
            _requestCounterService = requestCounterService;
        }

        /// <summary>
        /// Streams a PNG that GenerateBatchPreview wrote, using the file id returned in a
        /// batch-preview response; an id that is no longer in the cache gives 404.
        /// </summary>
        [HttpGet, ActionName("batch-preview-download")]
        public IHttpActionResult BatchPreviewDownload(string fileId)
        {
            var logMessage = $"BatchPreviewDownload for fileId {fileId}";

            try
            {
                if (!_fileCache.FileExists(fileId))
                {
                    _logger.TraceExt($"{logMessage} file was not found in FileCache", nameof(BatchPreviewDownload));

                    return NotFound();
                }

                var fileStream = _fileCache.GetReadStream(fileId);
                _logger.TraceExt($"{logMessage} - downloading", nameof(BatchPreviewDownload));
                // The cache stream is not put in a using block, because it must stay open until
                // StreamResult writes it to the response.
                return new StreamResult(fileStream, "image/png");
            }
            catch (System.Exception ex)
            {
                _logger.ErrorExt(ex, $"{logMessage}. Exception: {ex.Message}", null, nameof(BatchPreviewDownload));
                // Rethrows after logging, so the failure still reaches the framework's error
                // handling with its original stack.
                throw;
            }
        }

        /// <summary>
        /// The cache key is the request's hash code as eight hex digits. For example, a hash of 255
        /// gives "000000ff.fontspreview.json" and -1 gives "ffffffff.fontspreview.json", so
        /// requests with equal hash codes share one cached response.
        /// </summary>
        [HttpPost, ActionName("batch-preview")]
        public IHttpActionResult BatchPreview(BatchFontsPreviewRequest request)
        {
            using var methodMeasurer = _requestCounterService.MeasureMethod("BatchPreview");
            var logMessage = "BatchPreview";

            try
            {
                // generate hash for the request and check cached response
                var hash = request.GetHashCode();
                _logger.TraceExt($"{logMessage}{Environment.NewLine}{request}", nameof(BatchPreview));

                var literalFileId = $"{hash:x8}.fontspreview.json";

                if (_fileCache.FileExists(literalFileId))
                {
                    // Times an empty block, so it only marks in the request counters that the
                    // cached JSON was found.
                    using(methodMeasurer.MeasureMethodPart("BatchPreview-CacheHit"))
                    {

                    }

                    using (var responseStream = _fileCache.GetReadStream(literalFileId))
                    using (var sr = new StreamReader(responseStream))
                    {
                        var previousResponse = JsonConvert.DeserializeObject<BatchFontsPreviewResponse>(sr.ReadToEnd());

                        // The cached JSON only points to the PNG; if that PNG has left the file
                        // cache, control falls through to draw the image again and store a new
                        // response under the same id.
                        if (_fileCache.FileExists(previousResponse.FileId))
                        {
                            return Json(previousResponse);
                        }
                    }
                }

                BatchFontsPreviewResponse response = GenerateBatchPreview(request, hash, methodMeasurer);

                var responseStream2 = JsonConvert.SerializeObject(response).ToStream();
                // The response is stored under the id derived from the request, while the PNG
                // itself got an id chosen by the file cache in GenerateBatchPreview.
                _fileCache.AddFileWithId(literalFileId, responseStream2);

                return Json(response);

            }
            catch (System.Exception ex)
            {
                _logger.ErrorExt(ex, $"{logMessage}. Exception: {ex.Message}", null, nameof(BatchPreview));
                throw;
            }
        }

        /// <summary>
        /// Draws all requested fonts in fixed-size cells on one transparent bitmap, saves it as PNG
        /// into the file cache, and returns the cache id together with the cell width and height.
        /// </summary>
        private BatchFontsPreviewResponse GenerateBatchPreview(BatchFontsPreviewRequest request, int hash, IMethodMeasurer methodMeasurer)
        {
            using var method = methodMeasurer.MeasureMethodPart("GenerateBatchPreview");
            // Each cell is 167 wide and one font size tall, both scaled and rounded up, plus 2;
            // for example, scale 1.5 and font size 20 give a width of ceil(250.5)+2 = 253 and a
            // height of ceil(30)+2 = 32.
            var itemWidth = global::System.Convert.ToInt32(Math.Ceiling(167f * request.Scale)) + 2;
            var itemHeight = global::System.Convert.ToInt32(Math.Ceiling(request.FontSize * request.Scale)) + 2;

            // The joined name list is built only when info logging is on, so large batches skip
            // that work otherwise.
            if (_logger.IsInfoEnabled)
            {
                var fonts = string.Join(", ", request.Items.Select(x => x.PostscriptName));
                _logger.InfoExt($"Generate batch preview - scale: {request.Scale} fontSize: {request.FontSize} width: {itemWidth} height: {itemHeight} hash: {hash}" + Environment.NewLine + "   " + fonts + Environment.NewLine);
            }

            // Glyphs are drawn at font size times scale, which matches the cell height above, and
            // are centered both ways.
            using var bitmap = _fontPreviewService.DrawBatchFontPreviewOnBitmap(request.Items.ToArray(), request.FontSize * request.Scale,
                itemWidth, itemHeight, HorizontalAlignment.Center, VerticalAlignment.Center, Dalrivex.GraphicsMill.RgbColor.Transparent, method);

            var stream = new MemoryStream();
            bitmap.Save(stream, new PngSettings());
            // Rewinds the stream so the cache reads the PNG from its start, not from the end
            // position that Save left behind.
            stream.Seek(0, SeekOrigin.Begin);

            var fileId = _fileCache.AddFile("png", stream);

            return new BatchFontsPreviewResponse
            {
                FileId = fileId,
                ItemWidth = itemWidth,
                ItemHeight = itemHeight,
            };
        }

        /// <summary>
        /// Computes the same cell size as the batch preview (scale 2 and font size 10 give 336 by
        /// 22) and forwards to the advanced Preview with centered text, a fully transparent
        /// background and PNG output. Scale is not checked here, but a zero or negative scale makes
        /// the forwarded font size non-positive, which the advanced Preview rejects.
        /// </summary>
        [HttpGet, ActionName("PreviewLegacy")]
        public IHttpActionResult PreviewLegacy(string fontPsName, float fontSize, string previewText, float scale)
        {
            var width = global::System.Convert.ToInt32(System.Math.Ceiling(167f * scale)) + 2;
            var height = global::System.Convert.ToInt32(System.Math.Ceiling(fontSize * scale)) + 2;
            return Preview(fontPsName, fontSize * scale, previewText, null, width, height, 
            HorizontalAlignment.Center, VerticalAlignment.Center, "rgba(255, 255, 255, 0)", FileFormat.Png);
        }

        /// <summary>
        /// The font must be a known PostScript name, or the result is 404. Font size and scale must
        /// be strictly positive, and values within float tolerance of zero are rejected too.
        /// </summary>
        [HttpGet, ActionName("Preview")]
        public IHttpActionResult Preview(string fontName, float fontSize, string previewText, float scale)
        {
            if (!_fontService.AllFontsByPsName.ContainsKey(fontName))
            {
                return NotFound();
            }

            if (fontSize < 0 || DesignAtoms.Model.Math.Utils.EqualsOfFloatNumbers(fontSize, 0))
            {
                return BadRequest("Font size must be greater than zero.");
            }

            if (scale < 0 || DesignAtoms.Model.Math.Utils.EqualsOfFloatNumbers(scale, 0))
            {
                return BadRequest("Scale must be greater than zero.");
            }
            
            var previewBitmapStream = _fontPreviewService.GetFontPreview(fontName, fontSize, previewText, scale);
            
            return new StreamResult(previewBitmapStream, "image/png");
        }
        
        /// <summary>
        /// Width and height are either both zero or both positive, and setting one without the
        /// other gives 400. A null maxWidth is passed to the service as 0.
        /// </summary>
        [HttpGet, ActionName("Preview")]
        public IHttpActionResult Preview(string fontName, float fontSize, string previewText, int? maxWidth = null, int width = 0, int height = 0,
         HorizontalAlignment horizontalAlignment = HorizontalAlignment.Right, VerticalAlignment verticalAlignment = VerticalAlignment.Center,
          string background = null, FileFormat format = FileFormat.Png) 
        {
            using var methodMeasurer = _requestCounterService.MeasureMethod("FontsController_Preview");
            if (string.IsNullOrEmpty(fontName)) 
            {
                return BadRequest("FontName must be not empty.");
            }          
            if (fontSize <= 0 || DesignAtoms.Model.Math.Utils.EqualsOfFloatNumbers(fontSize, 0)) 
            {
                return BadRequest("Font size must be greater than zero.");
            }       
            if (string.IsNullOrEmpty(previewText)) 
            {
                return BadRequest("Preview text must be not empty.");
            }
            if (maxWidth is < 0) 
            {
                return BadRequest("Invalid maxWidth parameter value.");
            }
            if (width < 0) 
            {
                return BadRequest("Invalid width parameter value.");
            }
            if (height < 0) 
            {
                return BadRequest("Invalid height parameter value.");
            }
            // For example, width 200 with height 0 is rejected here, while 0 by 0 passes.
            if (width > 0 && height == 0) 
            {
                return BadRequest("Invalid height parameter value.");
            }                
            if (height > 0 && width == 0) 
            {
                return BadRequest("Invalid width parameter value.");
            }

            switch (format) 
            {
                // The font check sits inside this branch, so an unsupported format is reported as
                // a bad format even when the font is also unknown.
                case FileFormat.Png:
                case FileFormat.Svg:
                    if (!_fontService.AllFontsByPsName.ContainsKey(fontName)) 
                    {
                        return NotFound();
                    }

                    // Stays null when no background is given, and is passed on that way.
                    Dalrivex.GraphicsMill.RgbColor backgroundColor = null;
                    if (!string.IsNullOrEmpty(background)) 
                    {
                        // A result that is not an RgbColor, null included, is rejected with 400.
                        backgroundColor = DesignAtoms.Common.ColorUtils.ParseWebColor(background) as Dalrivex.GraphicsMill.RgbColor;
                        if (backgroundColor == null) 
                        {
                            return BadRequest("Invalid background parameter value.");
                        }
                    }

                    var stream = _fontPreviewService.GetAdvancedFontPreview(fontName, fontSize, previewText, maxWidth ?? 0, width, height,
                     horizontalAlignment, verticalAlignment, backgroundColor, format, methodMeasurer);

                    // By this point the format can only be PNG or SVG.
                    var mimeType = format == FileFormat.Png ? "image/png" : "image/svg+xml";

                    return new StreamResult(stream, mimeType);
                default:
                    return BadRequest("Invalid format parameter value.");
            }
        }

        /// <summary>
        /// Gets a single font from the storage or a full folder structure within the specified folder
        /// </summary>
        [HttpGet, ActionName("Font")]
        public async Task<IHttpActionResult> Get(string itemPath = null, bool? includeSubfolders = null)
        {
            // Null becomes the empty string, which is then checked as a file path and as a
            // directory path like any other.
            itemPath ??= String.Empty;

            // A file match wins over a directory with the same path, because files are checked
            // first.
            if (_fontStorage.IsFontFileExists(itemPath))
            {
                var fileName = Path.GetFileName(itemPath);
                var contentType = FontService.GetFontMimeType(itemPath);
                Stream resultStream = await _fontStorage.GetFontStreamByPath(itemPath);
                
                // Passes the last path segment along with the stream; for example, "Serif/Foo.ttf"
                // gives "Foo.ttf".
                return new StreamResult(resultStream, contentType, fileName);
            }

            if (_fontStorage.IsFontDirectoryExists(itemPath))
            {
                // A missing includeSubfolders is treated as false.
                var response = await GetDirectoryContent(itemPath, includeSubfolders ?? false).ConfigureAwait(false);

                return Json(response);
            }
            
            return NotFound();
        }

        /// <summary>
        /// Adds the uploaded font files to the storage
        /// </summary>
        [HttpPost, ActionName("Font")]
        public IHttpActionResult Post(string itemPath = null)
        {
            itemPath ??= String.Empty;

            // Reads the upload straight from HttpContext.Current; every posted file is taken,
            // whatever its form field name.
            var context = new HttpContextWrapper(HttpContext.Current);

            if (context.Request.Files.Count == 0)
            {
                return BadRequest("HTTP Request must contain at least one file.");
            }

            for (var fileIndex = 0; fileIndex < context.Request.Files.Count; fileIndex++)
            {
                var file = context.Request.Files[fileIndex];

                // Null entries are skipped rather than failing the request, so the action can
                // return Ok even when none were stored; each other file goes under itemPath with
                // its client-supplied name.
                if (file != null)
                {
                    _fontStorage.AddFontFile(itemPath, file.FileName, file.InputStream, true);
                }
            }

            return Ok();
        }

        /// <summary>
        /// Deletes a single font or a font directory
        /// </summary>
        [HttpDelete, ActionName("Font")]
        public IHttpActionResult Delete(string itemPath = null)
        {
            // An empty or missing path is rejected before any storage call, so this action cannot
            // target the storage root.
            if (string.IsNullOrEmpty(itemPath))
            {
                return BadRequest();
            }

            // Uses the same file-before-directory order as Get.
            if (_fontStorage.IsFontFileExists(itemPath))
            {
                _fontStorage.RemoveFontFile(itemPath);

                return Ok();
            }

            if (_fontStorage.IsFontDirectoryExists(itemPath))
            {
                _logger.Info($"FontsController.Delete: font directory {itemPath} was deleted");
                _fontStorage.RemoveFontDirectory(itemPath);

                return Ok();
            }

            return NotFound();
        }

        /// <summary>
        /// Builds a folder listing: the folder's own name and path, its subfolders, and one item
        /// for each known font face that refers to one of the listed files.
        /// </summary>
        private async Task<FontFolderResponse> GetDirectoryContent(string itemPath, bool includeSubfolders)
        {
            var fonts = await _fontStorage.GetFontFilesByPathAsync(itemPath, includeSubfolders).ConfigureAwait(false);
            var subfolders = _fontStorage.GetFontFoldersByPath(itemPath, includeSubfolders);

            var response = ToFontFolderResponse(itemPath);
            response.Folders = subfolders.Select(ToFontFolderResponse);
            // A file with several faces yields several items, and a file that no known font refers
            // to yields none. Both projections are lazy LINQ queries that run when enumerated, for
            // example during JSON serialization.
            response.Items = fonts.SelectMany(file => _fontService.AllFontsByPsName.Values.Where(font => font.FileNames.ContainsValue(file))).Select(ToFontResponse);

            return response;
        }
        
        /// <summary>
        /// Name is the last path segment: "Fonts/Serif" gives "Serif", and an empty path gives an
        /// empty name.
        /// </summary>
        private FontFolderResponse ToFontFolderResponse(string path)
        {
            var itemName = Path.GetFileName(path);

            return new FontFolderResponse()
            {
                Name = itemName, 
                Path = path,
            };
        }

        /// <summary>
        /// Path is the first value in FileNames; fonts reach this method only after matching a file
        /// in that collection, so it is never empty here.
        /// </summary>
        private FontItemResponse ToFontResponse(FontService.FontData font)
        {
            return new FontItemResponse()
            {
                PostScriptName = font.PostScriptName,
                Family = font.Family,
                FullName = font.FullName,
                Style = font.Style,
                Path = font.FileNames.Values.First()
            };
        }
    }
}
