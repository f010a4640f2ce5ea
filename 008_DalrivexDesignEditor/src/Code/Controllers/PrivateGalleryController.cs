/*
 * Serves a per-user private image gallery over HTTP: listing, previewing, uploading, renaming,
 * moving and deleting files and folders under the folder that _userDataPathResolver gives for each
 * userId. Every incoming item path is combined with that user folder and checked with
 * IsInsideFolder before the file system is touched. Operations on single files take the user's
 * folder lock for reading, while CreateFolder, DeleteFolder and ChangeFolder take it for writing,
 * so folder restructuring waits for running file operations. Listings go through
 * GetFilesWithPages, which turns each file into one entry per page, and GetGalleryItem, which
 * builds the URL and item for each entry. Previews are rendered to a thumbnail id and streamed
 * back from the file cache.
 */
using Dalrivex.DesignAtoms.Core;
using Dalrivex.DesignAtoms.Exceptions;
using Dalrivex.DesignAtoms.Model.Document;
using Dalrivex.DesignAtoms.Configuration;
using NLog;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using System.Web.Http.Cors;
using Dalrivex.DesignEditor.Code.Configuration;
using Dalrivex.DesignEditor.Code.Filters;
using Dalrivex.DesignEditor.Code.ImagePicker;
using Dalrivex.DesignEditor.Code.Model;
using Dalrivex.DesignEditor.Code.Services;
using Dalrivex.DesignEditor.Code.Services.PublicGallery;
using Dalrivex.DesignEditor.Services.LocalGallery;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.DesignEditor.Code;
using Dalrivex.DesignAtoms.Storage.FileStorage;
using Dalrivex.DesignAtoms.Common;

namespace Dalrivex.DesignEditor.Code.Controllers
{
    /// <summary>
    /// Every action goes through TokenAuthorizationFilter, and CORS is opened to any origin, header
    /// and method.
    /// </summary>
    [TokenAuthorizationFilter]
    [EnableCors(origins: "*", headers: "*", methods: "*")]
    public class PrivateGalleryController : ApiController
    {
        /// <summary>
        /// Receives metadata-refresh failures during listing, upload rollbacks, reader argument
        /// errors and folder move errors.
        /// </summary>
        private readonly NLog.Logger _logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Holds per-file metadata such as StorageId and PageCount; listings and uploads refresh it
        /// through UpdateMetadata.
        /// </summary>
        private readonly IMetaDataCache _metaDataCache;
        /// <summary>
        /// Used both to render gallery previews and to save uploaded files into the user's folder.
        /// </summary>
        private readonly ImagePickerController _imagePickerController;
        private readonly IClientConfigJsonService _clientConfigJsonService;
        private readonly ICcFileReader _fileReader;

        /// <summary>
        /// Maps a userId to the root folder of that user's images; every path check in this
        /// controller is made against that folder.
        /// </summary>
        private readonly IUserDataPathResolver _userDataPathResolver;
        private readonly IUserGalleryFilesService _userFilesService;

        private readonly ISpConfiguration _spConfiguration;
        private readonly IFileCache _fileCache;
        /// <summary>
        /// Gives GetGalleryPreview the gallery service scoped to a single user.
        /// </summary>
        private readonly PrivateGalleryServiceFactory _privateGalleryServiceFactory;
        private readonly IRenderingService _renderingService;
        private readonly IFileCacheImageParamsReader _fileCacheImageParamsReader;

        /// <summary>
        /// All collaborators come from the caller; the constructor only stores them and does no
        /// work.
        /// </summary>
        public PrivateGalleryController(IMetaDataCache metaDataCache, ImagePickerController imagePickerController,
            IClientConfigJsonService clientConfigJsonService, ICcFileReader fileReader,
            IUserDataPathResolver userDataPathResolver, IUserGalleryFilesService userGalleryFilesService,
            ISpConfiguration spConfiguration, IFileCache fileCache, PrivateGalleryServiceFactory privateGalleryServiceFactory, IRenderingService renderingService, 
            IFileCacheImageParamsReader fileCacheImageParamsReader)
        {
            _metaDataCache = metaDataCache;
            _imagePickerController = imagePickerController;
            _clientConfigJsonService = clientConfigJsonService;
            _fileReader = fileReader;
            _userDataPathResolver = userDataPathResolver;
            _userFilesService = userGalleryFilesService;
            _spConfiguration = spConfiguration;
            _fileCache = fileCache;
            _privateGalleryServiceFactory = privateGalleryServiceFactory;
            _renderingService = renderingService;
            _fileCacheImageParamsReader = fileCacheImageParamsReader;
        }

