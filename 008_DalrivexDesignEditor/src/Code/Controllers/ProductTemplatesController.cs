/*
 * Serves an HTTP API over two configured folders, one for designs and one for mockups. Through it,
 * clients can list, download, preview, upload, replace, move or copy, and delete template files.
 * Every request that names a file passes its id through the path helpers, which replace invalid
 * characters, join the id under the right root, reject anything that resolves outside that root,
 * and take the extension from the request or from the first existing file. Previews go either to
 * the rendering service or to a RenderingController resolved per request, and return through the
 * file cache. Moves and copies are described as MoveFileInfo records that CopyFile carries out,
 * and listing walks a folder tree breadth-first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using System.Web.Security;
using System.Collections.Concurrent;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.Model;
using Newtonsoft.Json;
using NLog;
using Dalrivex.DesignEditor.Code.Services;
using Autofac;
using Dalrivex.DesignAtoms.Convert.Idml;
using Dalrivex.DesignAtoms.Model.Exceptions;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.DesignEditor.Code.Configuration;
using Dalrivex.DesignEditor.Code.Filters;
using Dalrivex.DesignEditor.Code.FontFamilies;
using Dalrivex.DesignEditor.Code.Model;
using Dalrivex.DesignEditor.Code.Validation;
using Dalrivex.DesignEditor.Code.Workers;
using Dalrivex.GraphicsMill.Codecs;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;


namespace Dalrivex.DesignEditor.Code.Controllers
{
    /// <summary>
    /// API for imageSource/productTemplates imagePicker.
    /// </summary>
    [ApiKeyAuthorizationFilter(false)]
    [AwaitInitializationActionFilter]
    public class ProductTemplatesController : ApiController
    {
        /// <summary>
        /// Lower-case, dot-prefixed extensions shared by designs and mockups. Their order is the
        /// order GetTemplateFilePath tries them when no ext is given, so 'logo.psd' beside
        /// 'logo.png' resolves to the .psd.
        /// </summary>
        private static readonly string[] _commonExtensions = {".psd", ".png", ".jpeg", ".jpg", ".svg", ".pdf", ".bmp", ".tiff", ".tif", ".gif", ".eps", ".ai"};
        /// <summary>
        /// Union keeps first-seen order, so design lookups test .idml before anything in the common
        /// list.
        /// </summary>
        private static readonly string[] _designExtensions = new []{ ".idml" }.Union(_commonExtensions).ToArray();
        /// <summary>
        /// .json is accepted for listing and as an explicit ext. GetDesignFilePath searches only
        /// _designExtensions, so a .json design is reached only when the caller passes ext=json.
        /// </summary>
        private static readonly string[] _designFolderExtensions = new[] {".json"}.Union(_designExtensions).ToArray();
        private static readonly string[] _mockupExtensions = _commonExtensions;

        /// <summary>
        /// Used to resolve a RenderingController for each preview request instead of holding one
        /// for the controller's lifetime.
        /// </summary>
        private readonly ILifetimeScope _scope;
        private readonly IFileCache _fileCache;
        private readonly ISpConfiguration _spConfiguration;
        private readonly IRenderingService _renderingService;
        private readonly NLog.Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Dependencies come from the container. The configuration supplies the two root folders
        /// that every path helper confines ids to.
        /// </summary>
        public ProductTemplatesController(ILifetimeScope scope, IFileCache fileCache, ISpConfiguration spConfiguration, IRenderingService renderingService)
        {
            _scope = scope;
            _fileCache = fileCache;
            _spConfiguration = spConfiguration;
            _renderingService = renderingService;
        }

        #region Handlers
        [HttpGet,
         ActionName("designs"),
         ApiKeyAuthorizationFilter(true)]
        public IHttpActionResult GetDesigns(string subfolder = null, bool ext = false)
        {
            // Lists design ids under the design root or one of its subfolders. ext=true returns id
            // and extension pairs instead of bare ids.
            return GetFiles(_spConfiguration.DesignFolderPath, _designFolderExtensions, ext, subfolder);
        }

        [HttpGet,
         ActionName("Designs"),
         ApiKeyAuthorizationFilter(true)]
        public IHttpActionResult DownloadDesign(string id, bool downloadArchiveWithLinks = false, string ext = null)
        {
            // ext is optional. When given, it must be one of the design folder extensions,
            // compared after lower-casing and adding the dot.
            if (IsUnsupportedExtension(ext, _designFolderExtensions))
            {
                return BadRequest(String.Format("Unsupported extension '{0}'", ext));
            }

            // Null only for an empty id or one that resolves to the root or outside it. Otherwise
            // the path may not exist, because an explicit ext is used unchecked and '.psd' is the
            // fallback, so the File.Exists test below is still needed.
            var designFilePath = GetDesignFilePath(id, _spConfiguration, ext);
            var fileName = Path.GetFileName(designFilePath);

            // Path.GetFileName returns null for a null path, so this test also catches an id
            // rejected by the path helpers.
            if (fileName == null || !File.Exists(designFilePath))
            {
                return Content(HttpStatusCode.NotFound, String.Format("Design {0} not found", id));
            }

            // A plain download streams the file itself, with a MIME type guessed from its name.
            if (!downloadArchiveWithLinks)
            {
                return new StreamResult(new FileStream(designFilePath, FileMode.Open, FileAccess.Read), MimeMapping.GetMimeMapping(fileName), fileName, null);
            }

            // The archive branch needs the design's folder to resolve linked files against.
            if (Path.GetDirectoryName(designFilePath) == null)
            {
                return Content(HttpStatusCode.NotFound, String.Format("Design {0} not found", id));
            }

            // The zip is named after the design, so 'flyer.idml' is sent as 'flyer.zip'.
            return new StreamResult(GetArchiveStreamForDesign(designFilePath), "application/zip", Path.GetFileNameWithoutExtension(fileName) + ".zip", null);
        }

        /// <summary>
        /// Builds the whole zip in memory. The design goes at the archive root, followed by every
        /// link returned by IdmlHelper.GetLinksFromId. Each link is read relative to the design's
        /// folder and stored under its own relative directory, so 'Links/photo.jpg' lands in
        /// 'Links' inside the zip.
        /// </summary>
        private MemoryStream GetArchiveStreamForDesign(string designFilePath)
        {
            var memoryStream = new MemoryStream();
            using (var zipFile = new Ionic.Zip.ZipFile())
            {
                var folder = Path.GetDirectoryName(designFilePath);
                if (folder == null)
                {
                    return null;
                }

                // An empty directory name inside the archive places the design at the archive
                // root.
                zipFile.AddFile(designFilePath, "");
                var links = IdmlHelper.GetLinksFromId(designFilePath);

                if (links != null)
                {
                    foreach (var link in links)
                    {
                        // Path.GetDirectoryName of a bare name such as 'photo.jpg' is empty, so
                        // such links also go to the archive root.
                        zipFile.AddFile(Path.Combine(folder, link), Path.GetDirectoryName(link));
                    }
                }

                // Saving inside the using block writes the complete archive into memoryStream
                // before the ZipFile is disposed. The stream is then rewound so the response is
                // read from its first byte.
                zipFile.Save(memoryStream);
            }

            memoryStream.Seek(0, SeekOrigin.Begin);

            return memoryStream;
        }

        [HttpGet,
         ActionName("Mockups"),
         ApiKeyAuthorizationFilter(true)]
        public IHttpActionResult GetMockups(string subfolder = null, bool ext = false)
        {
            // The same listing as for designs, but over the mockup root and without .idml or
            // .json.
            return GetFiles(_spConfiguration.MockupFolderPath, _mockupExtensions, ext, subfolder);
        }

        [HttpGet,
         ActionName("Mockups"),
         ApiKeyAuthorizationFilter(true)]
        public HttpResponseMessage DownloadMockup(string id, string ext = null)
        {
            if (IsUnsupportedExtension(ext, _mockupExtensions))
            {
                return GetUnsupportedExtMessage(ext);
            }

            // Mockups get no default extension. Without ext and with no matching file, this is
            // null, and File.Exists(null) is false, so the request gets a 404.
            var mockupFilePath = GetMockupFilePath(id, _spConfiguration, ext: ext);
            var fileName = Path.GetFileName(mockupFilePath);

            if (!File.Exists(mockupFilePath))
            {
                return ControllerHelper.ErrorMessageToResponse(String.Format("Mockup {0} not found", id), HttpStatusCode.NotFound);
            }

            // The MIME type comes from the resolved file name, so the extension actually found
            // decides the content type.
            return ControllerHelper.StreamToResponse(
                new FileStream(mockupFilePath, FileMode.Open, FileAccess.Read),
                MimeMapping.GetMimeMapping(fileName),
                fileName);
        }

        /// <summary>
        /// Preview of design
        /// </summary>
        /// <param name="id">design id</param>
        /// <param name="width">preview width</param>
        /// <param name="height">preview height</param>
        /// <param name="ext">specify one of valid extensions to download specified file</param>
        /// <param name="mode">specify mode:
        /// in 'file' mode all design types will be processed like a flat images, in 'design' mode psd will be proceeds like design</param>
        /// <param name="fromMergedFrame">use frame with merged image</param>
        [HttpGet]
        public async Task<HttpResponseMessage> Designs(string id, int width, int height, string ext = null, Mode? mode = null, bool fromMergedFrame = true)
        {
            if (IsUnsupportedExtension(ext, _designFolderExtensions))
            {
                return GetUnsupportedExtMessage(ext);
            }

            var filePath = GetDesignFilePath(id, _spConfiguration, ext);
            // An explicit mode wins. Otherwise fromMergedFrame, which defaults to true, selects
            // File mode, and false selects Design mode.
            var modeToUse = mode ?? (fromMergedFrame ? Mode.File : Mode.Design);
            // A design whose file does not exist gives a 404 before any rendering starts.
            return !File.Exists(filePath) ? 
                ControllerHelper.ErrorMessageToResponse(String.Format("Design {0} not found", id), HttpStatusCode.NotFound) : 
                await GetPreview(filePath, width, height, mode: modeToUse);
        }

        /// <summary>
        /// Preview of mockup
        /// </summary>
        /// <param name="id">mockup id</param>
        /// <param name="width">preview width</param>
        /// <param name="height">preview height</param>
        /// <param name="ext">specify one of valid extensions to download specified file</param>
        [HttpGet]
        public async Task<HttpResponseMessage> Mockups(string id, int width, int height, string ext = null)
        {
            if (IsUnsupportedExtension(ext, _mockupExtensions))
            {
                return GetUnsupportedExtMessage(ext);
            }

            // Mockup previews always use GetPreview's default File mode.
            var filePath = GetMockupFilePath(id, _spConfiguration, null, ext);
            return !File.Exists(filePath) ? 
                ControllerHelper.ErrorMessageToResponse(String.Format("Mockup {0} not found", id), HttpStatusCode.NotFound) : 
                await GetPreview(filePath, width, height);
        }

        /// <summary>
        /// Validates the size, picks one of two renderers and answers with the rendered file from
        /// the cache. Product rendering through the rendering service is used in Design mode, or
        /// for a PSD without a merged-image frame. Everything else goes through
        /// RenderingController.RenderTemplateThumbnail.
        /// </summary>
        private async Task<HttpResponseMessage> GetPreview(string filePath, int width, int height, Mode mode = Mode.File)
        {
            // Both sizes must be positive; zero or a negative value fails before the file is read.
            if (width <= 0)
            {
                return ControllerHelper.ErrorMessageToResponse("width is out of the range of valid values", HttpStatusCode.BadRequest);
            }

            if (height <= 0)
            {
                return ControllerHelper.ErrorMessageToResponse("height is out of the range of valid values", HttpStatusCode.BadRequest);
            }

            // Example: a .png in File mode renders flat, and a .psd in File mode renders flat only
            // if it has a merged-image frame. Any file in Design mode takes the product path.
            // Because || short-circuits, the format and frame checks run only outside Design mode.
            var renderPreviewFromProduct = mode == Mode.Design || 
                                           (ImageReader.RecognizeFormat(filePath) == FileFormat.Psd 
                                             && !RenderingController.IsPsdHasMergedImageFrame(filePath));

            // Resolved from the lifetime scope even when the product path is taken and it goes
            // unused.
            var renderingController = _scope.Resolve<RenderingController>();

            var previewPath = renderPreviewFromProduct ?
                await _renderingService.RenderTemplateThumbnailByProduct(filePath, width, height) :
                renderingController.RenderTemplateThumbnail(filePath, width, height);

            // The returned preview path is handed with the file cache to the helper that builds
            // the response.
            return ControllerHelper.CacheFileToResponse(_fileCache, previewPath);
        }
        #endregion

        #region Upload and move
        [HttpPost,
         ActionName("Designs")]
        public Task<HttpResponseMessage> UploadDesign()
        {
            // POST without an id stores the upload directly in the design root.
            return Upload(_spConfiguration.DesignFolderPath, null);
        }

        [HttpPost]
        public Task<HttpResponseMessage> Designs(string id)
        {
            // POST with an id treats that id as a subfolder under the design root, created if it
            // is missing.
            return Upload(_spConfiguration.DesignFolderPath, id);
        }

        [HttpPost,
         ActionName("Mockups")]
        public Task<HttpResponseMessage> UploadMockup()
        {
            // POST without an id stores the upload directly in the mockup root.
            return Upload(_spConfiguration.MockupFolderPath, null);
        }

        /// <summary>
        /// Renames, moves or copies one design within the design root, optionally taking its linked
        /// files along. path is a folder relative to the root and name is a new file name without
        /// extension. At least one of them is required, and the source extension is always kept.
        /// </summary>
        [HttpPatch,
         ActionName("Designs")]
        public HttpResponseMessage MoveDesign(string id, string path = null, string name = null, bool overwrite = false, bool copy = false, bool moveWithLinks = false, string ext = null)
        {
            if (IsUnsupportedExtension(ext, _designFolderExtensions))
            {
                return GetUnsupportedExtMessage(ext);
            }

            var fileToMove = GetDesignFilePath(id, _spConfiguration, ext);

            if (!File.Exists(fileToMove))
            {
                return ControllerHelper.ErrorMessageToResponse(String.Format("Design {0} not found", id), HttpStatusCode.NotFound);
            }

            if (path == null && name == null)
            {
                return ControllerHelper.ErrorMessageToResponse("You should fill name or path", HttpStatusCode.BadRequest);
            }


            // path must start with a word character, or with any character followed by '/', then
            // contain only word characters and slashes. name may contain only word characters, so
            // dots and separators are rejected.
            if (path != null && !new System.Text.RegularExpressions.Regex(@"^(\w|./)[\w/]*$").IsMatch(path))
            {
                return ControllerHelper.ErrorMessageToResponse("Invalid path", HttpStatusCode.BadRequest);
            }

            if (name != null && !new System.Text.RegularExpressions.Regex(@"^\w*$").IsMatch(name))
            {
                return ControllerHelper.ErrorMessageToResponse("Invalid name", HttpStatusCode.BadRequest);
            }

            // With path null, the target folder is the design root itself.
            var moveFileInfo = new MoveFileInfo(fileToMove, name, path, overwrite, copy, _spConfiguration.DesignFolderPath);

            // Without moveWithLinks, only the design file itself changes location.
            if (!moveWithLinks)
            {
                return CopyFile(moveFileInfo);
            }

                // Links are read as paths relative to the design's folder. If none are found, the
                // request falls back to a single-file move.
                var linksRelativePath = IdmlHelper.GetLinksFromId(fileToMove);
                var folder = Path.GetDirectoryName(fileToMove);
                if (linksRelativePath == null || folder == null)
                {
                    return CopyFile(moveFileInfo);
                }

                // All link targets are worked out before any file is touched, so a conflict aborts
                // the whole request with nothing changed.
                var moveLinkInfos = new List<MoveFileInfo>();
                var cannotBeOverwrittenLinks = new List<string>();
                foreach (var linkRelativePath in linksRelativePath)
                {
                    var containingFolder = Path.GetDirectoryName(linkRelativePath);
                    if (containingFolder == null)
                    {
                        continue;
                    }

                    // Each link keeps its relative folder under the new path, so path 'new' and
                    // link 'Links/a.png' target 'new/Links/a.png'. Overwrite is forced to true, so
                    // GetFileNameAfterMove returns the plain target name rather than a unique one.
                    // That is what lets the File.Exists check below detect a conflict.
                    var linkInfo = new MoveFileInfo(Path.Combine(folder, linkRelativePath), null, Path.Combine(path ?? "", containingFolder), true, copy, _spConfiguration.DesignFolderPath);
                    var linkTarget = GetFileNameAfterMove(linkInfo);
                    // A link whose target equals its current location, compared as
                    // case-insensitive full paths, is left in place; this happens when only the
                    // name changes.
                    if (String.Equals(Path.GetFullPath(linkTarget), Path.GetFullPath(linkInfo.SourceFile), StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    moveLinkInfos.Add(linkInfo);

                    // An existing file at any link target blocks the request, even though links
                    // are flagged to overwrite.
                    if (File.Exists(linkTarget))
                    {
                        cannotBeOverwrittenLinks.Add(linkRelativePath);
                    }
                }

                if (cannotBeOverwrittenLinks.Any())
                {
                    // Lists every conflicting link in quotes, for example "Cannot move
                    // 'Links/a.png', 'Links/b.png'. …".
                    var pathsForList = string.Join(", ", cannotBeOverwrittenLinks.Select(x => String.Format("'{0}'", x)));
                    return ControllerHelper.ErrorMessageToResponse(String.Format("Cannot move {0}. Linked file cannot be overwritten.", pathsForList), HttpStatusCode.BadRequest);
                }

                // Links are moved or copied first and their responses are discarded. The caller
                // sees only the result for the design file.
                foreach (var moveLinkInfo in moveLinkInfos)
                {
                    CopyFile(moveLinkInfo);
                }

                return CopyFile(moveFileInfo);
        }

        /// <summary>
        /// Applies the same validation and single-file move as MoveDesign, confined to the mockup
        /// root and without linked files.
        /// </summary>
        [HttpPatch,
         ActionName("Mockups")]
        public HttpResponseMessage MoveMockup(string id, string path = null, string name = null, bool overwrite = false, bool copy = false, string ext = null)
        {
            if (IsUnsupportedExtension(ext, _mockupExtensions))
            {
                return GetUnsupportedExtMessage(ext);
            }

            var fileToMove = GetMockupFilePath(id, _spConfiguration, ext: ext);

            if (!File.Exists(fileToMove))
            {
                return ControllerHelper.ErrorMessageToResponse(String.Format("Mockup {0} not found", id), HttpStatusCode.NotFound);
            }

            if (path == null && name == null)
            {
                return ControllerHelper.ErrorMessageToResponse("You should fill name or path", HttpStatusCode.BadRequest);
            }

            if (path != null && !new System.Text.RegularExpressions.Regex(@"^(\w|./)[\w/]*$").IsMatch(path))
            {
                return ControllerHelper.ErrorMessageToResponse("Invalid path", HttpStatusCode.BadRequest);
            }

            if (name != null && !new System.Text.RegularExpressions.Regex(@"^\w*$").IsMatch(name))
            {
                return ControllerHelper.ErrorMessageToResponse("Invalid name", HttpStatusCode.BadRequest);
            }

            return CopyFile(new MoveFileInfo(fileToMove, name, path, overwrite, copy, _spConfiguration.MockupFolderPath));
        }

        [HttpPost]
        public Task<HttpResponseMessage> Mockups(string id)
        {
            return Upload(_spConfiguration.MockupFolderPath, id);
        }

        /// <summary>
        /// Reads the whole multipart body into memory and stores only its first part. The name
        /// comes from that part's Content-Disposition header with quotes removed. Path.GetFileName
        /// drops any client directory, so 'dir/logo.png' becomes 'logo.png'. A missing part, a
        /// blank name or a zero-length stream each gives 400 'content is empty'.
        /// </summary>
        private async Task<HttpResponseMessage> Upload(string root, string folder)
        {
            if (!Request.Content.IsMimeMultipartContent())
            {
                return new HttpResponseMessage(HttpStatusCode.UnsupportedMediaType);
            }

            var provider = new MultipartMemoryStreamProvider();
            await Request.Content.ReadAsMultipartAsync(provider);

            var file = provider.Contents.FirstOrDefault();

            if (file == null)
            {
                return ControllerHelper.ErrorMessageToResponse("content is empty", HttpStatusCode.BadRequest);
            }

            var fileName = Path.GetFileName(file.Headers.ContentDisposition.FileName.Replace("\"", ""));

            if (String.IsNullOrWhiteSpace(fileName))
            {
                return ControllerHelper.ErrorMessageToResponse("content is empty", HttpStatusCode.BadRequest);
            }

            using (var stream = file.ReadAsStreamAsync().Result)
            {
                if (stream.Length == 0)
                {
                    return ControllerHelper.ErrorMessageToResponse("content is empty", HttpStatusCode.BadRequest);
                }

                // The JSON body is the id of the stored file as built by PostFile.
                return ControllerHelper.ToJsonResponse(PostFile(stream, root, folder, fileName));
            }
        }

        /// <summary>
        /// Cleans folder, confines it to root (an empty folder means root itself), creates it when
        /// missing and writes the stream to the path from ImagePickerController.GetUniqueFilePath.
        /// Returns the new id: folder plus file name without extension, with forward slashes, so
        /// folder 'sub' and a saved 'logo.png' give 'sub/logo'.
        /// </summary>
        public String PostFile(Stream stream, String root, String folder, String fileName)
        {
            folder = GetCleanFolderName(folder) ?? "";

            var folderPath = Path.Combine(root, folder);
            if (!IsInsideFolder(root, folderPath, true))
            {
                // Throwing HttpResponseException makes Web API answer 400 when the folder resolves
                // outside root.
                throw new HttpResponseException(HttpStatusCode.BadRequest);
            }
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }

            var filePath = ImagePickerController.GetUniqueFilePath(folderPath, fileName);
            SaveStream(stream, filePath);

            return Path.Combine(folder, Path.GetFileNameWithoutExtension(filePath)).Replace("\\", "/");
        }
        #endregion

        #region Delete
        /// <summary>
        /// Without ext, id is first tried as a directory, and a matching directory is deleted with
        /// its contents in preference to a file of the same base name. Otherwise, or when no such
        /// directory exists, the file resolved by GetDesignFilePath is deleted. When neither
        /// exists, the request gets a 404.
        /// </summary>
        [HttpDelete,
         ActionName("Designs")]
        public HttpResponseMessage DeleteDesign(string id, string ext = null)
        {
            if (IsUnsupportedExtension(ext, _designFolderExtensions))
            {
                return GetUnsupportedExtMessage(ext);
            }

            if (String.IsNullOrEmpty(ext))
            {
                var folder = GetDesignFolderPath(id, _spConfiguration);

                if (folder != null && Directory.Exists(folder))
                {
                    // Logged before the delete runs. A failure is logged separately by
                    // DeleteDirectory and rethrown.
                    _logger.Info(String.Format("ProductTemplatesController.DeleteDesign: directory {0} was deleted", folder));
                    return DeleteDirectory(folder);
                }
            }

            var design = GetDesignFilePath(id, _spConfiguration, ext);

            if (File.Exists(design))
            {
                return DeleteFile(design);
            }

            return ControllerHelper.ErrorMessageToResponse(String.Format("Design {0} {1} is not found", String.IsNullOrEmpty(ext) ? "file or directory" : "", id), HttpStatusCode.NotFound);
        }

        /// <summary>
        /// Mockup counterpart of DeleteDesign: a directory first when ext is empty, then the
        /// resolved mockup file, otherwise a 404.
        /// </summary>
        [HttpDelete,
         ActionName("Mockups")]
        public HttpResponseMessage DeleteMockup(string id, string ext = null)
        {
            if (IsUnsupportedExtension(ext, _mockupExtensions))
            {
                return GetUnsupportedExtMessage(ext);
            }

            if (String.IsNullOrEmpty(ext))
            {
                var folder = GetMockupFolderPath(id, _spConfiguration);

                if (folder != null && Directory.Exists(folder))
                {
                    _logger.Info(String.Format("ProductTemplatesController.DeleteMockup: directory {0} was deleted", folder));
                    return DeleteDirectory(folder);
                }
            }

            var mockup = GetMockupFilePath(id, _spConfiguration, ext: ext);

            if (File.Exists(mockup))
            {
                return DeleteFile(mockup);
            }

            return ControllerHelper.ErrorMessageToResponse(String.Format("Mockup {0} {1} is not found", String.IsNullOrEmpty(ext) ? "file or directory" : "", id), HttpStatusCode.NotFound);
        }

        /// <summary>
        /// Callers check File.Exists before calling, so this always targets a file that was present
        /// a moment earlier.
        /// </summary>
        private static HttpResponseMessage DeleteFile(string filePath)
        {
            File.Delete(filePath);
            return new HttpResponseMessage(HttpStatusCode.OK);
        }

        /// <summary>
        /// Any failure is logged with the directory path and rethrown unchanged, so the caller
        /// still receives the original exception.
        /// </summary>
        private HttpResponseMessage DeleteDirectory(string path)
        {
            try
            {
                FsUtils.DeleteDirectory(path);
                return new HttpResponseMessage(HttpStatusCode.OK);
            }
            catch (Exception exception)
            {
                _logger.Error(exception, String.Format("ProductTemplatesController.DeleteDirectory: exception occured, directory {0}", path));
                throw;
            }
        }
        #endregion

        #region Put
        /// <summary>
        /// Replaces or creates a design at the path derived from id. With no ext and no existing
        /// file, the fallback '.psd' applies, so the upload is written as '&lt;id&gt;.psd' whatever
        /// its content.
        /// </summary>
        [HttpPut,
         ActionName("Designs")]
        public Task<HttpResponseMessage> PutDesign(string id, string ext = null)
        {
            if (IsUnsupportedExtension(ext, _designFolderExtensions))
            {
                return Task.FromResult( GetUnsupportedExtMessage(ext));
            }

            return Put(GetDesignFilePath(id, _spConfiguration, ext));
        }

        /// <summary>
        /// When no ext is given and no existing mockup matches id, the first lookup yields null.
        /// The extension is then taken from the first file of the current ASP.NET request, so
        /// uploading 'photo.jpg' to id 'a/b' writes 'a/b.jpg'.
        /// </summary>
        [HttpPut,
         ActionName("Mockups")]
        public Task<HttpResponseMessage> PutMockup(string id, string ext = null)
        {
            if (IsUnsupportedExtension(ext, _mockupExtensions))
            {
                return Task.FromResult(GetUnsupportedExtMessage(ext));
            }

            var fullPath = GetMockupFilePath(id, _spConfiguration, ext: ext) ?? 
                GetMockupFilePath(id, _spConfiguration, defaultExt: Path.GetExtension(HttpContext.Current.Request.Files[0].FileName));
            return Put(fullPath);
        }

        /// <summary>
        /// Applies the same first-part and non-empty rules as Upload, but writes to a fixed path
        /// and truncates any existing file instead of choosing a new name.
        /// </summary>
        private async Task<HttpResponseMessage> Put(string filePath)
        {
            if (!Request.Content.IsMimeMultipartContent())
            {
                return new HttpResponseMessage(HttpStatusCode.UnsupportedMediaType);
            }

            var provider = new MultipartMemoryStreamProvider();
            await Request.Content.ReadAsMultipartAsync(provider);

            var uploadedFile = provider.Contents.FirstOrDefault();

            if (uploadedFile == null)
            {
                return ControllerHelper.ErrorMessageToResponse("content is empty", HttpStatusCode.BadRequest);
            }

            using (var stream = uploadedFile.ReadAsStreamAsync().Result)
            {
                if (stream.Length == 0)
                {
                    return ControllerHelper.ErrorMessageToResponse("content is empty", HttpStatusCode.BadRequest);
                }

                PutFile(stream, filePath);
            }

            return new HttpResponseMessage(HttpStatusCode.OK);
        }

        /// <summary>
        /// Creates the parent directory when needed. An empty directory name, as for a bare
        /// relative file name, skips that step.
        /// </summary>
        public void PutFile(Stream stream, string filePath)
        {
            var fileDirectory = Path.GetDirectoryName(filePath);

            if (!String.IsNullOrWhiteSpace(fileDirectory) && !Directory.Exists(fileDirectory))
            {
                Directory.CreateDirectory(fileDirectory);
            }

            SaveStream(stream, filePath);
        }

        /// <summary>
        /// An existing file is truncated and rewritten, and a missing one is created with
        /// CreateNew. Copying starts at the source stream's current position.
        /// </summary>
        private static void SaveStream(Stream stream, string filePath)
        {
            using (var writeStream = new FileStream(filePath, File.Exists(filePath) ? FileMode.Truncate : FileMode.CreateNew, FileAccess.Write))
            {
                stream.CopyTo(writeStream);
            }
        }
        #endregion

        #region Path helpers
        /// <summary>
        /// Turns a design id such as 'folder/name' into a full path under the design root. Returns
        /// null for an empty id or one resolving to the root or outside it. Otherwise the result
        /// may name a missing file, because an explicit ext is used unchecked and '.psd' is the
        /// fallback when no design extension matches.
        /// </summary>
        public static string GetDesignFilePath(string design, ISpConfiguration config, string ext = null)
        {
            if (!String.IsNullOrEmpty(design))
            {
                var templatePattern = Path.Combine(config.DesignFolderPath, GetCleanFilePath(design));
                return IsInsideFolder(config.DesignFolderPath, templatePattern, false) ? GetTemplateFilePath(templatePattern, _designExtensions, ext, ".psd") : null;
            }

            return null;
        }

        /// <summary>
        /// Resolves id as a folder under the design root. Unlike the file variant, the root itself
        /// is accepted because allowRoot is true.
        /// </summary>
        public static string GetDesignFolderPath(string folder, ISpConfiguration config)
        {
            if (!String.IsNullOrEmpty(folder))
            {
                var folderPath = Path.Combine(config.DesignFolderPath, GetCleanFilePath(folder));
                return IsInsideFolder(config.DesignFolderPath, folderPath, true) ? folderPath : null;
            }

            return null;
        }

        /// <summary>
        /// Mockup counterpart of GetDesignFilePath. defaultExt is null unless the caller supplies
        /// one, so an unmatched id with no ext yields null.
        /// </summary>
        public static string GetMockupFilePath(string mockup, ISpConfiguration config, string defaultExt = null, string ext = null)
        {
            if (!String.IsNullOrEmpty(mockup))
            {
                var templatePattern = Path.Combine(config.MockupFolderPath, GetCleanFilePath(mockup));
                return IsInsideFolder(config.MockupFolderPath, templatePattern, false) ? GetTemplateFilePath(templatePattern, _mockupExtensions, ext, defaultExt) : null;
            }

            return null;
        }

        /// <summary>
        /// Mockup counterpart of GetDesignFolderPath, accepting the mockup root itself.
        /// </summary>
        public static string GetMockupFolderPath(string folder, ISpConfiguration config)
        {
            if (!String.IsNullOrEmpty(folder))
            {
                var folderPath = Path.Combine(config.MockupFolderPath, GetCleanFilePath(folder));
                return IsInsideFolder(config.MockupFolderPath, folderPath, true) ? folderPath : null;
            }

            return null;
        }

        /// <summary>
        /// Returns existing template file
        /// </summary>
        /// <param name="templatePattern">Full path to file or file without extension</param>
        /// <param name="validExtensions"></param>
        /// <param name="ext">Extension to use, templatePattern doesn't include extension</param>
        /// <param name="defaultExt">Using if principal extensions didn't allow to get file</param>
        /// <returns>File path with ext if ext is given, otherwise existing file path, or null if file with any of valid extensions doesn't exist and no defaultExt is given</returns>
        private static string GetTemplateFilePath(string templatePattern, string[] validExtensions, string ext = null, string defaultExt = null)
        {
            string filePath = null;

            // An explicit ext short-circuits the search: pattern 'root/a/b' with ext 'PNG' returns
            // 'root/a/b.png' whether or not that file exists.
            if (!String.IsNullOrEmpty(ext))
            {
                filePath = templatePattern + "." + ext.ToLower();
                return filePath;
            }

            // Otherwise each valid extension is tried in array order, and the first existing file
            // wins. filePath is reset after each miss so a failed candidate is never returned.
            foreach (var validExtension in validExtensions)
            {
                filePath = templatePattern + validExtension;

                if (File.Exists(filePath))
                {
                    break;
                }

                filePath = null;
            }

            // defaultExt applies only when no candidate exists, and again without an existence
            // check.
            if (filePath == null && defaultExt != null)
            {
                filePath = templatePattern + defaultExt;
            }

            return filePath;
        }

        /// <summary>
        /// Sanitises an id in two passes. Invalid path characters anywhere become '_'. Then
        /// characters invalid in file names are replaced with '_' in the last segment only, leaving
        /// separators in the directory part intact. On Windows, 'cards/a*b' keeps directory 'cards'
        /// and its last segment becomes 'a_b'.
        /// </summary>
        private static string GetCleanFilePath(string filePath)
        {
            var folderName = GetCleanFolderName(filePath);
            var directoryName = Path.GetDirectoryName(folderName);
            var fileName = Path.GetInvalidFileNameChars().Aggregate(Path.GetFileName(folderName), (current, c) => current.Replace(c.ToString(), "_"));
            return String.IsNullOrWhiteSpace(directoryName) ? fileName : Path.Combine(directoryName, fileName);
        }

        /// <summary>
        /// Returns null for null or blank input, which PostFile turns into an empty folder meaning
        /// the root itself.
        /// </summary>
        private static string GetCleanFolderName(string folderName)
        {
            if (String.IsNullOrWhiteSpace(folderName))
            {
                return null;
            }

            return Path.GetInvalidPathChars().Aggregate(folderName, (current, c) => current.Replace(c.ToString(), "_"));
        }

        /// <summary>
        /// Both paths are made absolute, which resolves '..' segments, and end with exactly one
        /// separator, so the prefix test compares whole folder names. For example, 'data/designs2/'
        /// does not start with 'data/designs/'. With allowRoot false, the path must be longer than
        /// the root, so the root itself is rejected. Case is ignored.
        /// </summary>
        private static bool IsInsideFolder(string root, string path, bool allowRoot)
        {
            var fullRoot = Path.GetFullPath(root).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return fullPath.StartsWith(fullRoot, StringComparison.OrdinalIgnoreCase) && (allowRoot || fullPath.Length > fullRoot.Length);
        }
        #endregion

        #region Move helpers
        /// <summary>
        /// Holds one move or copy request. Directory is the root joined with the relative path, or
        /// the root alone when path is null.
        /// </summary>
        private class MoveFileInfo
        {
            public string SourceFile;
            public string Name;
            public string Directory;
            public bool Overwrite;
            public bool Copy;

            /// <summary>
            /// Information about source file and destination folder and name for file.
            /// </summary>
            /// <param name="sourceFile">File to move</param>
            /// <param name="name">Destination file name without extension</param>
            /// <param name="path">Relative path to folder (root path, specified in settingks, is root path for this path)</param>
            /// <param name="overwrite">If file with same name already exists, and this flag is true it overwrite this file, otherwise it puts file in new unique name location, like 'myfile (1).ext'</param>
            /// <param name="copy">Create a copy instead of moving the original</param>
            /// <param name="rootPath">Root path for templates - 'designsFolder' for design file and 'mockupsFolder' for a mockup</param>
            public MoveFileInfo(string sourceFile, string name, string path, bool overwrite, bool copy, string rootPath)
            {
                SourceFile = sourceFile;
                Name = name;
                Directory = path == null ? rootPath : Path.Combine(rootPath, path);
                Overwrite = overwrite;
                Copy = copy;
            }
        }

        /// <summary>
        /// Carries out a MoveFileInfo: ensures the target folder exists, computes the target name,
        /// refuses when it equals the source, then copies (honouring Overwrite) or moves. A move
        /// deletes any existing target first, because File.Move does not replace an existing file.
        /// </summary>
        private static HttpResponseMessage CopyFile(MoveFileInfo info)
        {
            if (!Directory.Exists(info.Directory))
            {
                Directory.CreateDirectory(info.Directory);
            }

            var newFilePath = GetFileNameAfterMove(info);

            // This is an exact, case-sensitive string comparison of the two paths.
            if (newFilePath.Equals(info.SourceFile))
            {
                return ControllerHelper.ErrorMessageToResponse("You can not overwrite the source file.", HttpStatusCode.BadRequest);
            }

            if (info.Copy)
            {
                System.IO.File.Copy(info.SourceFile, newFilePath, info.Overwrite);
            }
            else
            {
                if (System.IO.File.Exists(newFilePath))
                {
                    System.IO.File.Delete(newFilePath);
                }

                System.IO.File.Move(info.SourceFile, newFilePath);
            }

            return new HttpResponseMessage(HttpStatusCode.OK);
        }

        /// <summary>
        /// Keeps the source extension: name 'b' for source 'x/a.png' gives 'b.png' in
        /// info.Directory, and without a name the source file name is reused. If that target exists
        /// and Overwrite is false, the name from ImagePickerController.GetUniqueFilePath is
        /// combined with the directory instead.
        /// </summary>
        private static string GetFileNameAfterMove(MoveFileInfo info)
        {
            var extension = Path.GetExtension(info.SourceFile);
            var fileName = info.Name == null ?
                Path.GetFileName(info.SourceFile) :
                info.Name + extension;

            var newFilePath = Path.Combine(info.Directory, fileName);

            if (File.Exists(newFilePath) && !info.Overwrite)
            {
                fileName = ImagePickerController.GetUniqueFilePath(info.Directory, fileName);
                newFilePath = Path.Combine(info.Directory, fileName);
            }

            return newFilePath;
        }

        #endregion

        #region Enumerators

        /// <summary>
        /// Validates subfolder before listing. Invalid path characters give 400, and so does a
        /// subfolder that resolves outside root or does not exist. Without a subfolder, the root is
        /// listed.
        /// </summary>
        private IHttpActionResult GetFiles(string root, string[] allowedExtensions, bool includeExtension, string subfolder = null)
        {
            var folder = root;
            if (!String.IsNullOrEmpty(subfolder))
            {
                if (subfolder.IndexOfAny(Path.GetInvalidPathChars()) != -1)
                {
                    return BadRequest(String.Format("{0} contains invalid path chars", "subfolder"));
                }
                folder = Path.Combine(root, subfolder);
                if (!IsInsideFolder(root, folder, true))
                {
                    return BadRequest(String.Format("Cannot find folder '{0}'", subfolder));
                }
            }

            if (!Directory.Exists(folder))
            {
                return BadRequest(String.Format("Cannot find folder '{0}'", subfolder));
            }

            var files = GetFilesWithExtension(new DirectoryInfo(folder), allowedExtensions);

            // The sequence is lazy, so the folder walk runs while the result is serialised.
            // ext=false projects each entry to its id only.
            return includeExtension ? (IHttpActionResult)Ok(files) : Ok(files.Select(x => x.Id));
        }

        /// <summary>
        /// A listing entry. Id is relative to the listed folder and Ext is the extension without
        /// its dot.
        /// </summary>
        public class FileWithExtension
        {
            public String Id;
            public String Ext;
        }

        /// <summary>
        /// Walks the tree breadth-first from root, yielding each folder's matching files before
        /// queueing its subfolders, so top-level files come first. Extensions match
        /// case-insensitively but Ext keeps the file's own case, so 'a.PNG' yields Ext 'PNG'. Each
        /// Id comes from PathUtils.GetRelativeFileNameWithoutExtension against this root, with
        /// separators turned into '/'.
        /// </summary>
        private static IEnumerable<FileWithExtension> GetFilesWithExtension(DirectoryInfo root, string[] allowedExtensions)
        {
            var visitedFolders = new HashSet<DirectoryInfo>();
            var queue = new Queue<DirectoryInfo>();
            queue.Enqueue(root);
            while (queue.Count != 0)
            {
                var folder = queue.Dequeue();
                // A folder already in the visited set is skipped when it is dequeued again.
                if (visitedFolders.Contains(folder))
                {
                    continue;
                }
                visitedFolders.Add(folder);

                var files = folder.EnumerateFiles().Where(f => allowedExtensions.Contains(Path.GetExtension(f.Name), StringComparer.InvariantCultureIgnoreCase));
                foreach (var file in files)
                {
                    var id = PathUtils.GetRelativeFileNameWithoutExtension(root.FullName, file).Replace(Path.DirectorySeparatorChar, '/');
                    yield return new FileWithExtension {Id = id, Ext = Path.GetExtension(file.Name).Replace(".", "")};
                }

                foreach (var subdirectory in folder.EnumerateDirectories())
                {
                    queue.Enqueue(subdirectory);
                }
            }
        }
        #endregion

        #region Extensions

        /// <summary>
        /// A null or empty ext is never unsupported, since it means the extension should be
        /// searched for. Otherwise the value is lower-cased and given a dot before lookup, so 'PNG'
        /// matches '.png', while '.png' becomes '..png' and fails.
        /// </summary>
        private static bool IsUnsupportedExtension(string ext, string[] extensions)
        {
            return !String.IsNullOrEmpty(ext) && Array.IndexOf(extensions, "." + ext.ToLower()) == -1;
        }

        private static HttpResponseMessage GetUnsupportedExtMessage(string ext)
        {
            return ControllerHelper.ErrorMessageToResponse(String.Format("Unsupported extension '{0}'", ext), HttpStatusCode.BadRequest);
        }
        #endregion


        /// <summary>
        /// File renders any template as a flat image, while Design sends it through product
        /// rendering in GetPreview.
        /// </summary>
        public enum Mode
        {
            File,
            Design
        }
    }
}
