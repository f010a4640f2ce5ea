/*
 * Web API endpoint that turns an uploaded image into a preview thumbnail. The first posted file is
 * stored in the file cache under an extension taken from the fileName argument, and the cache id
 * comes back. That id goes to the rendering service with fixed PSD, SVG and PDF handling modes,
 * and the rendering service returns the thumbnail's cache path. The cached thumbnail file is then
 * written back as the response. The controller keeps no state between requests beyond the services
 * injected into its constructor.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.Common.ExternalConverter;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.DesignEditor.Code.Controllers;
using Dalrivex.DesignEditor.Code.Filters;
using Dalrivex.DesignEditor.Code.Services;
using Dalrivex.DesignEditor.Code.Services.PublicGallery;
using System.IO;
using Dalrivex.DesignEditor.Code;

namespace Dalrivex.DesignEditor.Controllers
{
    [RoutePrefix("api/RemoteSource"), AwaitInitializationActionFilter]
    public class RemoteSourceController : ApiController
    {
        private readonly IFileCache _fileCache;
        protected readonly ExternalConverter _externalConverter;
        private readonly IRenderingService _renderingService;
        private readonly IPublicGalleryService _publicGalleryService;

        public RemoteSourceController(
            IFileCache fileCache, IConfiguration configuration,
            IRenderingService renderingService, IPublicGalleryService publicGalleryService)
        {
            _fileCache = fileCache;
            _externalConverter = new ExternalConverter(configuration);
            _renderingService = renderingService;
            _publicGalleryService = publicGalleryService;
        }

        [HttpPost, Route("GetPreview")]
        public async Task<HttpResponseMessage> GetPreview(string fileName, int width = 400, int height = 400)
        {
            // Only the first posted file is used; a request with no files gets 400 Bad Request.
            if (HttpContext.Current.Request.Files.Count == 0)
                return ControllerHelper.ErrorMessageToResponse("Image content expected", HttpStatusCode.BadRequest);

            var stream = HttpContext.Current.Request.Files.Get(0).InputStream;
            // The extension comes from the fileName argument, not from the uploaded file's own
            // name, and it decides the type under which the content is cached.
            var extension = Path.GetExtension(fileName);
            // The returned id is the cache key that the rendering service reads the source image
            // from.
            var thumbnailId = _fileCache.AddFile(extension, stream);

            // The preview is width wide and at most height high.
            var downloadPath = await GeneratePreviewThumbnail(thumbnailId, width, height);

            return ControllerHelper.CacheFileToResponse(_fileCache, downloadPath, false);
        }

        /// <summary>
        /// PSD layers are merged, while SVG and PDF are kept as vector. The trailing null argument
        /// is passed unchanged to the rendering service.
        /// </summary>
        private async Task<string> GeneratePreviewThumbnail(string sourceFileId, int width, int height)
        {
            return await _renderingService.GetGalleryPreviewThumbnailId(_publicGalleryService, sourceFileId, width, height,
                ImagePickerController.PsdActionMode.Merged,
                ImagePickerController.SvgActionMode.Vector,
                ImagePickerController.PdfActionMode.Vector, null);
        }
    }
}