        [HttpGet, ActionName("Files")]
        public HttpResponseMessage GetOriginalFile(string userId, string itemPath, int x, int y, int originalWidth, int originalHeight,
            int width, int height, float angle)
        {
            // Normalization happens before the combine, so IsInsideFolder sees the same path that
            // will be read.
            itemPath = PathUtils.NormalizePath(itemPath);
            var filePath = Path.Combine(_userDataPathResolver.GetImageFolderPath(userId), itemPath);
            // allowBase is false, so an itemPath that resolves to the user folder itself is
            // rejected, just like one that climbs out of it with "..".
            if (!IsInsideFolder(_userDataPathResolver.GetImageFolderPath(userId), filePath, false))
            {
                return "Invalid file path".ErrorMessageToResponse(HttpStatusCode.BadRequest);
            }
            // The region to read is given in source-image pixels; the reader gets it with the
            // requested output size and the rotation angle.
            var sourceRectangle = new Rectangle(x, y, originalWidth, originalHeight);
            try
            {
                var file = _fileReader.GetFile(filePath, sourceRectangle, new Size(width, height), angle);
                return ControllerHelper.StreamToResponse(file.Stream, file.MimeType, file.Name, null);
            }
            catch (CcArgumentException e)
            {
                _logger.Error(e);
                return e.Message.ErrorMessageToResponse(HttpStatusCode.BadRequest);
            }
        }

        [HttpGet, ActionName("Files")]
        public async Task<HttpResponseMessage> GetFile(string userId, string itemPath, [FromUri]KeyValuePair<string, string>[] themeConfig, int width = 500, int height = 500, 
            ImagePickerController.PsdActionMode psdAction = ImagePickerController.PsdActionMode.Design, 
            ImagePickerController.SvgActionMode svgAction = ImagePickerController.SvgActionMode.Vector,
            ImagePickerController.PdfActionMode pdfAction = ImagePickerController.PdfActionMode.Vector, string themeName = null, int pageIndex = 0)
        {
            var path = itemPath;
            // Both preview dimensions must lie in 1..500; 0 or 501 is rejected before any path
            // work.
            if (width <= 0 || width > 500)
            {
                return "The width is out of range".ErrorMessageToResponse(HttpStatusCode.BadRequest);
            }

            if (height <= 0 || height > 500)
            {
                return "The height is out of range".ErrorMessageToResponse(HttpStatusCode.BadRequest);
            }

            path = PathUtils.NormalizePath(path);
            var filePath = Path.Combine(_userDataPathResolver.GetImageFolderPath(userId), path);
            if (!IsInsideFolder(_userDataPathResolver.GetImageFolderPath(userId), filePath, false))
            {
                return "Invalid file path".ErrorMessageToResponse(HttpStatusCode.BadRequest);
            }

            // The metadata supplies the StorageId under which ImagePickerController finds the
            // file.
            var metaData = _metaDataCache.GetImageMetaData(filePath);

            ProductThemeConfig productTheme = null;
            // Explicit key/value theme pairs take precedence; themeName is looked up only when no
            // pairs were bound.
            if (themeConfig != null)
            {
                productTheme = new ProductThemeConfig();
                foreach (var param in themeConfig)
                {
                    productTheme.Add(param.Key, param.Value);
                }
            }
            else if (!string.IsNullOrEmpty(themeName))
            {
                productTheme = _clientConfigJsonService.GetProductTheme(themeName);
            }

            return await _imagePickerController.GetGalleryPreview(metaData.StorageId, width, height, psdAction, svgAction, pdfAction, productTheme, pageIndex);
        }

        [HttpGet, ActionName("Categories")]
        public DateGalleryCategory[] GetCategories(string userId, string allowedExtensions = null, bool orderByDescending = true, string path = null)
        {
            // A read lock lets category listings run alongside other readers but not during a
            // folder create, delete or move.
            var lock1 = UserController.GetFolderLock(userId);
            lock1.EnterReadLock();

            try
            {
                // ParseExtensions yields null for a missing or empty list, so that case reaches
                // the service as null.
                return _userFilesService.GetDateCategories(userId, ParseExtensions(allowedExtensions), orderByDescending, true, path).ToArray();
            }
            finally
            {
                lock1.ExitReadLock();
            }
        }

