/*
 * Runs one HTTP HEAD or GET for an image URL inside TaskRetryHelper, turns the response headers
 * into WebImageMetadata and reports the result through both a callback and a RequestImageResult. A
 * status of 200 counts as success. A 405 on HEAD is repeated as a GET, 404 gives a NotFound
 * result, and any other status is logged and thrown. The GET callback receives the response stream
 * inside a using block, so it must finish reading before it returns.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.ExtensionMethods;
using NLog;

namespace Dalrivex.DesignAtoms.Services.RemoteImageLoader {
    public class RequestImageOperation {
        private static readonly NLog.Logger _logger = LogManager.GetCurrentClassLogger();

        public static async Task<RequestImageResult> RunAsync(HttpClient httpClient, Uri uri,
            bool isHeadRequest, Action<Stream, WebImageMetadata> onRequestCompleteAction, int retryCount) {
            // The retry wraps the whole RunAsyncImpl, including the HEAD-to-GET fallback, so each
            // attempt repeats the full sequence.
            return await TaskRetryHelper.RetryOnExceptionAsync(retryCount, async () => await RunAsyncImpl(httpClient, uri, isHeadRequest, onRequestCompleteAction),
                ex => false, logger: _logger).ConfigureAwait(false);
        }

        public static WebImageMetadata GetImageMetadataFromResponse(HttpResponseMessage response, Uri uri) {
            // Date and ETag come from the response headers, while length, LastModified and Expires
            // come from the content headers. A missing header leaves its field null.
            string eTag = response.Headers.ETag?.Tag;
            DateTimeOffset? date = response.Headers.Date;
            long? contentLength = response.Content.Headers.ContentLength;
            DateTimeOffset? lastModified = response.Content.Headers.LastModified;
            DateTimeOffset? expires = response.Content.Headers.Expires;

            return new WebImageMetadata {
                Url = uri.ToString(),
                ETag = eTag,
                Date = date,
                Length = contentLength,
                LastModified = lastModified,
                Expires = expires
            };
        }

        private static async Task<RequestImageResult> RunAsyncImpl(HttpClient httpClient, Uri uri, bool isHeadRequest, Action<Stream, WebImageMetadata> onRequestCompleteAction) {
            var logMsg = $"CreateDownloadTask url: {uri} isHead: {isHeadRequest}";
            _logger.TraceExt(logMsg + " begin");
            try {
                var requestMessage = new HttpRequestMessage(isHeadRequest ? HttpMethod.Head : HttpMethod.Get, uri);
                var response = await httpClient.SendAsync(requestMessage).ConfigureAwait(false);
                // Only exactly 200 is treated as success; other 2xx codes such as 204 or 206 go to
                // the error path and throw.
                if (response.StatusCode == HttpStatusCode.OK) {
                    if (isHeadRequest) {
                        var metadata = GetImageMetadataFromResponse(response, uri);
                        // The callback runs before the result is returned, so the cache is already
                        // updated when the awaiting caller continues.
                        onRequestCompleteAction(null, metadata);
                        return new RequestImageResult(metadata);
                    }

                    using (var responseStream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false)) {
                        _logger.InfoExt($"downloaded image {uri}");
                        var metadata = GetImageMetadataFromResponse(response, uri);
                        onRequestCompleteAction(responseStream, metadata);
                        return new RequestImageResult(metadata);
                    }
                }
                else {
                    if (isHeadRequest && response.StatusCode == HttpStatusCode.MethodNotAllowed) {
                        _logger.InfoExt($"HEAD method is not allowed on the requested url ({uri}), retrying with full GET request then");
                        // The callback is passed through unchanged, so a callback built for HEAD
                        // in RemoteImageLoader still handles this GET as a HEAD and stores only
                        // metadata.
                        return await RunAsyncImpl(httpClient, uri, false, onRequestCompleteAction).ConfigureAwait(false);
                    }

                    // The body is read only so it can be included in the log messages.
                    string content = await TryGetContent(response).ConfigureAwait(false);
                    if (response.StatusCode == HttpStatusCode.NotFound) {
                        _logger.ErrorExt($"RemoteImageLoader: unable to download image with url {uri} Response status: {response.StatusCode} Content:\n\r{content}");
                        return RequestImageResult.NotFound();
                    }
                    var message = $"RemoteImageLoader: unexpected response, url {uri}, status: {response.StatusCode}";
                    _logger.ErrorExt($@"{message}, content: {content}");
                    throw new Exception(message);
                }
            }
            finally {
                _logger.TraceExt(logMsg + " end");
            }
        }

        private static async Task<string> TryGetContent(HttpResponseMessage response) {
            return response.Content != null ? await response.Content.ReadAsStringAsync().ConfigureAwait(false) : string.Empty;
        }
    }
}
