using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.DesignEditor.Code.Filters;
using Dalrivex.DesignEditor.Code.Model;
using Dalrivex.DesignEditor.Code.Services;
using Dalrivex.DesignEditor.Code.Services.PublicGallery;

namespace Dalrivex.DesignEditor.Code.Controllers
{
    /// <summary>
    /// The public gallery's categories and files, previews of gallery files, and saving uploaded
    /// images into a user's folder.
    /// </summary>
    [AwaitInitializationActionFilter]
    public partial class ImagePickerController
    {
        private readonly IPublicGalleryService _publicGalleryService;
        private readonly IRenderingService _renderingService;
        private readonly IFileCache _fileCache;
        private readonly IUserDataPathResolver _userDataPathResolver;
        private readonly IClientConfigJsonService _clientConfigJsonService;

        public ImagePickerController(IPublicGalleryService publicGalleryService, IRenderingService renderingService,
            IFileCache fileCache, IUserDataPathResolver userDataPathResolver, IClientConfigJsonService clientConfigJsonService)
        {
            _publicGalleryService = publicGalleryService;
            _renderingService = renderingService;
            _fileCache = fileCache;
            _userDataPathResolver = userDataPathResolver;
            _clientConfigJsonService = clientConfigJsonService;
        }

        [HttpGet]
        public Task<IEnumerable<GalleryCategory>> GetPublicCategories(string allowedExtensions = null, string rootFolder = null,
            string subfolder = null, bool allowAllCategory = true, bool allowRootCategory = true, bool filterEmptyCategory = false)
        {
            return _publicGalleryService.GetCategories(new GetCategoriesRequest
            {
                AllowedExtensions = ParseExtensions(allowedExtensions),
                RootFolder = rootFolder,
                Subfolder = subfolder,
                AllowAllCategory = allowAllCategory,
                AllowRootCategory = allowRootCategory,
                FilterEmptyCategory = filterEmptyCategory
            });
        }

        /// <summary>
        /// One page of the files of a public gallery category (id), as gallery items.
        /// </summary>
        [HttpGet]
        public async Task<GetFilesResponse> GetPublicFiles(string id = null, int pageSize = 20, int page = 0,
            SvgActionMode svgAction = SvgActionMode.Vector, string allowedExtensions = null, string rootFolder = null,
            string subfolder = null, string filter = null, FileOrderBy fileOrderBy = FileOrderBy.Date, bool reversed = false)
        {
            if (pageSize <= 0 || page < 0)
            {
                throw ControllerHelper.CreateHttpResponseException("pageSize and page are out of range", HttpStatusCode.BadRequest);
            }

            var filesPage = await _publicGalleryService.GetCategoryFilesPage(new GetCategoryFilesPageRequest
            {
                CategoryId = id,
                PageSize = pageSize,
                Page = page,
                AllowedExtensions = ParseExtensions(allowedExtensions),
                RootFolder = rootFolder,
                Subfolder = subfolder,
                Filter = filter,
                FileOrderBy = fileOrderBy,
                Reversed = reversed
            }).ConfigureAwait(false);

            return new GetFilesResponse
            {
                Success = true,
                Total = filesPage.TotalFiles,
                Page = page,
                NextPage = page >= filesPage.TotalPages - 1 ? -1 : page + 1,
                PageSize = pageSize,
                TotalPages = filesPage.TotalPages,
                Items = _publicGalleryService.ToGalleryItems(filesPage.PageFiles, svgAction).ToArray()
            };
        }

        /// <summary>
        /// A preview of the gallery file with the storage id, width wide and at most maxHeight
        /// high, rendered as the modes say; a product theme, given or named, colours PSD designs.
        /// </summary>
        [HttpGet]
        public async Task<HttpResponseMessage> GetGalleryPreview(string id, int width, int maxHeight,
            PsdActionMode psdAction = PsdActionMode.Design, SvgActionMode svgAction = SvgActionMode.Vector,
            PdfActionMode pdfAction = PdfActionMode.Vector, [FromUri] ProductThemeConfig productTheme = null, int pageIndex = 0,
            string themeName = null)
        {
            if (string.IsNullOrEmpty(id))
            {
                return ControllerHelper.ErrorMessageToResponse("id is empty", HttpStatusCode.BadRequest);
            }
            if (width <= 0 || maxHeight <= 0)
            {
                return ControllerHelper.ErrorMessageToResponse("width and maxHeight must be positive", HttpStatusCode.BadRequest);
            }
            if (!await _publicGalleryService.FileExists(id).ConfigureAwait(false))
            {
                return ControllerHelper.ErrorMessageToResponse($"Cannot find file with {id} id", HttpStatusCode.NotFound);
            }

            // Bound from the URI, a theme that is not given comes as an empty one.
            if (productTheme != null && productTheme.Count == 0)
            {
                productTheme = null;
            }

            if (productTheme == null && !string.IsNullOrEmpty(themeName))
            {
                productTheme = _clientConfigJsonService.GetProductTheme(themeName);
            }

            var thumbnailId = await _renderingService.GetGalleryPreviewThumbnailId(_publicGalleryService, id, width, maxHeight,
                psdAction, svgAction, pdfAction, productTheme, pageIndex).ConfigureAwait(false);
            return _fileCache.CacheFileToResponse(thumbnailId);
        }

        /// <summary>
        /// Saves an uploaded image under the file name (a path relative to the user's image
        /// folder) and returns the full path it was saved to: a free "name (n)" path when the name
        /// is taken and overwriting is off.
        /// </summary>
        [NonAction]
        public string SaveImage(HttpPostedFileBase file, string fileName, string userId, bool overwriteExistingFiles)
        {
            var userFolder = _userDataPathResolver.GetImageFolderPath(userId);
            var filePath = Path.GetFullPath(Path.Combine(userFolder, fileName));
            if (!filePath.StartsWith(Path.GetFullPath(userFolder), StringComparison.OrdinalIgnoreCase))
            {
                throw ControllerHelper.CreateHttpResponseException($"Invalid file name: {fileName}", HttpStatusCode.BadRequest);
            }

            var folder = Path.GetDirectoryName(filePath);
            Directory.CreateDirectory(folder);
            if (!overwriteExistingFiles)
            {
                filePath = GetUniqueFilePath(folder, Path.GetFileName(filePath));
            }
            file.SaveAs(filePath);
            return filePath;
        }

        private static string[] ParseExtensions(string extensions)
        {
            return !string.IsNullOrEmpty(extensions) ? extensions.Split(',') : null;
        }
    }
}