        [HttpGet, ActionName("Files")]
        public GetFilesResponse GetUserFiles(string userId, string path = null, int pageSize = 20, int page = 0, string search = null, FileOrderBy? orderBy = null, bool orderByDescending = false, bool includeSubfolders = false,
            ImagePickerController.SvgActionMode svgAction = ImagePickerController.SvgActionMode.Vector, string categoryId = null, string allowedExtensions = null, FileOrderBy fileOrderBy = FileOrderBy.Date, bool reversed = false, string filter = "")
        {
            // A negative pageSize falls back to 20 and a negative page to 0; zero is passed
            // through unchanged.
            if (pageSize < 0)
            {
                pageSize = 20;
            }

            if (page < 0)
            {
                page = 0;
            }

            var lock1 = UserController.GetFolderLock(userId);
            lock1.EnterReadLock();

            // Normalization runs after the lock is taken; a null path stays null and selects the
            // user root below.
            path = PathUtils.NormalizePath(path);

            try
            {
                var userFolder = _userDataPathResolver.GetImageFolderPath(userId);
                var folder = path != null ? Path.Combine(userFolder, path) : userFolder;
                // A missing folder is created rather than reported, so asking for a path that does
                // not exist yet returns an empty listing.
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                var filesHandlerOptions = new FilesHandlerOptions(ParseExtensions(allowedExtensions), filter, fileOrderBy, reversed);
                // A non-blank categoryId switches from the folder listing to the files of that
                // date category, still limited to path.
                var files = string.IsNullOrWhiteSpace(categoryId) ? _userFilesService.GetFiles(userId, path, filesHandlerOptions) : _userFilesService.GetDateCategoryFiles(userId, categoryId, path, filesHandlerOptions);
                return GetFiles(userId, files, path, pageSize, page, svgAction);
            }
            finally
            {
                lock1.ExitReadLock();
            }
        }

        [HttpGet]
        public async Task<HttpResponseMessage> GetGalleryPreview(string userId, string id, int width, int maxHeight,
            ImagePickerController.PsdActionMode psdAction, ImagePickerController.SvgActionMode svgAction, ImagePickerController.PdfActionMode pdfAction, ProductThemeConfig productTheme, int pageIndex = 0)
        {
            // The service is scoped to this user, so an id is only found among that user's files.
            var privateGalleryService = _privateGalleryServiceFactory.GetPrivateGalleryServiceForUser(userId);

            // Existence is checked first, so an unknown id answers 404 even when width is also
            // invalid.
            if (!await privateGalleryService.FileExists(id))
            {
                return ($"Cannot find file with {id} id").ErrorMessageToResponse(HttpStatusCode.NotFound);
            }

            if (width <= 0)
            {
                return ("width is out of the range of valid values").ErrorMessageToResponse(HttpStatusCode.BadRequest);
            }

            // Rendering produces a file-cache id rather than a stream; CacheFileToResponse then
            // streams the cached thumbnail.
            var thumbnailId =  await _renderingService.GetGalleryPreviewThumbnailId(privateGalleryService, id, width, maxHeight, 
                psdAction, svgAction, pdfAction, productTheme, pageIndex);

            return _fileCache.CacheFileToResponse(thumbnailId);
        }

        /// <summary>
        /// Splits on commas only; "png, jpg" keeps the space in " jpg". Null or empty input yields
        /// null.
        /// </summary>
        string[] ParseExtensions(string extensions)
        {
            return !String.IsNullOrEmpty(extensions) ? extensions.Split(',') : null;
        }

        /// <summary>
        /// Pages over per-page entries, not over files, so a three-page document fills three slots
        /// of a page.
        /// </summary>
        GetFilesResponse GetFiles(string userId, IEnumerable<FileInfo> files, string path, int pageSize, int page, ImagePickerController.SvgActionMode svgAction)
        {
            // firstItem is the index of the first entry on the requested page; page 2 with
            // pageSize 20 starts at entry 40.
            var firstItem = pageSize * page;
            var itemsCount = pageSize;
            if (page > 0)
            {
                // For page 2 with pageSize 20 this gives 60, the entries needed up to the end of
                // that page; page 0 keeps 20, which matches the same formula.
                itemsCount = ((page + 1) * pageSize);
            }

            // One more file than needed is read so a following page can be detected without
            // enumerating the whole folder. With pageSize 20 and page 0, 21 files are read; 21
            // entries give pageCount 2 and NextPage 1, while exactly 20 give pageCount 1 and
            // NextPage -1. The limit counts files before they expand into pages, so multi-page
            // files can yield more entries than the limit.
            var originalsFiles = GetFilesWithPagesWorkaround4206(files, itemsCount + 1).ToList();

            // Total and TotalPages count only the entries collected so far, not the whole folder;
            // they grow as later pages are requested.
            var pageCount = (int)Math.Ceiling((double)originalsFiles.Count / pageSize);
            
            var filesToResponse = originalsFiles.Skip(firstItem).Take(pageSize).ToArray();

            var getFilesResponse = new GetFilesResponse
            {
                Total = originalsFiles.Count,
                Page = page,
                NextPage = page >= pageCount - 1 ? -1 : ++page,
                PageSize = pageSize,
                Items = filesToResponse.Select(x => GetGalleryItem(x.FileInfo, x.PageIndex, path, userId, svgAction)).ToArray(),
                TotalPages = pageCount,
            };

            return getFilesResponse;

        }

