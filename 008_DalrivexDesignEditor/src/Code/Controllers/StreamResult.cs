using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;

namespace Dalrivex.DesignEditor.Code.Controllers
{
    /// <summary>
    /// An action result that sends a stream with its MIME type, as an attachment when a file name
    /// is given. The optional action runs when the response is disposed.
    /// </summary>
    public class StreamResult : IHttpActionResult
    {
        private readonly Stream _stream;
        private readonly string _mimeType;
        private readonly string _attachmentFileName;
        private readonly Action _onResponseDispose;

        public StreamResult(Stream stream, string mimeType, string attachmentFileName = null, Action onResponseDispose = null)
        {
            _stream = stream;
            _mimeType = mimeType;
            _attachmentFileName = attachmentFileName;
            _onResponseDispose = onResponseDispose;
        }

        public Task<HttpResponseMessage> ExecuteAsync(CancellationToken cancellationToken)
        {
            return Task.FromResult(ControllerHelper.StreamToResponse(_stream, _mimeType, _attachmentFileName, _onResponseDispose));
        }
    }
}
