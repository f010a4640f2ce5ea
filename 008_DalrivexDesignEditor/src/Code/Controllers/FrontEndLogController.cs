/*
 * Accepts any POST body as raw text and writes it to the NLog trace log, answering 200 OK without
 * inspecting the content.
 */
using System.Threading.Tasks;
using System.Web.Http;
using Dalrivex.DesignAtoms.ExtensionMethods;
using NLog;

namespace Dalrivex.DesignEditor.Code.Controllers
{
	public class FrontEndLogController : ApiController
	{
		private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

		[HttpPost]
		public async Task<IHttpActionResult> Post()
		{
			var content = await Request.Content.ReadAsStringAsync();
			_logger.TraceExt(content);

			return Ok();
		}
	}
}