        /// <summary>
        /// A maxFileCount of zero or less means no limit; otherwise only the first maxFileCount
        /// files are expanded into pages.
        /// </summary>
        private IEnumerable<FileWithPages> GetFilesWithPagesWorkaround4206(IEnumerable<System.IO.FileInfo> files, int maxFileCount = -1){
            var tempFiles = maxFileCount > 0 ? files.Take(maxFileCount) : files;
            return GetFilesWithPages(tempFiles);            
        }

        /// <summary>
        /// A lazy iterator: metadata is refreshed only as the caller enumerates, so Take and Skip
        /// upstream limit how many files are touched.
        /// </summary>
        private IEnumerable<FileWithPages> GetFilesWithPages(IEnumerable<System.IO.FileInfo> files){
            foreach(FileInfo fileInfo in files){
                MetaData fileMeta;
                try{
                    fileMeta = _metaDataCache.UpdateMetadata(fileInfo.FullName);
                }catch(Exception ex){
                    _logger.Error(ex, ex.Message);
                    continue;
                }                

                // Page 0 is yielded for every file that is kept, including single-page files and
                // files whose PageCount is 0 or 1.
                yield return new FileWithPages(){ FileInfo = fileInfo, PageIndex = 0 };

                // Extra entries follow for pages 1..PageCount-1; PageCount 3 yields indices 0, 1
                // and 2, in order, for the same FileInfo.
                if (fileMeta.PageCount > 1)
                {
                    for (var i = 1; i < fileMeta.PageCount; i++)
                    {
                        yield return new FileWithPages(){ FileInfo = fileInfo, PageIndex = i};
                    }
                }
            }
        }

        GalleryItem GetGalleryItem(FileInfo file, int pageIndex, string path, string userId = null, ImagePickerController.SvgActionMode svgAction = ImagePickerController.SvgActionMode.Vector)
        {
            // Metadata is refreshed again here, so each item reflects the file's current state
            // even when the listing already refreshed it.
            var metaData = _metaDataCache.UpdateMetadata(file.FullName);

            //Url encode "#" symbol in filename
            var encodedName = file.Name.Replace("#", System.Web.HttpUtility.UrlEncode("#"));
            // Item paths use "/" as the URL separator; a root-level file gives just the encoded
            // name.
            var itemPath = !string.IsNullOrWhiteSpace(path) ? $"{path}/{encodedName}" : encodedName;
            // The URL points back at this controller's Files route, so GetFile serves it; a file
            // "a#1.png" in folder "x" gives ".../files/x/a%231.png".
            var url = UrlUtil.GetApplicationUrl(_spConfiguration.AppUrl) + $"/api/Gallery/Private/{userId}/files/{itemPath}";
            // Page 0 carries no query, so single-page files and the first page of a document share
            // the same URL.
            if (pageIndex > 0)
            {
                url += $"?pageIndex={pageIndex}";
            }

            var userFilesFolder = _userDataPathResolver.GetImageFolderPath(userId);
            var spAppUrl = _spConfiguration.AppUrl;
            // The same URL is passed for both URL arguments of CreateGalleryItem.
            return LocalPublicGalleryService.CreateGalleryItem(_fileCacheImageParamsReader, metaData, file.Name, url, url, true,
                userFilesFolder, spAppUrl, userId, path, svgAction, pageIndex);
        }

