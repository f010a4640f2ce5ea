/*
 * Serves font preview images over HTTP and lets callers re-run font initialization. Get passes the
 * PostScript name, size, text and scale straight to the preview service and streams the result
 * back as PNG; any exception is logged with all four inputs and turned into a 500 response that
 * names only the exception type and font. UpdateLocalFonts awaits the font service's
 * InitializeAsync and replies 200.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using Dalrivex.DesignAtoms.Services;
using Dalrivex.DesignAtoms.Services.Logger;
using Dalrivex.DesignEditor.Code.Filters;

namespace Dalrivex.DesignEditor.Code.Controllers
{
	[ApiKeyAuthorizationFilter(false)]
	[AwaitInitializationActionFilter]
	public class FontPreviewController : ApiController
	{
		private readonly IFontService _ccFontService;
		private readonly IFontPreviewService _fontPreviewService;
		private readonly ILogger _ccLogger;

		public FontPreviewController(IFontService ccFontService, IFontPreviewService fontPreviewService, ILogger ccLogger)
		{
			_ccFontService = ccFontService;
			_fontPreviewService = fontPreviewService;
			_ccLogger = ccLogger;
		}

		[HttpGet, ActionName("Default")]
		public HttpResponseMessage Get(string fontPsName, float fontSize, string previewText, float scale)
		{
			try
			{
				var stream = _fontPreviewService.GetFontPreview(fontPsName, fontSize, previewText, scale);
				return ControllerHelper.StreamToResponse(stream, "image/png");
			}
			catch (Exception e)
			{
				// The log line keeps the exception message and the logger gets the exception
				// object, while the client text below carries only the type name and font name.
				var logMessage = string.Format("Exception in FontPreviewController.Get, postscript name: {0}, font size: {1}, text: {2}, scale: {3}, exception {4}: {5}.", fontPsName, fontSize, previewText, scale, e.GetType(), e.Message);
				_ccLogger.Error(logMessage, e);
				return ControllerHelper.ErrorMessageToResponse($"Sorry, {e.GetType()} error occurred on load font: {fontPsName}.", HttpStatusCode.InternalServerError);
			}
		}

		[HttpPost]
		public async Task<HttpResponseMessage> UpdateLocalFonts()
		{
			// There is no try/catch here, so a failing InitializeAsync propagates out of the
			// action instead of reaching the 200 below.
			await _ccFontService.InitializeAsync().ConfigureAwait(false);
			return new HttpResponseMessage(HttpStatusCode.OK);
		}
	}
}
