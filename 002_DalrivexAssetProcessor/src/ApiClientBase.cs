using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Dalrivex.AssetProcessor
{
    /// <summary>
    /// Base of the Asset Processor clients: builds each request from the base URL and API key of the
    /// configuration, sends it through the shared HttpClient and reads the JSON answer. A status
    /// outside 2xx throws ApiClientException with the status code and the response body.
    /// </summary>
    public abstract class ApiClientBase : IApiClientBase
    {
        private readonly IApiClientConfiguration _configuration;
        private readonly HttpClient _httpClient;

        protected ApiClientBase(IApiClientConfiguration configuration, HttpClient httpClient)
        {
            _configuration = configuration;
            _httpClient = httpClient;
            ApiKey = configuration.GetApiKey();
        }

        public string AuthorizationToken { get; set; }

        public string ApiKey { get; set; }

        protected static KeyValuePair<string, object> P(string name, object value)
        {
            return new KeyValuePair<string, object>(name, value);
        }

        protected static HttpContent Form(params KeyValuePair<string, object>[] fields)
        {
            var content = new MultipartFormDataContent();
            foreach (var field in fields.Where(f => f.Value != null))
            {
                if (field.Value is FileParameter file)
                {
                    var fileContent = new StreamContent(file.Data);
                    fileContent.Headers.ContentType = MediaTypeHeaderValue.Parse(file.ContentType ?? "application/octet-stream");
                    content.Add(fileContent, field.Key, file.FileName ?? field.Key);
                }
                else
                {
                    content.Add(new StringContent(ToText(field.Value)), field.Key);
                }
            }
            return content;
        }

        protected static HttpContent Json(object body)
        {
            return new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
        }

        protected Task<T> SendAsync<T>(HttpMethod method, string route, HttpContent content, CancellationToken cancellationToken, params KeyValuePair<string, object>[] query)
        {
            return SendCoreAsync(method, route, content, query, cancellationToken, async response =>
            {
                var text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                return string.IsNullOrEmpty(text) ? default(T) : Newtonsoft.Json.JsonConvert.DeserializeObject<T>(text);
            });
        }

        protected Task SendAsync(HttpMethod method, string route, HttpContent content, CancellationToken cancellationToken, params KeyValuePair<string, object>[] query)
        {
            return SendAsync<object>(method, route, content, cancellationToken, query);
        }

        protected Task<FileResponse> GetFileResponseAsync(string route, CancellationToken cancellationToken, params KeyValuePair<string, object>[] query)
        {
            return SendCoreAsync(HttpMethod.Get, route, null, query, cancellationToken, async response =>
            {
                var stream = new MemoryStream();
                await response.Content.CopyToAsync(stream).ConfigureAwait(false);
                stream.Position = 0;
                return new FileResponse((int)response.StatusCode, GetHeaders(response), stream, null, response);
            });
        }

        private async Task<T> SendCoreAsync<T>(HttpMethod method, string route, HttpContent content, KeyValuePair<string, object>[] query,
            CancellationToken cancellationToken, Func<HttpResponseMessage, Task<T>> readResponse)
        {
            using (var request = new HttpRequestMessage(method, BuildUrl(route, query)))
            {
                request.Content = content;
                request.Headers.Accept.Add(MediaTypeWithQualityHeaderValue.Parse("application/json"));
                if (!string.IsNullOrEmpty(ApiKey))
                {
                    request.Headers.Add(ApiClientConfiguration.ApiKeyHeaderName, ApiKey);
                }

                var token = AuthorizationToken ?? await _configuration.GetAuthorizationTokenAsync().ConfigureAwait(false);
                if (!string.IsNullOrEmpty(token))
                {
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
                }

                var response = await _httpClient.SendAsync(request, cancellationToken).ConfigureAwait(false);
                if (response.IsSuccessStatusCode)
                {
                    return await readResponse(response).ConfigureAwait(false);
                }

                using (response)
                {
                    throw await CreateExceptionAsync(response).ConfigureAwait(false);
                }
            }
        }

        private string BuildUrl(string route, KeyValuePair<string, object>[] query)
        {
            var url = new StringBuilder((_configuration.GetApiUrl() ?? "").TrimEnd('/')).Append('/').Append(route);
            var separator = '?';
            foreach (var parameter in query.Where(p => p.Value != null))
            {
                var values = parameter.Value is IEnumerable items && !(parameter.Value is string)
                    ? items.Cast<object>()
                    : new[] { parameter.Value };
                foreach (var value in values)
                {
                    url.Append(separator).Append(Uri.EscapeDataString(parameter.Key)).Append('=').Append(Uri.EscapeDataString(ToText(value)));
                    separator = '&';
                }
            }
            return url.ToString();
        }

        private static string ToText(object value)
        {
            switch (value)
            {
                case bool b:
                    return b ? "true" : "false";
                case DateTime d:
                    return d.ToString("o");
                case DateTimeOffset d:
                    return d.ToString("o");
                case IFormattable f:
                    return f.ToString(null, System.Globalization.CultureInfo.InvariantCulture);
                default:
                    return value.ToString();
            }
        }

        private static IReadOnlyDictionary<string, IEnumerable<string>> GetHeaders(HttpResponseMessage response)
        {
            var headers = response.Headers.ToDictionary(h => h.Key, h => h.Value);
            if (response.Content != null)
            {
                foreach (var header in response.Content.Headers)
                {
                    headers[header.Key] = header.Value;
                }
            }
            return headers;
        }

        private static async Task<ApiClientException> CreateExceptionAsync(HttpResponseMessage response)
        {
            var status = (int)response.StatusCode;
            var text = response.Content == null ? null : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            var headers = GetHeaders(response);

            return new ApiClientException($"The HTTP status code of the response was not expected ({status}).", status, text, headers, null);
        }
    }

    public class ApiClientException : Exception
    {
        public int StatusCode { get; private set; }

        public string Response { get; private set; }

        public IReadOnlyDictionary<string, IEnumerable<string>> Headers { get; private set; }

        public ApiClientException(string message, int statusCode, string response, IReadOnlyDictionary<string, IEnumerable<string>> headers, Exception innerException)
            : base(message + "\n\nStatus: " + statusCode + "\nResponse: \n" + (response == null ? "(null)" : response.Substring(0, Math.Min(response.Length, 512))), innerException)
        {
            StatusCode = statusCode;
            Response = response;
            Headers = headers;
        }
    }

    public class FileParameter
    {
        public FileParameter(Stream data)
            : this(data, null, null)
        {
        }

        public FileParameter(Stream data, string fileName)
            : this(data, fileName, null)
        {
        }

        public FileParameter(Stream data, string fileName, string contentType)
        {
            Data = data;
            FileName = fileName;
            ContentType = contentType;
        }

        public Stream Data { get; private set; }

        public string FileName { get; private set; }

        public string ContentType { get; private set; }
    }

    /// <summary>
    /// A downloaded file. The stream holds the whole body; disposing the response releases the
    /// stream and the HTTP response it came from.
    /// </summary>
    public class FileResponse : IDisposable
    {
        private readonly IDisposable _client;
        private readonly IDisposable _response;

        public int StatusCode { get; private set; }

        public IReadOnlyDictionary<string, IEnumerable<string>> Headers { get; private set; }

        public Stream Stream { get; private set; }

        public bool IsPartial
        {
            get { return StatusCode == 206; }
        }

        public FileResponse(int statusCode, IReadOnlyDictionary<string, IEnumerable<string>> headers, Stream stream, IDisposable client, IDisposable response)
        {
            StatusCode = statusCode;
            Headers = headers;
            Stream = stream;
            _client = client;
            _response = response;
        }

        public void Dispose()
        {
            Stream?.Dispose();
            _response?.Dispose();
            _client?.Dispose();
        }
    }
}