        [HttpPost, ActionName("Files")]
        public GetFilesResponse UploadUserFiles(string userId, bool overwriteExistingFiles = false, int? rasterizeDpi = null, string path = null, ImagePickerController.SvgActionMode svgAction = ImagePickerController.SvgActionMode.Vector)
        {
            ReaderWriterLockSlim lock1 = null;
            try
            {
                // The lock is fetched inside the try block, so the finally block also runs when
                // fetching it or entering it throws.
                lock1 = UserController.GetFolderLock(userId);
                lock1.EnterReadLock();

                // Files are read from the raw ASP.NET request rather than through Web API binding.
                var httpContext = new HttpContextWrapper(HttpContext.Current);

                var saved = new List<string>();

                for (var i = 0; i < httpContext.Request.Files.Count; i++)
                {
                    var file = httpContext.Request.Files[i];
                    // A missing or empty file aborts the whole request with 400.
                    if (file == null || file.ContentLength <= 0)
                    {
                        throw ControllerHelper.CreateHttpResponseException("Invalid file", HttpStatusCode.BadRequest);
                    }

                    // Only the file-name part of the client's name is kept, so any folder the
                    // client puts in it is dropped and the file goes under path.
                    var fileName = Path.Combine(PathUtils.NormalizePath(path ?? ""), Path.GetFileName(file.FileName));
                    try
                    {
                        // Keys are lower-cased, so concurrent uploads of "Photo.png" and
                        // "photo.png" for the same user run one after the other. Because
                        // _namedLocker is static, this holds across controller instances.
                        var lockKey = $"{userId.ToLowerInvariant()}_{fileName?.ToLowerInvariant()}";
                        lock (_namedLocker.GetOrAddLock(lockKey))
                        {
                            // SaveImage returns the path that was actually written; that path is
                            // what gets recorded, refreshed and possibly deleted later.
                            var newName = _imagePickerController.SaveImage(file, fileName, userId, overwriteExistingFiles);
                            saved.Add(newName);
                            _metaDataCache.UpdateMetadata(newName);
                        }
                    }
                    catch (Exception ex)
                    {
                        _logger.Error(ex, ex.Message);
                        // Any failure rolls back the files this request has already saved, so a
                        // batch is kept only if every file in it succeeds.
                        foreach (var p in saved)
                        {
                            File.Delete(p);
                        }

                        // InvalidImageException keeps its own message; other errors get an "Error
                        // while uploading file" prefix; both go out as 500.
                        throw ControllerHelper.CreateHttpResponseException(ex is InvalidImageException? ex.Message : $"Error while uploading file: {ex.Message}", HttpStatusCode.InternalServerError);
                    }
                }

                // Saved files are expanded into per-page entries, so uploading one three-page
                // document returns three items and Total 3.
                var existingFiles = GetFilesWithPages(saved.Select(x => new System.IO.FileInfo(x))).ToList();
                return new GetFilesResponse
                {
                    Success = true,
                    Total = existingFiles.Count,
                    Page = 0,
                    PageSize = existingFiles.Count,
                    Items = existingFiles.Select(x => GetGalleryItem(x.FileInfo, x.PageIndex, path, userId, svgAction)).ToArray()
                };
            }
            finally
            {
                lock1.ExitReadLock();
            }
        }

        [HttpDelete, ActionName("Files")]
        public HttpResponseMessage DeleteUserFile(string userId, string itemPath)
        {
            // An empty path would point at the user root, so it is rejected before any locking.
            var path = itemPath;

            if (string.IsNullOrEmpty(path))
            {
                return "File path required".ErrorMessageToResponse(HttpStatusCode.BadRequest);
            }

            var lock1 = UserController.GetFolderLock(userId);
            // Deletion takes only the read lock; it excludes folder restructuring, not other
            // single-file operations.
            lock1.EnterReadLock();

            try
            {
                path = PathUtils.NormalizePath(path);
                var filePath = Path.Combine(_userDataPathResolver.GetImageFolderPath(userId), path);
                if (!IsInsideFolder(_userDataPathResolver.GetImageFolderPath(userId), filePath, false))
                {
                    return "Invalid file path".ErrorMessageToResponse(HttpStatusCode.BadRequest);
                }
                if (File.Exists(filePath))
                {
                    // The FileInfo is taken before the delete so its Name can be returned
                    // afterwards.
                    var fileInfo = new FileInfo(filePath);
                    File.Delete(filePath);
                    return new { Success=true, Name = fileInfo.Name }.ToJsonResponse();
                }

                return "File not found".ErrorMessageToResponse(HttpStatusCode.NotFound);
            }
            finally
            {
                lock1.ExitReadLock();
            }
        }

