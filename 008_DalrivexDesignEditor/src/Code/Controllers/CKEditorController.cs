/*
 * Serves font data to a CKEditor front end over Web API. Fonts returns a CSS text body built by
 * CKEditorFontsService from a list of requested font names and a mode flag. GetFont resolves a
 * font key to a file name through the same service, opens that file as a stream, and returns it
 * with a MIME type chosen by FontService from the file name.
 */
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using Dalrivex.DesignAtoms.Exceptions;
using Dalrivex.DesignAtoms.Services;
using Dalrivex.DesignEditor.Code.Filters;
using Dalrivex.DesignEditor.Code.Services;

namespace Dalrivex.DesignEditor.Code.Controllers
{
    [ApiKeyAuthorizationFilter(false)]
    [AwaitInitializationActionFilter]
    public class CKEditorController : ApiController
    {
        private readonly CKEditorFontsService _ckEditorFontsService;
        private readonly IFontService _fontService;

        public CKEditorController(CKEditorFontsService ckEditorFontsService, IFontService fontService) {
            _ckEditorFontsService = ckEditorFontsService;
            _fontService = fontService;
        }

        /// <summary>
        /// Request model for Fonts, bound from either GET or POST; both fields are passed unchanged
        /// to CKEditorFontsService.GetFonts.
        /// </summary>
        public class FontsMethodData {
            public System.Collections.Generic.IEnumerable<string> requestedFontsByPsName;
            public bool advancedMode;
        }
        

        [HttpGet, HttpPost]
        public HttpResponseMessage Fonts(FontsMethodData data) {

            try
            {
                // Only FontNotFoundException is turned into an HTTP error built from its message;
                // any other exception from GetFonts propagates unchanged.
                return CssResponse(_ckEditorFontsService.GetFonts(data.requestedFontsByPsName, data.advancedMode));
            }
            catch (FontNotFoundException ex)
            {
                throw ControllerHelper.CreateHttpResponseException(ex.Message);
            }

        }

        [HttpGet]
        [ActionName("GetFont")]
        public async Task<HttpResponseMessage> GetFont(string fontKey)
        {
            Stream fontStream = null;
            try
            {
                // An unknown key gives a null or blank file name, which becomes an
                // ArgumentException before any stream is opened.
                var fontFileName = _ckEditorFontsService.GetFontPath(fontKey);
                if (string.IsNullOrWhiteSpace(fontFileName))
                {
                    throw new System.ArgumentException($"Font key ({fontKey} is not registered)");
                }

                fontStream = await _ckEditorFontsService.GetFont(fontFileName);
                var mimeType = FontService.GetFontMimeType(fontFileName);

                return ControllerHelper.StreamToResponse(fontStream, mimeType);
            }
            catch (System.Exception)
            {
                // fontStream is still null when the failure came from the path lookup, hence the
                // null-conditional close; on success the stream is handed to the response and not
                // closed here.
                fontStream?.Close();
                throw;
            }
        }

        private static HttpResponseMessage CssResponse(string css) {
            // Wraps the CSS text in a 200 response and replaces StringContent's default text/plain
            // content type with text/css.
            var response = new HttpResponseMessage(HttpStatusCode.OK);
            response.Content = new StringContent(css);
            response.Content.Headers.ContentType =
                new System.Net.Http.Headers.MediaTypeHeaderValue("text/css");

            return response;
        }



    }
}
