/*
 * Stream content that runs an optional callback each time it is disposed, after the base
 * StreamContent has finished its own disposal.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.IO;

namespace Dalrivex.DesignEditor.Code.Controllers
{
    public class ObservableStreamContent : StreamContent
    {
        private readonly Action _onResponseDispose;

        public ObservableStreamContent(Stream fileStream, Action onResponseDispose = null)
            : base(fileStream)
        {
            _onResponseDispose = onResponseDispose;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            _onResponseDispose?.Invoke();
        }
    }
}