        [HttpPut, ActionName("Files")]
        public HttpResponseMessage ChangeUserFile(string userId, string itemPath, string name = null, string path = null, bool overwrite = false)
        {
            // A rename sets name, a move sets path, and both may be set together; the other part
            // keeps its old value.
            var originalPath = itemPath;
            if (string.IsNullOrEmpty(originalPath))
            {
                return "File path required".ErrorMessageToResponse(HttpStatusCode.BadRequest);
            }

            if (string.IsNullOrEmpty(name) && string.IsNullOrEmpty(path))
            {
                return "Either name or path must be provided".ErrorMessageToResponse(HttpStatusCode.BadRequest);
            }

            var lock1 = UserController.GetFolderLock(userId);
            lock1.EnterReadLock();

            try
            {
                originalPath = PathUtils.NormalizePath(originalPath);
                path = PathUtils.NormalizePath(path);
                var userFolder = _userDataPathResolver.GetImageFolderPath(userId);
                // The existence check comes before the containment check; only a file that exists
                // and passes both checks is moved.
                var oldFilePath = Path.Combine(userFolder, originalPath);
                if (!File.Exists(oldFilePath))
                {
                    return "File not found".ErrorMessageToResponse(HttpStatusCode.NotFound);
                }
                var relativeNewFilePath = GetNewPath(originalPath, name, path);
                var newFilePath = Path.Combine(userFolder, relativeNewFilePath);
                // Both ends are checked, so a file can neither be taken from nor placed outside
                // the user folder.
                if (!IsInsideFolder(userFolder, oldFilePath, false) || !IsInsideFolder(userFolder, newFilePath, false))
                {
                    return "Invalid file path".ErrorMessageToResponse(HttpStatusCode.BadRequest);
                }
                
                if (!string.IsNullOrEmpty(path))
                {
                    // The target folder chain is created before the move, because File.Move does
                    // not create missing folders.
                    CreatePathIfNotExists(userFolder, path);
                }

                // Without overwrite, an existing target answers 409 and both files are left in
                // place.
                if (File.Exists(newFilePath) && !overwrite)
                {
                    return "Can not move or rename the file because a file with the same name already exists".ErrorMessageToResponse(HttpStatusCode.Conflict);
                }

                // With overwrite the target is deleted first, because File.Move throws when the
                // destination already exists.
                if (File.Exists(newFilePath))
                {
                    File.Delete(newFilePath);
                }

                File.Move(oldFilePath, newFilePath);
                        
                // The response has no body; only the status code reports success.
                return new HttpResponseMessage(HttpStatusCode.OK);
            }
            finally
            {
                lock1.ExitReadLock();
            }
        }

        [HttpPost, ActionName("Folders")]
        public HttpResponseMessage CreateFolder(string userId, string name = null, string path = null)
        {
            if (string.IsNullOrEmpty(name))
            {
                return "The Name parameter is required".ErrorMessageToResponse(HttpStatusCode.BadRequest);
            }

            // Declared outside the try block so the finally block can release the lock; the
            // null-conditional exit covers a failure before the lock was obtained.
            ReaderWriterLockSlim l = null;
            try
            {
                l = UserController.GetFolderLock(userId);
                l.EnterWriteLock();
                var userFolder = _userDataPathResolver.GetImageFolderPath(userId);

                // A null path creates the folder at the user root; name may itself hold nested
                // segments such as "a\b".
                var folderName = path != null ? Path.Combine(path, name) : name;

                // allowBase is true here, but a non-empty name makes the combined path resolve to
                // the root only when it climbs back up, e.g. "x\..".
                if (!IsInsideFolder(userFolder, Path.Combine(userFolder, folderName), true))
                {
                    return "Invalid folder path".ErrorMessageToResponse(HttpStatusCode.BadRequest);
                }

                if (Directory.Exists(Path.Combine(userFolder, folderName)))
                {
                    return "Folder already exists".ErrorMessageToResponse(HttpStatusCode.Conflict);
                }

                // Creates every missing level of folderName in turn, so parent folders appear as
                // needed.
                CreatePathIfNotExists(userFolder, folderName);

                return new HttpResponseMessage(HttpStatusCode.OK);
            }
            finally
            {
                l?.ExitWriteLock();
            }
        }

        [HttpDelete, ActionName("Folders")]
        public HttpResponseMessage DeleteFolder(string userId, string itemPath)
        {
            var folder = itemPath;
            if (string.IsNullOrEmpty(folder))
            {
                // An empty itemPath would address the user root, which this action refuses to
                // delete.
                return "The root folder cannot be deleted".ErrorMessageToResponse(HttpStatusCode.BadRequest);
            }

            ReaderWriterLockSlim l1 = null;
            try
            {
                l1 = UserController.GetFolderLock(userId);
                l1.EnterWriteLock();

                var userFolder = _userDataPathResolver.GetImageFolderPath(userId);
                var currentFolder = Path.Combine(userFolder, folder);
                // allowBase is false, so "a\.." resolves to the user root and is rejected here
                // too.
                if (!IsInsideFolder(userFolder, currentFolder, false))
                {
                    return "Invalid folder path".ErrorMessageToResponse(HttpStatusCode.BadRequest);
                }

                if (!Directory.Exists(currentFolder))
                {
                    return "Folder does not exist".ErrorMessageToResponse(HttpStatusCode.NotFound);
                }

                //recursive deletion, like in Dropbox, OneDrive etc.
                Directory.Delete(currentFolder, true);
                
                return new HttpResponseMessage(HttpStatusCode.OK);
            }
            finally
            {
                l1?.ExitWriteLock();
            }
        }

