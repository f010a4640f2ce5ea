/*
 * Browses a public image gallery: it lists categories and category files, either whole or by page,
 * converts file info to GalleryItem values under an SVG action mode, and reads a file's stream,
 * existence, page size and page count. Every member except ToGalleryItems is asynchronous.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using Dalrivex.DesignEditor.Code.Controllers;
using Dalrivex.DesignEditor.Code.Model;

namespace Dalrivex.DesignEditor.Code.Services.PublicGallery
{
    public interface IGalleryService
    {
        Task<IEnumerable<GalleryCategory>> GetCategories(GetCategoriesRequest request);

        Task<GetCategoryFilesPageResponse> GetCategoryFilesPage(GetCategoryFilesPageRequest request);

        Task<IEnumerable<CategoryFileInfo>> GetCategoryFiles(GetCategoryFilesPageRequest request);

        IEnumerable<GalleryItem> ToGalleryItems(IEnumerable<CategoryFileInfo> fileInfo, ImagePickerController.SvgActionMode svgAction);

        Task<Stream> GetFileStream(string fileId);

        Task<bool> FileExists(string fileId);

        Task<Size> GetFilePageSize(string fileId, int pageIndex);

        Task<int> GetFilePageCount(CategoryFileInfo file);
    }
}
