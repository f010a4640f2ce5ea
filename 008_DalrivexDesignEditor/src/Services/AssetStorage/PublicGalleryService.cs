/*
 * Exposes an asset storage service as a public image gallery of categories and items.
 * GetCategories lists the folder that contains the requested subfolder, filters the listing down
 * to that subfolder, and at the top level may prepend a root category. GetCategoryFilesPage
 * fetches one page of images and first fills in any missing metadata through the storage service.
 * It wraps each image as a DesignManagerFile, and ToGalleryItems later expands those into one
 * GalleryItem per page. Page counts and page sizes are read from the same metadata. The only
 * shared state is the injected services and the root category name.
 */
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.StorageServices.AssetStorage.Dto.Folders;
using Dalrivex.DesignAtoms.StorageServices.AssetStorage.Dto.Images;
using Dalrivex.DesignAtoms.StorageServices.AssetStorage.Interfaces;
using Dalrivex.DesignEditor.Code;
using Dalrivex.DesignEditor.Code.ImagePicker;
using Dalrivex.DesignEditor.Code.Model;
using Dalrivex.DesignEditor.Code.Services.PublicGallery;
using Dalrivex.DesignEditor.Controllers;
using NLog;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using static Dalrivex.DesignEditor.Code.Controllers.ImagePickerController;

namespace Dalrivex.DesignEditor.Services.AssetStorage
{
    public class PublicGalleryService : IPublicGalleryService
    {
        #region Private fields

        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        private readonly IMetaDataCache _metaDataCache;
        private readonly IAssetStorageService _assetStorageService;
        /// <summary>
        /// Serves both as the display name of the root category and as the path that is tolerated
        /// when listing that folder fails.
        /// </summary>
        private readonly string _rootCategoryName;

        #endregion Private fields

        #region Ctor

        public PublicGalleryService(IMetaDataCache metaDataCache, IAssetStorageService assetStorageService, string rootCategoryName)
        {
            _assetStorageService = assetStorageService;
            _metaDataCache = metaDataCache;
            _rootCategoryName = rootCategoryName;

            _logger.TraceExt("PublicGalleryService created");
        }

        #endregion Ctor