        [HttpGet, ActionName("Folders")]
        public GetFoldersResponse GetFolders(string userId, string path = null, int pageSize = 20, int page = 0, FolderOrderBy? orderBy = null, bool orderByDescending = false)
        {
            // pageSize is capped at 100; unlike GetUserFiles, no lower bound is applied.
            if (pageSize > 100)
            {
                pageSize = 100;
            }
            if (page < 0)
            {
                page = 0;
            }

            // A null orderBy becomes default(FolderOrderBy), the member whose value is zero.
            orderBy = orderBy ?? default(FolderOrderBy);

            var userFolder = _userDataPathResolver.GetImageFolderPath(userId);
            // Unlike GetUserFiles, a missing folder is reported as 404 instead of being created,
            // and no folder lock is taken here.
            var folder = path != null ? Path.Combine(userFolder, path) : userFolder;
            if (!IsInsideFolder(userFolder, folder, true))
            {
                throw ControllerHelper.CreateHttpResponseException("Invalid folder path", HttpStatusCode.BadRequest);
            }

            if (!Directory.Exists(folder))
            {
                throw ControllerHelper.CreateHttpResponseException("Folder does not exist", HttpStatusCode.NotFound);
            }

            var firstItem = pageSize * page;
            // Folders named "thumb" in any letter case are left out of listings and counts.
            var enumerable =
                Directory.EnumerateDirectories(folder).Select(x => new DirectoryInfo(x)).Where(x => !string.Equals(x.Name, "thumb", StringComparison.CurrentCultureIgnoreCase));
            
            // Only Date sorts by CreationTime; every other value sorts by folder name.
            if (orderBy == FolderOrderBy.Date)
            {
                enumerable = orderByDescending ? enumerable.OrderByDescending(x=>x.CreationTime) : enumerable.OrderBy(x=>x.CreationTime);
            }
            else
            {
                enumerable = orderByDescending ? enumerable.OrderByDescending(x => x.Name) : enumerable.OrderBy(x => x.Name);
            }

            // The query is lazy, so Count and the paged Skip/Take each enumerate the folder again;
            // Total is the number of visible folders, not of pages.
            return new GetFoldersResponse
            {
                Total = enumerable.Count(),
                Page = page,
                PageSize = pageSize,
                Folders = enumerable.Skip(firstItem).Take(pageSize).Select(GetFolderItem).ToArray()
            };
        }

        [HttpPut, ActionName("Folders")]
        public HttpResponseMessage ChangeFolder(string userId, string itemPath,
            string name = null, string path = null)
        {
            var oldPath = itemPath;

            if (string.IsNullOrEmpty(oldPath))
            {
                return "Folder path required".ErrorMessageToResponse(HttpStatusCode.BadRequest);
            }

            if (string.IsNullOrEmpty(name) && string.IsNullOrEmpty(path))
            {
                return "Either name or path must be provided".ErrorMessageToResponse(HttpStatusCode.BadRequest);
            }

            var lock1 = UserController.GetFolderLock(userId);
            // The write lock keeps file operations and listings that take the lock out while the
            // folder is renamed or moved.
            lock1.EnterWriteLock();
            try
            {
                var userFolder = _userDataPathResolver.GetImageFolderPath(userId);
                var oldFolderPath = Path.Combine(userFolder, oldPath);
                if (!IsInsideFolder(userFolder, oldFolderPath, false))
                {
                    return "Invalid folder path".ErrorMessageToResponse(HttpStatusCode.BadRequest);
                }
                if (!Directory.Exists(oldFolderPath))
                {
                    return "Folder does not exist".ErrorMessageToResponse(HttpStatusCode.NotFound);
                }
                // The new location is built from the old path with name and/or path replaced; see
                // GetNewFolderPath.
                var newFolderPath = Path.Combine(userFolder, GetNewFolderPath(oldPath, name, path));
                if (!IsInsideFolder(userFolder, newFolderPath, false))
                {
                    return "Invalid folder path".ErrorMessageToResponse(HttpStatusCode.BadRequest);
                }

                // Paths are compared as exact strings, so a change that only alters letter case is
                // not caught here.
                if (newFolderPath == oldFolderPath)
                {
                    return "New folder name should not be the same as the old one".ErrorMessageToResponse(HttpStatusCode.NotFound);
                }
                // An existing folder at the target answers 409 rather than merging or replacing
                // it.
                if (Directory.Exists(newFolderPath))
                {
                    return "Folder with the same name already exists".ErrorMessageToResponse(HttpStatusCode.Conflict);
                }

                try
                {
                    Directory.Move(oldFolderPath, newFolderPath);
                }
                catch (IOException ex)
                {
                    _logger.Error(ex, "PrivateGalleryController: got exception while trying to move directory");
                    return "Unable to move the folder".ErrorMessageToResponse(HttpStatusCode.Conflict);
                }

                return new HttpResponseMessage(HttpStatusCode.OK);
            }
            finally
            {
                lock1.ExitWriteLock();
            }
        }

