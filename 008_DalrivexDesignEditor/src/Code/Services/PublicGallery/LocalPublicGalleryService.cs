/*
 * Serves a file gallery kept in folders under a root directory, turning folders into categories
 * and files into gallery items with per-page entries. GetCategories asks the categories manager
 * for folders below an optional root and subfolder, and confines both to the root. It then filters
 * out root or empty categories and can add an "all" category that sums the file counts.
 * GetCategoryFiles and GetCategoryFilesPage resolve a category by hash, or span every category for
 * the "all" id, and read metadata through the metadata cache. ToGalleryItems then expands each
 * file into one GalleryItem per page, with download and delete URLs built from the application
 * URL.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.DesignEditor.Code.Controllers;
using Dalrivex.DesignEditor.Code.ImagePicker;
using Dalrivex.DesignEditor.Code.Model;
using NLog;

namespace Dalrivex.DesignEditor.Code.Services.PublicGallery
{
    public class LocalPublicGalleryService : IPublicGalleryService, IGalleryService, IPrivateGalleryService
    {
        private readonly ICategoriesManager _categoriesManager;
        private readonly IMetaDataCache _metaDataCache;
        private readonly IFileCache _fileCache;
        private readonly IFileCacheImageParamsReader _fileCacheImageParamsReader;

        private readonly string _rootPath;
        private readonly string _rootCategoryName;
        private readonly string _allCategoryName;
        private readonly string _appUrl;

        /// <summary>
        /// Inverted when building items: a non-public gallery marks every item as a user image with
        /// private download paths.
        /// </summary>
        private readonly bool _isPublicGallery;

        /// <summary>
        /// When true, a category with no files of its own is listed only if some folder below it
        /// holds files, which costs a recursive query per category.
        /// </summary>
        private readonly bool _hasEmptyCategoriesCheck;

        /// <summary>
        /// Used by GetCategoryFileInfo only when a request gives no extensions, or an empty array
        /// of them.
        /// </summary>
        private readonly string[] _defaultAllowedExtensions = new string[]
        {
            "bmp", "eps", "gif", "idml", "jpg", "jpeg", "pdf", "png", "psd", "svg", "tiff"
        };

        public LocalPublicGalleryService(
            ICategoriesManager categoriesManager, 
            IMetaDataCache metaDataCache, 
            IFileCache fileCache,
            IFileCacheImageParamsReader fileCacheImageParamsReader, 
            string rootPath,
            string rootCategoryName, 
            string allCategoryName, 
            string appUrl,
            bool isPublicGallery, 
            bool hasEmptyCategoriesCheck = true)
        {
            _categoriesManager = categoriesManager;
            _metaDataCache = metaDataCache;
            _fileCache = fileCache;
            _fileCacheImageParamsReader = fileCacheImageParamsReader;

            _rootPath = rootPath;
            _rootCategoryName = rootCategoryName;
            _allCategoryName = allCategoryName;
            _appUrl = appUrl;
            _isPublicGallery = isPublicGallery;

            _hasEmptyCategoriesCheck = hasEmptyCategoriesCheck;
        }

        public async Task<IEnumerable<GalleryCategory>> GetCategories(GetCategoriesRequest request)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            // Path.Combine returns the second argument unchanged when it is rooted, so an absolute
            // RootFolder would escape _rootPath; the check below rejects that.
            var rootFolder = !string.IsNullOrEmpty(request.RootFolder)
                ? Path.Combine(_rootPath, request.RootFolder)
                : _rootPath;

            if (!string.IsNullOrEmpty(request.RootFolder))
            {
                EnsurePathInsideRoot(rootFolder);
            }


            string subfolder = null;
            if (!string.IsNullOrEmpty(request.Subfolder))
            {
                // GetFullPath collapses ".." segments before the root check, so "a/../../x" is
                // judged by where it really points.
                subfolder = Path.GetFullPath(rootFolder + Path.DirectorySeparatorChar + request.Subfolder)
                    .TrimEnd(Path.DirectorySeparatorChar);
                EnsurePathInsideRoot(subfolder);
            }

            var categories = new List<GalleryCategory>();

            var publicDirs = _categoriesManager.GetCategories(subfolder, request.RootFolder, request.AllowedExtensions, request.FilterEmptyCategory);

            var publicDirList = publicDirs as IList<CategoriesManager.Category> ?? publicDirs.ToList();

            // With a single category sitting at the root, only an "all" entry is returned,
            // carrying that category's file count; no separate root entry is listed.
            if (publicDirList.Count == 1 &&
                publicDirList.First().ParentDirAlias == _rootCategoryName &&
                request.AllowAllCategory)
            {
                categories.Add(
                    new GalleryCategory()
                    {
                        Id = _allCategoryName,
                        Name = _allCategoryName,
                        FileCount = publicDirList.First().Files.Count(),
                        IsAll = true
                    }
                );
            }
            else
            {
                var countAllCategory = 0;

                foreach (var publicDir in publicDirList)
                {
                    var fileCount = publicDir.Files.Count();

                    // Counted before any of the skips below, so "all" also includes files of
                    // skipped categories. For example, with 3 root files and 5 in folder A and
                    // AllowRootCategory false, the root is skipped but "all" reports 8.
                    countAllCategory += fileCount;

                    // Aliases use '/', so they are converted to the platform separator before
                    // being compared with the root name or joined to _rootPath.
                    var parentDir = publicDir.ParentDirAlias.Replace('/', Path.DirectorySeparatorChar);
                    // A category counts as root when its alias is the configured root name, or
                    // when it resolves to the requested root folder itself.
                    var isRootCategory = parentDir.Equals(_rootCategoryName) || (Path.Combine(_rootPath, parentDir)).Equals(rootFolder);

                    if (isRootCategory && (!request.AllowRootCategory || fileCount == 0))
                    {
                        continue;
                    }

                    if (_rootCategoryName.Equals(publicDir.ParentDirAlias) &&
                        (!request.AllowRootCategory || fileCount == 0))
                    {
                        continue;
                    }

                    if (_hasEmptyCategoriesCheck)
                    {
                        var emptySubCategories = IsSubCategoriesEmpty(publicDir, request.RootFolder, request.AllowedExtensions, request.FilterEmptyCategory);

                        if (fileCount == 0 && emptySubCategories)
                        {
                            continue;
                        }
                    }

                    // The id is the category's hash, which GetCategoryFileInfo later passes to
                    // GetTreeItemByHash to find the folder again.
                    categories.Add(new GalleryCategory()
                        {
                            Id = publicDir.HashCodeString,
                            Name = isRootCategory ? _rootCategoryName : publicDir.ParentDirAlias,
                            FileCount = fileCount,
                            IsRoot = isRootCategory,
                        }
                    );
                }

                if (request.AllowAllCategory)
                {
                    categories.Add(new GalleryCategory()
                    {
                        Id = _allCategoryName,
                        Name = _allCategoryName,
                        FileCount = countAllCategory,
                        IsAll = true
                    });
                }
            }

            return categories;
        }

        /// <summary>
        /// Throws ArgumentException when the path resolves outside _rootPath; an empty root path
        /// disables the check.
        /// </summary>
        private void EnsurePathInsideRoot(string path)
        {
            if (string.IsNullOrEmpty(_rootPath))
            {
                return;
            }

            // Both sides are normalised and stripped of trailing separators so "root" and "root/"
            // compare equal, and the comparison ignores case.
            var root = Path.GetFullPath(_rootPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            var fullPath = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

            if (!fullPath.Equals(root, StringComparison.OrdinalIgnoreCase) &&
                !fullPath.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("Folder is outside of the gallery root folder.");
            }
        }

        /// <summary>
        /// Walks the folder tree below a category depth first and returns false as soon as any
        /// descendant has files; it returns true when no descendant has any.
        /// </summary>
        private bool IsSubCategoriesEmpty(CategoriesManager.Category category, string rootFolder, string[] allowedExtensions, bool filterEmptyCategory)
        {
            var path = Path.Combine(_rootPath, category.ParentDirPath);

            var subCategories = _categoriesManager.GetCategories(path, rootFolder, allowedExtensions, filterEmptyCategory);

            foreach (var subCategory in subCategories)
            {
                // The listing for a folder can contain the folder itself; skipping it by hash
                // keeps the recursion from looping on the same category.
                if (subCategory.HashCodeString == category.HashCodeString)
                {
                    continue;
                }

                if (subCategory.Files.Any())
                {
                    return false;
                }

                if (!IsSubCategoriesEmpty(subCategory, rootFolder, allowedExtensions, filterEmptyCategory))
                {
                    return false;
                }
            }

            return true;
        }

        public async Task<IEnumerable<CategoryFileInfo>> GetCategoryFiles(GetCategoryFilesPageRequest request)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            // The "all" id aggregates files across every category; any other id is treated as a
            // category hash.
            if (request.CategoryId.Equals(_allCategoryName))
            {
                return GetAllCategoryFileInfo(request);
            }

            return GetCategoryFileInfo(request);
        }

        public async Task<GetCategoryFilesPageResponse> GetCategoryFilesPage(GetCategoryFilesPageRequest request)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            // Sets how many files to read from the start. For PageSize 10 and Page 2 this is 30,
            // and the capped request reads 31 files as page 0.
            var customCategoryRequest = request.PageSize;
            if (request.Page > 0)
            {
                customCategoryRequest = (request.Page + 1) * request.PageSize;
            }

            // The files are read from the first one up to the cap below rather than as the
            // requested page, so the counts see past that page; the page is taken out last.
            var cappedRequest = new GetCategoryFilesPageRequest
            {
                CategoryId = request.CategoryId, RootFolder = request.RootFolder, Subfolder = request.Subfolder,
                PageSize = customCategoryRequest + 1, Page = 0, AllowedExtensions = request.AllowedExtensions,
                Filter = request.Filter, FileOrderBy = request.FileOrderBy, Reversed = request.Reversed
            };

            IEnumerable<CategoryFileInfo> files;
            if (request.CategoryId.Equals(_allCategoryName))
            {
                files = GetAllCategoryFileInfo(cappedRequest);
            }
            else
            {
                files = GetCategoryFileInfo(cappedRequest);
            }

            // In that example 31 files come back, so TotalPages is ceil(31/10) = 4 and the page
            // returned is files 21–30. TotalFiles is therefore at most one more than the files up
            // to the requested page, which is enough to show that another page exists.
            var publicFiles = GetPublicFilesWorkaround4206(files, customCategoryRequest + 1).ToArray();

            var totalPages = (int)Math.Ceiling(publicFiles.Length * 1.0 / request.PageSize);

            var pageFiles = publicFiles.Skip(request.Page * request.PageSize).Take(request.PageSize);

            return new GetCategoryFilesPageResponse()
            {
                PageFiles = pageFiles,
                TotalFiles = publicFiles.Length,
                TotalPages = totalPages
            };
        }

        public IEnumerable<GalleryItem> ToGalleryItems(IEnumerable<CategoryFileInfo> fileInfo,
            ImagePickerController.SvgActionMode svgAction)
        {
            // Files are grouped by their category delete URL so each group shares one URL prefix.
            // ToList runs the lazy per-page iterators here, so metadata or page-size errors
            // surface in this call.
            return fileInfo.GroupBy(info => info.CategoryDeleteUrl)
                           .SelectMany(group =>
                                GetFilesJson(group.Select(file => file), group.Key, svgAction))
                           .ToList();
        }

        public Task<bool> FileExists(string fileId)
        {
            return Task.FromResult(_fileCache.FileExists(fileId));
        }

        public Task<Stream> GetFileStream(string fileId)
        {
            return Task.FromResult(_fileCache.GetReadStream(fileId, false));
        }

        public Task<Size> GetFilePageSize(string fileId, int pageIndex)
        {
            return Task.FromResult(ImageUtils.GetPageSize(_fileCacheImageParamsReader, fileId, pageIndex));
        }

        /// <summary>
        /// Loads metadata on demand and stores it back on the passed object, so later calls for the
        /// same instance reuse it.
        /// </summary>
        public Task<int> GetFilePageCount(CategoryFileInfo file)
        {
            if (file.MetaData == null)
            {
                file.MetaData = _metaDataCache.UpdateMetadata(file.FileName);
            }

            return Task.FromResult(file.MetaData.PageCount);
        }

        private List<GalleryItem> GetFilesJson(IEnumerable<CategoryFileInfo> files, string deleteUrl, ImagePickerController.SvgActionMode svgAction)
        {
            var itemList = new List<GalleryItem>();

            foreach (var file in files)
            {
                try
                {
                    // AddRange enumerates the lazy iterator inside the try, so errors raised while
                    // building any page's item are logged here before being rethrown.
                    var item = GetFileJson(file, deleteUrl, svgAction);

                    itemList.AddRange(item);   
                }
                catch (Exception ex)
                {
                    _logger.Error(ex, ex.Message);
                    throw;
                }
            }

            return itemList;
        }

        /// <summary>
        /// Lazily yields page 0 first and then one item per further page, all sharing the same
        /// delete URL and storage id. A three-page file gives pageIndex 0, 1 and 2.
        /// </summary>
        private IEnumerable<GalleryItem> GetFileJson(CategoryFileInfo file, string deleteUrl, ImagePickerController.SvgActionMode svgAction)
        {
            var fileName = Path.GetFileName(file.FileName);
            // The file name is URL-escaped and appended to the category delete URL, which ends
            // with '/'.
            var deleteUrlFileStr = deleteUrl + Uri.EscapeDataString(fileName);
            var fileMeta = file.MetaData;

            yield return CreateGalleryItem(_fileCacheImageParamsReader, fileMeta, fileName, null, deleteUrlFileStr, !_isPublicGallery, _rootPath, _appUrl,
                null, file.FileName, svgAction, 0);

            if (fileMeta.PageCount > 1)
            {
                for (var i = 1; i < fileMeta.PageCount; i++)
                {
                    yield return CreateGalleryItem(
                        _fileCacheImageParamsReader,
                        fileMeta, 
                        fileName, 
                        null, 
                        deleteUrlFileStr, 
                        !_isPublicGallery, 
                        _rootPath, 
                        _appUrl,
                        null, 
                        file.FileName, 
                        svgAction, 
                        i);
                }
            }
        }

        public static GalleryItem CreateGalleryItem(
            IFileCacheImageParamsReader fileCacheImageParamsReader,
            MetaData fileMetadata,
            string fileName, 
            string previewUrl, 
            string deleteUrl,
            bool isUserImage, 
            string rootPath, 
            string appUrl,
            string userId = null, 
            string filePath = null, 
            ImagePickerController.SvgActionMode svgAction = ImagePickerController.SvgActionMode.Vector,
            int pageIndex = 0)
        {
            // Page 0 keeps the original name, while later pages get the one-based page number
            // before the extension. For "brochure.pdf" at pageIndex 2 this gives "brochure-3.pdf".
            Func<int, string> createFileName = index => index == 0 ? 
                fileName : $"{Path.GetFileNameWithoutExtension(fileName)}-{index+1}{Path.GetExtension(fileName)}";
            // Lists the names of every page except the given one. For index 0 of a three-page
            // "brochure.pdf" it gives ["brochure-2.pdf", "brochure-3.pdf"].
            Func<int, int, string[]> getLinkedPages = (index, count) =>
            {
                var linkedPages = new List<string>();
                for (int i = 0; i < count; i++)
                {
                    if (i != index)
                        linkedPages.Add(createFileName(i));
                }

                return linkedPages.ToArray();
            };

            var pageSize = SizeF.Empty;

            if (pageIndex == 0)
            {
                // In Shape mode the shape dimensions are preferred. SizeF.IsEmpty is true only
                // when both are zero, in which case the plain width and height are used instead.
                if (svgAction == ImagePickerController.SvgActionMode.Shape)
                {
                    pageSize = new SizeF(fileMetadata.ShapeWidth, fileMetadata.ShapeHeight);
                }

                if (pageSize.IsEmpty)
                {
                    pageSize = new SizeF(fileMetadata.Width, fileMetadata.Height);
                }
            }
            else
            {
                // Pages other than the first have no size in the metadata, so each one is read
                // from the file cache by storage id.
                pageSize = ImageUtils.GetPageSize(fileCacheImageParamsReader, fileMetadata.SourceStorageId, pageIndex);
            }

            var galleryItemName = createFileName(pageIndex);
            
            var path = string.Empty;
            var originalUrl = string.Empty;
            // User images get a "user:" path and a private download URL that embeds userId. Public
            // images with a file path get a "public:" path built from the value
            // PathUtils.ExtractFilePath derives from rootPath and filePath. Otherwise both stay
            // empty strings.
            if (isUserImage)
            {
                var userFilePath = !string.IsNullOrWhiteSpace(filePath) ? $"{filePath}/{galleryItemName}" : $"{galleryItemName}";
                
                path = $"user:{userFilePath}";
                originalUrl = $"{UrlUtil.GetApplicationUrl(appUrl)}/api/Gallery/Private/{userId}/files/download/{userFilePath}";
            }
            else if (!String.IsNullOrEmpty(filePath))
            {
                string publicRootFilePath = PathUtils.ExtractFilePath(rootPath, filePath);
                path = $"public:{publicRootFilePath}";
                originalUrl = $"{UrlUtil.GetApplicationUrl(appUrl)}/api/Gallery/Public/files/download/{publicRootFilePath}";
            }

            return new GalleryItem
            {
                StorageId = fileMetadata.SourceStorageId,
                Name = galleryItemName,
                Width = pageSize.Width,
                Height = pageSize.Height,
                DateCreated = TimeUtils.JsonUtcDateString(fileMetadata.DateCreated),
                DeleteUrl = deleteUrl,
                OriginalUrl = originalUrl,
                EditingEnabled = isUserImage && fileMetadata.EditingEnabled,
                IsUserImage = isUserImage,
                IsVector = fileMetadata.IsVector,
                PageIndex = pageIndex,
                LinkedPages = getLinkedPages(pageIndex, fileMetadata.PageCount),
                Path = path
            };
        }

        /// <summary>
        /// A non-positive limit returns the sequence untouched; otherwise it stops after
        /// maxFileCount items without enumerating further.
        /// </summary>
        private IEnumerable<CategoryFileInfo> GetPublicFilesWorkaround4206(IEnumerable<CategoryFileInfo> files, int maxFileCount)
        {
            if (maxFileCount <= 0)
            {
                return files;
            }

            return files.Take(maxFileCount);
        }

        private IEnumerable<CategoryFileInfo> GetCategoryFileInfo(GetCategoryFilesPageRequest request)
        {
            // Looks the category up by the hash id produced in GetCategories; a null result yields
            // an empty sequence in the overload below.
            var category = _categoriesManager.GetTreeItemByHash(request.CategoryId);

            return GetCategoryFileInfo(category, request);
        }

        /// <summary>
        /// Lazy iterator: nothing is read from disk until the result is enumerated, and a null or
        /// file-less category yields nothing.
        /// </summary>
        private IEnumerable<CategoryFileInfo> GetCategoryFileInfo(CategoriesManager.Category category,
            GetCategoryFilesPageRequest request)
        {
            if (category == null)
            {
                yield break;
            }

            if (!category.Files.Any())
            {
                yield break;
            }

            var fileHandler =
                new FilesHandler(new FilesHandlerOptions(
                    request.AllowedExtensions != null && request.AllowedExtensions.Length > 0
                        ? request.AllowedExtensions
                        : _defaultAllowedExtensions,
                    request.Filter
                    , request.FileOrderBy
                    , request.Reversed));

            // Category file names are relative to the category folder, so each is joined with
            // _rootPath and ParentDirPath before the handler filters, orders and optionally
            // reverses them.
            var fileInfoList = category.Files.Select(x => new CcFileInfo(
                new FileInfo(Path.Combine(_rootPath, category.ParentDirPath, x)))).ToList();

            var filteredFiles = fileHandler.GetFiles(fileInfoList);

            var categoryDeleteUrl = $"{UrlUtil.GetApplicationUrl(_appUrl)}/api/ImagePicker/DeletePublicFile/{category.HashCodeString}/";
            
            IEnumerable<string> filesToConvert = filteredFiles;
            // Paging applies only for a positive PageSize. GetAllCategoryFileInfo passes -1 so
            // that each category returns all of its files and paging is done across the combined
            // list.
            if (request.PageSize > 0)
            {
                var indexFrom = request.PageSize * request.Page;
                var count = request.PageSize;
                filesToConvert = filteredFiles.Skip(indexFrom).Take(count);
            }

            foreach (var fileName in filesToConvert)
            {
                MetaData fileMeta;
                try
                {
                    // A file whose metadata cannot be read is logged and skipped, so a page may
                    // hold fewer than PageSize items.
                    fileMeta = _metaDataCache.UpdateMetadata(fileName);
                }
                catch (Exception ex)
                {
                    _logger.Error(ex, $"Exception while updating metadata for file '{fileName}'. {ex.Message}");
                    continue;
                }

                yield return new CategoryFileInfo
                {
                    FileName = fileName,
                    PageIndex = 0,
                    CategoryDeleteUrl = categoryDeleteUrl,
                    MetaData = fileMeta
                };
            }
        }

        /// <summary>
        /// Builds one ordered list of files over all categories under the optional root and
        /// subfolder, then pages that list. The paths are checked against the root in the same way
        /// as in GetCategories.
        /// </summary>
        private IEnumerable<CategoryFileInfo> GetAllCategoryFileInfo(GetCategoryFilesPageRequest request)
        {
            var rootFolder = !string.IsNullOrEmpty(request.RootFolder)
                ? Path.Combine(_rootPath, request.RootFolder)
                : _rootPath;

            if (!string.IsNullOrEmpty(request.RootFolder))
            {
                EnsurePathInsideRoot(rootFolder);
            }

            string subfolder = null;
            if (!string.IsNullOrEmpty(request.Subfolder))
            {
                subfolder = Path.GetFullPath(rootFolder + Path.DirectorySeparatorChar + request.Subfolder)
                    .TrimEnd(Path.DirectorySeparatorChar);
                EnsurePathInsideRoot(subfolder);
            }

            var categoryRequest = new GetCategoryFilesPageRequest
            {
                PageSize = -1,
                Page = 0,
                AllowedExtensions = request.AllowedExtensions,
                RootFolder = request.RootFolder,
                CategoryId = request.CategoryId,
                FileOrderBy = request.FileOrderBy,
                Filter = request.Filter,
                Reversed = request.Reversed,
                Subfolder = request.Subfolder
            };

            // Categories are listed with no extension list and with empty-category filtering on;
            // the request's extensions are applied per file by GetCategoryFileInfo instead.
            var files = _categoriesManager
                .GetCategories(subfolder, request.RootFolder, null, true)
                .SelectMany(category => GetCategoryFileInfo(category, categoryRequest));
            
            // Skip and Take run over categories in listing order. For PageSize 31 and Page 0 this
            // keeps the first 31 files across categories, and later categories are not read once
            // the count is reached.
            var indexFrom = request.PageSize * request.Page;
            var count = request.PageSize;

            return files.Skip(indexFrom).Take(count).ToList();
        }

        /// <summary>
        /// Shared NLog logger for the class, used for metadata failures and for errors while
        /// building gallery items.
        /// </summary>
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();
    }
}