        public async Task<IEnumerable<GalleryCategory>> GetCategories(GetCategoriesRequest request)
        {
            try
            {
                string path = request.RootFolder;

                if (!string.IsNullOrEmpty(request.Subfolder))
                {
                    // Keeps only the parent folder of the subfolder. For "a/b/c/" this gives "a/b",
                    // so the listing runs on the folder that contains
                    // the subfolder, and AllowedSubfolderFilter then picks the subfolder itself
                    // out of that listing.
                    var subfolder = Path.GetDirectoryName(request.Subfolder.Trim('/'))?.Replace("\\", "/");
                    // When the subfolder has a single segment, such as "b", GetDirectoryName
                    // returns an empty string. The path then becomes RootFolder plus a trailing
                    // "/".
                    path = path + "/" + subfolder;
                }

                FolderContentOfImageDto folders;

                try
                {
                    folders = await _assetStorageService.GetImagesFolderAsync(path);
                }
                catch (Exception)
                {
                    // A failed listing of the root-named folder yields an empty list. Any other
                    // failure is rethrown and then logged by the outer catch.
                    if (path.Trim('/') == _rootCategoryName)
                    {
                        // Cannot create root folder in the assetStorage set by default CustomPhotosRoot param 
                        return new List<GalleryCategory>();
                    }

                    throw;
                }

                List<GalleryCategory> result = new List<GalleryCategory>();
                // A listing with null Folders yields an empty result.
                if (folders.Folders != null)
                    result = folders.Folders.Where(folder => AllowedSubfolderFilter(folder, request.Subfolder))
                                        .Select(folder =>
                                            {
                                                // A folder with no Path is treated as top-level, so
                                                // folder "x" gets Id "/x". With a subfolder
                                                // requested, that full Id is also used as the Name.
                                                var fileStorageId = Path.Combine(string.IsNullOrEmpty(folder.Path) ? "/" : folder.Path, folder.Name);
                                                return new GalleryCategory()
                                                {
                                                    Id = fileStorageId,
                                                    Name = string.IsNullOrEmpty(request.Subfolder) ? folder.Name : fileStorageId,
                                                    IsRoot = false,
                                                };
                                            }).ToList();

                // GetRootCategory returns null for "/", so the root entry is actually prepended
                // only when RootFolder is null or empty.
                if ((string.IsNullOrEmpty(path) || path == "/") && string.IsNullOrEmpty(request.Subfolder))
                {
                    var root = await GetRootCategory(path);
                    if (root != null)
                    {
                        var newResult = new List<GalleryCategory>() { root };
                        newResult.AddRange(result);

                        return newResult;
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                _logger.ErrorExt(ex, "Unable to get folders from DesignManager");
                throw;
            }
        }

        /// <summary>
        /// Only DesignManagerFile instances are accepted. The extension check is case-insensitive,
        /// so "Doc.PDF" counts as a PDF and gets its page count from metadata; every other file
        /// counts as one page.
        /// </summary>
        public Task<int> GetFilePageCount(CategoryFileInfo file)
        {
            if (file == null)
                throw new ArgumentNullException();

            if (!(file is DesignManagerFile))
                throw new InvalidOperationException();

            var dmFile = (DesignManagerFile)file;

            if (!dmFile.FileName.ToLower().EndsWith(".pdf"))
                return Task.FromResult(1);
            else
                return Task.FromResult(dmFile.MetaData.Pages.Count);
        }

        /// <summary>
        /// Page 0 takes the image's overall Width and Height rather than the first Pages entry.
        /// Other indexes read the matching Pages entry.
        /// </summary>
        public async Task<Size> GetFilePageSize(string id, int pageIndex)
        {
            var image = await _assetStorageService.GetImage(id);

            if (image == null)
                throw new Exception("Not found");

            if (pageIndex == 0)
                return new Size(image.Metadata.Width.Value, image.Metadata.Height.Value);
            else
            {
                // With 3 pages, pageIndex 2 reads the third entry, while pageIndex 3 throws.
                if (image.Metadata.Pages.Count <= pageIndex)
                    throw new Exception($"No page metadata for image {id}.");

                var pageMetadata = image.Metadata.Pages.Skip(pageIndex).First();

                if (pageMetadata?.Width == null || pageMetadata.Height == null)
                    throw new Exception($"No page size for image {id}.");

                return new Size(pageMetadata.Width.Value, pageMetadata.Height.Value);
            }
        }

        /// <summary>
        /// The path comes from the first non-empty source in this order: CategoryId, RootFolder
        /// with Subfolder, RootFolder, then Subfolder. If none are set, the path is empty.
        /// </summary>
        public async Task<GetCategoryFilesPageResponse> GetCategoryFilesPage(GetCategoryFilesPageRequest request)
        {
            var pageFiles = new List<CategoryFileInfo>();

            var path = "";
            if (!string.IsNullOrEmpty(request.CategoryId))
            {
                path = request.CategoryId;
            }
            else if (!string.IsNullOrEmpty(request.RootFolder) && !string.IsNullOrEmpty(request.Subfolder))
            {
                // On Windows, Path.Combine joins with a backslash, for example "gallery\cats", and
                // the Replace below turns that into "gallery/cats".
                path = Path.Combine(request.RootFolder, request.Subfolder);
            }
            else if (!string.IsNullOrEmpty(request.RootFolder))
            {
                path = request.RootFolder;
            }
            else if (!string.IsNullOrEmpty(request.Subfolder))
            {
                path = request.Subfolder;
            }

            path = path.Replace("\\", "/");

            // Page is zero-based: PageSize 20 with Page 2 gives skip 40 and take 20.
            var skip = request.PageSize * request.Page;
            var take = request.PageSize;

            var response = await _assetStorageService.GetImages(path, skip, take);

            // Runs before the files are built, because page counts and gallery items read fields
            // of MetaData.
            await CheckImagesMetadata(response.Items);

            foreach (var filePath in response.Items)
            {
                pageFiles.Add(new DesignManagerFile()
                {
                    FileName = filePath.Name,
                    MetaData = filePath.Metadata,
                    Created = filePath.LastModified.DateTime,
                    Id = filePath.Id
                });
            }

            // TotalFiles counts only the items on this page, and TotalPages is always 1.
            return new GetCategoryFilesPageResponse()
            {
                TotalFiles = pageFiles.Count,
                TotalPages = 1,
                PageFiles = pageFiles
            };
        }

        /// <summary>
        /// Any exception from the lookup is reported as the file not existing.
        /// </summary>
        public async Task<bool> FileExists(string id)
        {
            try
            {
                return await _assetStorageService.GetImage(id) != null;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public Task<Stream> GetFileStream(string id)
        {
            return _assetStorageService.DownloadImage(id);
        }

        /// <summary>
        /// Files are grouped by CategoryDeleteUrl so that each group's key becomes the DeleteUrl of
        /// its items. Cast throws if any item is not a DesignManagerFile.
        /// </summary>
        public IEnumerable<GalleryItem> ToGalleryItems(IEnumerable<CategoryFileInfo> fileInfo, SvgActionMode svgAction)
        {
            return fileInfo.GroupBy(info => info.CategoryDeleteUrl).SelectMany(group => this.GetFilesJson(group.Cast<DesignManagerFile>(), group.Key, svgAction));
        }

        public Task<IEnumerable<CategoryFileInfo>> GetCategoryFiles(GetCategoryFilesPageRequest request)
        {
            throw new NotSupportedException();
        }

        #region Private methods

        /// <summary>
        /// Only a null Metadata counts as invalid; incomplete metadata is accepted as it is.
        /// </summary>
        private bool IsImageMetaDataValid(ImageDto image)
        {
            return image.Metadata != null;
        }

        private async Task CheckImagesMetadata(IEnumerable<ImageDto> responseItems)
        {
            var imagesToUpdate = new List<ImageDto>();
            foreach (var image in responseItems)
            {
                if (!IsImageMetaDataValid(image))
                {
                    imagesToUpdate.Add(image);
                }
            }

            await UpdateImagesMetadata(imagesToUpdate);
        }

        /// <summary>
        /// The updates run concurrently through Task.WhenAll, and a failure in any one of them
        /// faults the whole call.
        /// </summary>
        private async Task UpdateImagesMetadata(List<ImageDto> imagesToUpdate)
        {
            if (imagesToUpdate == null || !imagesToUpdate.Any())
            {
                return;
            }

            await Task.WhenAll(imagesToUpdate.Select(UpdateImageMetadata));
        }

        /// <summary>
        /// The passed ImageDto is modified in place, so the caller's response items carry the new
        /// metadata.
        /// </summary>
        private async Task UpdateImageMetadata(ImageDto image)
        {
            var updatedImage = await _assetStorageService.UpdateImageMetadata(image);
            image.Metadata = updatedImage.Metadata;
        }

        /// <summary>
        /// Generates json objects for given user image returned by DesignManager
        /// </summary>
        /// <param name="files">Files</param>
        /// <param name="deleteUrl">Delete url</param>
        /// <returns>Json objects</returns>
        private IEnumerable<GalleryItem> GetFilesJson(IEnumerable<DesignManagerFile> files, string deleteUrl, SvgActionMode svgAction)
        {
            var images = new List<GalleryItem>();

            foreach (var file in files)
            {
                var fileInfos = this.GetFileJson(file, deleteUrl, svgAction);
                images.AddRange(fileInfos);
            }

            return images;
        }

        /// <summary>
        /// A lazy iterator that always yields page 0, then one more item for each further page. All
        /// items share the image-level size and differ only in PageIndex. A PDF with 3 pages yields
        /// indexes 0, 1 and 2, while zero or one page yields a single item. A missing Width, Height
        /// or IsVector falls back to 0 or false.
        /// </summary>
        private IEnumerable<GalleryItem> GetFileJson(DesignManagerFile file, string deleteUrl, SvgActionMode svgAction)
        {

            Func<int, GalleryItem> createFileItemPage = pageIndex => new GalleryItem
            {
                StorageId = file.Id,

                Name = file.FileName,
                Width = file.MetaData.Width ?? 0,
                Height = file.MetaData.Height ?? 0,

                DateCreated = TimeUtils.JsonUtcDateString(file.Created),
                DeleteUrl = deleteUrl,
                EditingEnabled = false,
                IsUserImage = false,
                IsVector = file.MetaData.IsVector ?? false,
                PageIndex = pageIndex,
                Path = file.FileName
            };

            yield return createFileItemPage(0);

            if (file.MetaData.Pages != null && file.MetaData.Pages.Count > 1)
                for (int i = 1; i < file.MetaData.Pages.Count; i++)
                    yield return createFileItemPage(i);
        }

        /// <summary>
        /// Returns null when path is "/" or when the storage root holds no images. Otherwise it
        /// returns a category with Id "/" named after _rootCategoryName. The root listing is
        /// requested with null skip and take.
        /// </summary>
        private async Task<GalleryCategory> GetRootCategory(string path)
        {
            if (!string.IsNullOrEmpty(path) && path == "/")
                return null;

            PagedOfImageDto imagesStorageItems = await _assetStorageService.GetImages("/", null, null);

            if (imagesStorageItems.Total == 0)
            {
                return null;
            }

            return new GalleryCategory()
            {
                Id = "/",
                Name = _rootCategoryName,
                IsRoot = true
            };
        }

        #endregion Private methods

        #region File filter

        /// <summary>
        /// Both sides are compared with backslashes turned into "/" and outer slashes trimmed. For
        /// example, folder Path "/a" with Name "b" gives "a/b", which matches subfolder "/a/b/". An
        /// empty subfolder lets every folder through.
        /// </summary>
        private bool AllowedSubfolderFilter(FolderInfoDto folder, string subfolder)
        {
            if (string.IsNullOrEmpty(subfolder))
                return true;

            var fullPath = Path.Combine(folder.Path ?? "", folder.Name).Replace("\\", "/").Trim('/');
            subfolder = subfolder.Trim('/');

            return fullPath == subfolder;
        }

        #endregion File filter

        /// <summary>
        /// Carries the storage id, metadata and last-modified time of one image between
        /// GetCategoryFilesPage and the page-count and gallery-item methods.
        /// </summary>
        public class DesignManagerFile : CategoryFileInfo
        {
            public ImageMetadataDto MetaData { get; set; }
            public DateTime Created { get; set; }
            public string Id { get; set; }
        }
    }
}