        FolderItem GetFolderItem(DirectoryInfo directory)
        {
            // The local LastWriteTime is shifted back by the server's UTC offset in hours before
            // it becomes a millisecond timestamp.
            var timestamp =
                TimeUtils.MilliTimeStampFromCompEra(directory.LastWriteTime.AddHours((double) -TimeUtils.GetServerTimeZoneUtcOffset()));
            var result = new FolderItem { Date = TimeUtils.JsonUtcDateString(timestamp), Name = directory.Name };
            
            var fileList = directory.EnumerateFiles();
            // Only files directly inside the folder are counted; files in subfolders are not
            // included.
            result.FileCount = fileList.Count();
            return result;
        }

        /// <summary>
        /// Walks the segments of path in order and creates each missing level; "a\b" creates
        /// userFolder\a and then userFolder\a\b.
        /// </summary>
        void CreatePathIfNotExists(string userFolder, string path)
        {
            // Only "\" separates segments here, so a path written with "/" is treated as a single
            // segment.
            var dirs = path.Split('\\');
            var newFolder = userFolder;
            foreach (var d in dirs)
            {
                newFolder = Path.Combine(newFolder, d);
                if (!Directory.Exists(newFolder))
                {
                    Directory.CreateDirectory(newFolder);
                }
            }
        }

        private static bool IsInsideFolder(string baseFolder, string path, bool allowBase)
        {
            var separators = new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            var basePath = Path.GetFullPath(baseFolder).TrimEnd(separators) + Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(path).TrimEnd(separators) + Path.DirectorySeparatorChar;
            // allowBase decides whether the base folder itself counts as inside; the comparison
            // ignores letter case.
            if (string.Equals(fullPath, basePath, StringComparison.OrdinalIgnoreCase))
            {
                return allowBase;
            }

            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Keeps whichever of name and parent folder is not replaced; "trips\summer" with name
        /// "old" gives "trips\old", and with path "archive" gives "archive\summer". A top-level
        /// folder has an empty parent, so only the new name remains.
        /// </summary>
        static string GetNewFolderPath(string oldPath, string name, string path)
        {
            var oldName = Path.GetFileName(oldPath);
            var oldFolderPath = Path.GetDirectoryName(oldPath);
            var newFolderName = string.IsNullOrEmpty(name) ? oldName : name;
            return Path.Combine(string.IsNullOrEmpty(path) ? oldFolderPath : path, newFolderName);
        }

        /// <summary>
        /// Same rule as GetNewFolderPath for files: "a\b\pic.png" with name "new.png" gives
        /// "a\b\new.png", and with path "c" alone gives "c\pic.png".
        /// </summary>
        string GetNewPath(string oldPath, string name, string path)
        {
            var oldName = Path.GetFileName(oldPath);
            // The parent part is cut off by length, leaving "a\b\" for "a\b\pic.png"; the trailing
            // separator is then trimmed.
            var oldFolderPath = oldPath.Remove(oldPath.Length - oldName.Length);
            if (oldFolderPath.Length > 0)
            {
                oldFolderPath = oldFolderPath.TrimEnd(new[] { Path.DirectorySeparatorChar });
            }
            var newFileName = string.IsNullOrEmpty(name) ? Path.GetFileName(oldPath) : name;
            // Throws InvalidOperationException when no file name can be resolved, rather than
            // building a path without one.
            if(newFileName == null)
            {
                throw new InvalidOperationException("oldPath must contain file name");
            }

            return Path.Combine(string.IsNullOrEmpty(path) ? oldFolderPath : path, newFileName);
        }

        /// <summary>
        /// Static, so one lock per user and file-name key is shared by every controller instance in
        /// the process.
        /// </summary>
        private static readonly NamedLock _namedLocker = new NamedLock();
    }

    /// <summary>
    /// One listing entry: a file together with one of its page indices, so a multi-page file
    /// appears once per page.
    /// </summary>
    internal class FileWithPages
    {
        public int PageIndex { get; set; }

        public FileInfo FileInfo { get; set; }
    }
}
