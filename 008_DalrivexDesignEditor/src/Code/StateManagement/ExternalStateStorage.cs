/*
 * Stores, fetches, checks and deletes zipped editor state on an external HTTP service. Each URL
 * comes from a configured template with userId and stateId substituted, and each request carries
 * an API key header. The constructor turns the class on only when push URL, pull URL and key are
 * all set, and the push, pull, hash and delete methods check Enabled first. IsExists and
 * GetStateHash send their requests through WithRetry. They share two mutable flags that switch
 * later requests from HEAD to GET once the server rejects HEAD or answers it without usable
 * metadata.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.Convert;
using Dalrivex.DesignAtoms.Exceptions.StateService;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.Services.RemoteImageLoader;
using Dalrivex.DesignEditor.Code.Configuration;
using NLog;

namespace Dalrivex.DesignEditor.Code.StateManagement
{
    public class ExternalStateStorage : IExternalStateStorage
    {
        /// <summary>
        /// Header that carries _securityKey. PushState adds it to the multipart form content, and
        /// CreateRequest adds it to the request headers.
        /// </summary>
        private const string _securityKeyHeaderName = "X-ExternalStateStorageApiKey";
        /// <summary>
        /// CreateUrl replaces these tokens literally. For example, "/states/{userId}/{stateId}"
        /// with userId "u1" and stateId "s9" becomes "/states/u1/s9", and neither value is escaped.
        /// </summary>
        private const string _userIdPlaceholder = "{userId}";
        private const string _stateIdPlaceholder = "{stateId}";

        private readonly string _pushUrl;
        private readonly string _pullUrl;
        /// <summary>
        /// May be null even when Enabled is true, because the constructor does not require it;
        /// DeleteStateAsync checks it before use.
        /// </summary>
        private readonly string _deleteUrl;
        private readonly string _securityKey;

        private readonly HttpClient _client;
        private readonly NLog.Logger _logger = LogManager.GetLogger("ExternalStateStorage");

        /// <summary>
        /// Both flags start true and are only ever set to false in this class, so a downgrade to
        /// GET lasts for the life of the instance and affects every caller sharing it.
        /// </summary>
        private bool _headMethodAllowed = true;
        private bool _headMethodReturnsRequiredMetadata = true;

        public ExternalStateStorage(ISpConfiguration configuration, HttpClient httpClient)
        {
            // All three of push URL, pull URL and security key must be non-empty to enable the
            // storage. The delete URL is copied but optional.
            var configurationLocal = configuration;
            if (!string.IsNullOrEmpty(configurationLocal.ExternalStatePushUrl) &&
                !string.IsNullOrEmpty(configurationLocal.ExternalStatePullUrl) &&
                !string.IsNullOrEmpty(configurationLocal.ExternalStateSecurityKey))
            {
                Enabled = true;

                _pushUrl = configurationLocal.ExternalStatePushUrl;
                _pullUrl = configurationLocal.ExternalStatePullUrl;
                _deleteUrl = configurationLocal.ExternalStateDeleteUrl;
                _securityKey = configurationLocal.ExternalStateSecurityKey;
                _client = httpClient;
            }
            else
            {
                Enabled = false;
                // Warns only on a partial configuration; when none of the three settings is given,
                // the storage is disabled without logging.
                if ((!string.IsNullOrEmpty(configurationLocal.ExternalStatePushUrl)) ||
                    (!string.IsNullOrEmpty(configurationLocal.ExternalStatePullUrl)) ||
                    (!string.IsNullOrEmpty(configurationLocal.ExternalStateSecurityKey)))
                    _logger.Warn(
                        "ExternalStateStorage cannot be initilized. All the following settings must be set: ExternalStatePushUrl, ExternalStatePullUrl, ExternalStateSecurityKey.");
            }
        }

        public bool Enabled { get; }

        /// <summary>
        /// Posts the stream as one multipart part named "UploadedFile" with file name "state" and
        /// type application/zip. Returns false when disabled, on a non-success status or on any
        /// exception, and never throws. Disposing the StreamContent also disposes the stream it
        /// wraps.
        /// </summary>
        public async Task<bool> PushState(Stream stateStream, string userId, string stateId)
        {
            if (!Enabled)
                return false;

            var logKey = $"userId: '{userId}' stateId '{stateId}'";
            if (_logger.IsTraceEnabled)
            {
                // Hashing reads the stream to its end, so it must be seekable. The possibly new
                // stream is reassigned so the upload uses it, and the hash helper rewinds it to 0
                // before the post.
                stateStream = stateStream.EnsureStreamIsSeekable();
                CalculateAndLogStreamHash("PushState", logKey, stateStream);
            }

            _logger.Trace($"PushState.Start: {logKey}");
            try
            {
                using (var form = new MultipartFormDataContent())
                {
                    using (var content = new StreamContent(stateStream))
                    {
                        content.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
                        {
                            Name = "UploadedFile",
                            FileName = "state"
                        };
                        content.Headers.ContentType = new MediaTypeHeaderValue("application/zip");
                        form.Add(content);
                        form.Headers.Add(_securityKeyHeaderName, _securityKey);

                        var response = await _client.PostAsync(CreateUrl(_pushUrl, userId, stateId), form);
                        var result = response.IsSuccessStatusCode;
                        if (result)
                        {
                            _logger.InfoExt($"PushState.Completed: {logKey}");
                        }
                        else
                        {
                            _logger.Error($"PushState.Failed: {logKey}. Message: {response.ReasonPhrase}");
                            _logger.ErrorExt($"ExternalStateStorage response status code: {response.StatusCode}");
                            // The error body is read only so it can be logged.
                            var content2 = await response.Content.ReadAsStringAsync();
                            _logger.ErrorExt("ExternalStateStorage response content:" + Environment.NewLine + content2);
                        }

                        return result;
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error($"PushState.Failed: {logKey}. Message: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Returns true for any success status and false for any other status. Unlike the push and
        /// pull methods, it logs and rethrows exceptions, including those left after the retries.
        /// </summary>
        public async Task<bool> IsExists(string userId, string stateId)
        {
            var logKey = $"userId: '{userId}' stateId '{stateId}'";
            _logger.TraceExt($"IsExists {logKey} start");

            try
            {
                // Each call of the lambda runs IsExistsRequestImplementation again and builds a
                // new HttpRequestMessage, which matters because a request message cannot be sent
                // twice.
                Func<Task<bool>> asyncOp =
                    TaskRetryHelper.GetRequestTaskFactory<bool>(() => IsExistsRequestImplementation(userId, stateId));
                var result = await WithRetry(asyncOp)
                    .ConfigureAwait(false);

                _logger.InfoExt($"IsExists {logKey} completed, result: {result}");
                return result;
            }
            catch (Exception ex)
            {
                _logger.ErrorExt(ex, $"IsExists {logKey} exception. {ex.Message}");
                throw;
            }
        }

        /// <summary>
        /// Throws InvalidOperationException when disabled, since that check is outside the try. Any
        /// failure inside, including StateNotFoundException after the retries, yields null instead
        /// of a hash.
        /// </summary>
        public async Task<byte[]> GetStateHash(string userId, string stateId)
        {
            if (!Enabled)
                throw new InvalidOperationException("ExternalStateStorage is disabled");

            var logKey = $"userId: '{userId}' stateId '{stateId}'";
            _logger.Trace($"PullState.Start: {logKey}");
            try
            {
                Func<Task<byte[]>> asyncOp =
                    TaskRetryHelper.GetRequestTaskFactory<byte[]>(() => GetStateHashRequestImplementation(userId, stateId));
                var result = await WithRetry(asyncOp)
                    .ConfigureAwait(false);
                return result;
            }
            catch (Exception ex)
            {
                _logger.Error(ex, $"GetStateHash {logKey} exception. Message: {ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// Buffers the whole body into a MemoryStream so it outlives the disposed response. Returns
        /// it at position 0, or null when disabled, on a non-success status or on any exception.
        /// The caller owns the returned stream.
        /// </summary>
        public async Task<Stream> PullState(string userId, string stateId)
        {
            if (!Enabled)
                return null;

            var logKey = $"userId: '{userId}' stateId '{stateId}'";
            _logger.Trace($"PullState.Start: {logKey}");

            try
            {
                var resultMemoryStream = new MemoryStream();
                using (var requestMessage = CreateRequest(HttpMethod.Get, _pullUrl, userId, stateId))
                using (var response = await _client.SendAsync(requestMessage)
                    .ConfigureAwait(false))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        var content = await response.Content.ReadAsStringAsync();
                        LogFailedResponse("PullState.Failed", logKey, response, content);
                        return null;
                    }

                    await response.Content.CopyToAsync(resultMemoryStream).ConfigureAwait(false);
                    // Rewinds after the copy so the hash logging and the caller both read from the
                    // start.
                    resultMemoryStream.Position = 0;
                }

                if (_logger.IsTraceEnabled) CalculateAndLogStreamHash("PullState", logKey, resultMemoryStream);

                _logger.InfoExt($"PullState.Completed: {logKey}");
                return resultMemoryStream;
            }
            catch (Exception ex)
            {
                _logger.Error($"PullState.Failed: {logKey}. Message: {ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// Has no try/catch, so transport exceptions reach the caller. A non-success status returns
        /// false, and a missing delete URL throws InvalidOperationException even though the storage
        /// is enabled.
        /// </summary>
        public async Task<bool> DeleteStateAsync(string userId, string stateId)
        {
            if (!Enabled)
                return false;

            if (string.IsNullOrEmpty(_deleteUrl))
                throw new InvalidOperationException(
                    "In order to allow deletion requests to external state storage ExternalStateDeleteUrl must be set in configuration.");

            var logKey = $"userId: '{userId}' stateId '{stateId}'";
            _logger.Trace($"DeleteStateAsync.Start: {logKey}");

            using (var requestMessage = CreateRequest(HttpMethod.Delete, _deleteUrl, userId, stateId))
            using (var response = await _client.SendAsync(requestMessage)
                .ConfigureAwait(false))
            {
                if (!response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    LogFailedResponse("DeleteStateAsync.Failed", logKey, response, content);
                    return false;
                }
            }

            _logger.InfoExt($"DeleteStateAsync.Completed: {logKey}");
            return true;
        }

        /// <summary>
        /// Needs a seekable stream, because it reads Length and seeks back. It leaves the stream at
        /// position 0 whatever its position was before.
        /// </summary>
        private void CalculateAndLogStreamHash(string operation, string key, Stream stream)
        {
            var hash = Md5Utils.CalculateMD5(stream);
            stream.Seek(0, SeekOrigin.Begin);
            _logger.TraceExt($"{operation} {key} - length {stream.Length} hash {hash}");
        }

        /// <summary>
        /// Sends HEAD until the server has rejected it once, and GET after that.
        /// CheckHeadMethodAllowed runs before the status check, so a 400 or 405 reply to HEAD
        /// throws RequestException instead of returning false.
        /// </summary>
        private async Task<bool> IsExistsRequestImplementation(string userId, string stateId)
        {
            var logKey = $"userId: '{userId}' stateId '{stateId}'";
            var result = false;

            var method = _headMethodAllowed ? HttpMethod.Head : HttpMethod.Get;
            _logger.TraceExt($"IsExistsRequestImplementation {logKey} begin");
            using (var requestMessage = CreateRequest(method, _pullUrl, userId, stateId))
            using (var response = await _client.SendAsync(requestMessage)
                .ConfigureAwait(false))
            {
                await CheckHeadMethodAllowed(response, method)
                    .ConfigureAwait(false);

                if (response.IsSuccessStatusCode)
                {
                    result = true;
                }
                else
                {
                    var content = await response.Content.ReadAsStringAsync();
                    // A 404 is the normal "does not exist" answer and is not logged; other
                    // failures are logged, and all of them return false.
                    if (response.StatusCode != HttpStatusCode.NotFound)
                        LogFailedResponse("IsExists", logKey, response, content);
                }
            }

            _logger.TraceExt($"IsExistsRequestImplementation {logKey} end");

            return result;
        }

        private async Task<byte[]> GetStateHashRequestImplementation(string userId, string stateId)
        {
            var logKey = $"userId: '{userId}' stateId '{stateId}'";

            // HEAD is used only while the server accepts it and its replies have carried enough
            // metadata; otherwise GET fetches the full body.
            var method = _headMethodAllowed && _headMethodReturnsRequiredMetadata
                ? HttpMethod.Head
                : HttpMethod.Get;

            _logger.TraceExt($"GetStateHashRequestImplementation {logKey} begin");

            using (var requestMessage = CreateRequest(method, _pullUrl, userId, stateId))
            using (var response = await _client.SendAsync(requestMessage)
                .ConfigureAwait(false))
            {
                await CheckHeadMethodAllowed(response, method)
                    .ConfigureAwait(false);

                if (!response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync()
                        .ConfigureAwait(false);
                    LogFailedResponse("GetStateHash", logKey, response, content);
                    // Any non-success status, not just 404, is reported as StateNotFoundException,
                    // which GetStateHash turns into null.
                    throw new StateNotFoundException("State not found", stateId, userId);
                }

                var metadata =
                    RequestImageOperation.GetImageMetadataFromResponse(response,
                        new Uri(CreateUrl(_pullUrl, userId, stateId)));

                // Hashes Url, Length, ETag and LastModified with null entries dropped, so a change
                // in any present value changes the hash. For example, with no ETag but a
                // LastModified value, only the non-null values among them are hashed.
                if (IsMetadataHasRequiredFields(metadata))
                    return Md5Utils.ComputeObjectsHash(new object[]
                            {
                                metadata.Url,
                                metadata.Length,
                                metadata.ETag,
                                metadata.LastModified
                            }.Where(x => x != null)
                            .ToArray());

                // A HEAD reply lacking both ETag and LastModified sets the flag first, so any
                // later attempt uses GET, then abandons this attempt with RequestException.
                if (method == HttpMethod.Head)
                {
                    _headMethodReturnsRequiredMetadata = false;
                    _logger.WarnExt(
                        $"GetStateHashRequestImplementation {logKey} metadata does not contain required fields to calculate state hash. Switching to GET method.");
                    throw new RequestException {StatusCode = response.StatusCode, RequestMethod = method};
                }

                // On GET, the result is Md5Utils.GetBytes over the response body, copied into an
                // array.
                using (var messageStream = await response.Content.ReadAsStreamAsync()
                    .ConfigureAwait(false))
                {
                    return Md5Utils.GetBytes(messageStream)
                        .ToArray();
                }
            }
        }

        /// <summary>
        /// The metadata is usable when ETag is non-empty, or when ETag is missing but LastModified
        /// is set. For example, ETag "" with LastModified null gives false.
        /// </summary>
        private bool IsMetadataHasRequiredFields(WebImageMetadata metadata)
        {
            if (string.IsNullOrEmpty(metadata.ETag))
                return metadata.LastModified != null;

            return true;
        }

        private async Task CheckHeadMethodAllowed(HttpResponseMessage response, HttpMethod requestMethod)
        {
            // Only a 400 or 405 reply to HEAD is acted on. The same codes in reply to GET pass
            // through to the caller's own status handling. The flag is set before the throw so
            // that any later attempt sends GET.
            if (response.StatusCode == HttpStatusCode.BadRequest ||
                response.StatusCode == HttpStatusCode.MethodNotAllowed)
                if (requestMethod == HttpMethod.Head)
                {
                    _logger.WarnExt($"Head method not supported on ExternalStateStorage with pull URL: {_pullUrl}");
                    _headMethodAllowed = false;
                    var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    throw new RequestException
                        {StatusCode = response.StatusCode, ResponseContent = content, RequestMethod = requestMethod};
                }
        }

        /// <summary>
        /// Replace substitutes every occurrence of each token. A null userId or stateId removes its
        /// token, because String.Replace treats a null new value as empty.
        /// </summary>
        private static string CreateUrl(string urlTemplate, string userId, string stateId)
        {
            return urlTemplate.Replace(_userIdPlaceholder, userId)
                .Replace(_stateIdPlaceholder, stateId);
        }

        private HttpRequestMessage CreateRequest(HttpMethod method, string url, string userId, string stateId)
        {
            // A null or empty template, such as an unset pull URL, throws ArgumentNullException
            // before any request is built.
            if (string.IsNullOrEmpty(url))
                throw new ArgumentNullException(nameof(url), "External state storage url template must be provided.");

            return new HttpRequestMessage(method, CreateUrl(url, userId, stateId))
            {
                Headers = {{_securityKeyHeaderName, _securityKey}}
            };
        }

        /// <summary>
        /// Writes the reason phrase, the status code and the body as three separate error entries.
        /// </summary>
        private void LogFailedResponse(string operation,
            string logKey,
            HttpResponseMessage response,
            string responseContent)
        {
            _logger.ErrorExt($"{operation}: {logKey}. Message: {response.ReasonPhrase}");
            _logger.ErrorExt($"ExternalStateStorage response status code: {response.StatusCode}");
            _logger.ErrorExt("ExternalStateStorage response content:" + Environment.NewLine + responseContent);
        }

        private Task<T> WithRetry<T>(Func<Task<T>> taskFactory)
        {
            // Passes an attempt count of 3, CheckException as the exception predicate and a null
            // for the fourth argument to TaskRetryHelper.
            return TaskRetryHelper.RetryOnExceptionAsync(
                3, taskFactory, ex => CheckException(ex), null, _logger);
        }

        /// <summary>
        /// Returns false only for RequestException, which the HEAD downgrade paths throw. It
        /// returns true for every other exception, including StateNotFoundException and transport
        /// errors.
        /// </summary>
        private bool CheckException(Exception ex)
        {
            switch (ex)
            {
                case RequestException _:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Private, so it can be raised and seen only inside this class; it records the method,
        /// status and body of a rejected or unusable HEAD reply.
        /// </summary>
        private class RequestException : Exception
        {
            public HttpMethod RequestMethod { set; get; }
            public HttpStatusCode StatusCode { set; get; }
            public string ResponseContent { set; get; }
        }
    }
}
