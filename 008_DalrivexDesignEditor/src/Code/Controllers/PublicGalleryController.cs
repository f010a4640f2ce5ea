/*
 * Serves files from the configured public gallery folder, which the file reader may crop, resize
 * and rotate. Argument errors and I/O errors both come back as 400 responses, and other exceptions
 * are not caught here.
 */
using System.IO;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using NLog;
using Dalrivex.DesignEditor.Code.Services;
using System.Drawing;
using Dalrivex.DesignEditor.Code.Configuration;
using Dalrivex.DesignEditor.Code.Filters;
using Dalrivex.DesignAtoms.Exceptions;

namespace Dalrivex.DesignEditor.Code.Controllers
{
    [ApiKeyAuthorizationFilter(false)]
    public class PublicGalleryController : ApiController
    {
        private readonly ICcFileReader _fileReader;
        private readonly ISpConfiguration _spConfiguration;
        private readonly ILogger _logger;

        public PublicGalleryController(ICcFileReader fileReader, ISpConfiguration spConfiguration)
        {
            _fileReader = fileReader;
            _spConfiguration = spConfiguration;
            _logger = LogManager.GetCurrentClassLogger();
        }

        [HttpGet, ActionName("Files")]
        public HttpResponseMessage GetFile(string filePath, int x = 0, int y = 0, int originalWidth = 0,
            int originalHeight = 0, int width = 0, int height = 0, float angle = 0)
        {
            // The requested path is normalized and joined onto the gallery folder, and the reader
            // gets the full path.
            var fullDocumentPath = Path.Combine(_spConfiguration.PublicGalleryFolderPath, PathUtils.NormalizePath(filePath));
            // Built from x, y and the original width and height; with every default this is an
            // empty rectangle at the origin, and the target size is likewise 0 by 0 unless given.
            var cropRect = new Rectangle(x, y, originalWidth, originalHeight);
            try
            {
                var file = _fileReader.GetFile(fullDocumentPath, cropRect, new Size(width, height), angle);
                return ControllerHelper.StreamToResponse(file.Stream, file.MimeType, file.Name);
            }
            catch (CcArgumentException exc)
            {
                _logger.Error(exc);
                return ControllerHelper.ErrorMessageToResponse(exc.Message, HttpStatusCode.BadRequest);
            }
            catch (IOException exc)
            {
                _logger.Error(exc);
                // The message names the path as the client sent it, not the full server path.
                return ControllerHelper.ErrorMessageToResponse($"The process cannot access the file '{filePath}'.",
                    HttpStatusCode.BadRequest);
            }
        }
    }
}
