/*
 * Produces thumbnails for shapes, templates, gallery items and products, returning ids or URLs as
 * strings. Shape thumbnails read their source through a caller-supplied Func that opens a stream
 * by id. Product thumbnails take a key and a factory delegate that returns the product with its
 * rendering config, so building the product waits until the implementation calls that delegate.
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Configuration.RenderingConfig;
using Dalrivex.DesignEditor.Code.Controllers;
using Dalrivex.DesignEditor.Code.Services.PublicGallery;
using Dalrivex.DesignAtoms.Model;

namespace Dalrivex.DesignEditor.Code.Services
{
    public interface IRenderingService
    {
        Task<string> RenderShapeThumbnail(Func<string, Task<Stream>> readStream, string vectorFileId, int width, int pageIndex = 0, bool asGroupItem = false);
        Task<string> RenderTemplateThumbnailByProduct(string filePath, int width, int height, bool onlyMainContainer = false, ProductThemeConfig productTheme = null);
        Task<string> GetGalleryPreviewThumbnailId(IGalleryService galleryService, string id, int width, int maxHeight, ImagePickerController.PsdActionMode psdAction, ImagePickerController.SvgActionMode svgAction, ImagePickerController.PdfActionMode pdfAction, ProductThemeConfig productTheme, int pageIndex = 0);
        /// <summary>
        /// The async and sync variants take the same inputs, except that only the async one has
        /// waitForTasks.
        /// </summary>
        Task<string[]> CreateThumbnailUrlsAsync(Product product, RenderingConfig renderingSettings, Size maxSize, int[] indexes, string baseUrl, bool waitForTasks);
        string[] CreateThumbnailUrls(Product product, RenderingConfig renderingSettings, Size maxSize, int[] indexes, string baseUrl);
        Task<string> GetProductThumbnailAsync(string key, Func<Task<Tuple<Product, RenderingConfig>>> getProductFunc, Size maxSize, int index);
    }
}
