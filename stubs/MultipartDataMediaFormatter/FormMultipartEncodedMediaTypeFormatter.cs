// Stand-in for the MultipartDataMediaFormatter package, which is not served: multipart/form-data bodies bound to models.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using MultipartDataMediaFormatter.Infrastructure;
using Newtonsoft.Json.Linq;

namespace MultipartDataMediaFormatter
{
    /// <summary>
    /// Reads a multipart/form-data body into the action's parameter type. Field names address
    /// properties as "a", "a.b" or "a[0]"; a file part becomes an HttpFile.
    /// </summary>
    public class FormMultipartEncodedMediaTypeFormatter : MediaTypeFormatter
    {
        private const string SupportedMediaType = "multipart/form-data";
        private static readonly Regex NameSegment = new Regex(@"([^.\[\]]+)|\[(\d+)\]");

        private readonly MultipartFormatterSettings _settings;

        public FormMultipartEncodedMediaTypeFormatter(MultipartFormatterSettings settings = null)
        {
            _settings = settings ?? new MultipartFormatterSettings();
            SupportedMediaTypes.Add(new MediaTypeHeaderValue(SupportedMediaType));
        }

        public override bool CanReadType(Type type) => type != null;

        public override bool CanWriteType(Type type) => false;

        public override async Task<object> ReadFromStreamAsync(Type type, Stream readStream, HttpContent content, IFormatterLogger formatterLogger)
        {
            var copy = new StreamContent(readStream);
            foreach (var header in content.Headers)
            {
                copy.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
            var provider = await copy.ReadAsMultipartAsync().ConfigureAwait(false);

            var root = new JObject();
            foreach (var part in provider.Contents)
            {
                var disposition = part.Headers.ContentDisposition;
                var name = disposition?.Name?.Trim('"');
                if (string.IsNullOrEmpty(name))
                {
                    continue;
                }
                JToken value;
                if (disposition.FileName != null)
                {
                    var file = new HttpFile(disposition.FileName.Trim('"'),
                        part.Headers.ContentType?.MediaType,
                        await part.ReadAsByteArrayAsync().ConfigureAwait(false));
                    value = JObject.FromObject(file);
                }
                else
                {
                    value = new JValue(await part.ReadAsStringAsync().ConfigureAwait(false));
                }
                Set(root, name, value);
            }

            var serializer = Newtonsoft.Json.JsonSerializer.CreateDefault();
            serializer.Culture = _settings.CultureInfo;
            if (type == typeof(HttpFile) || type.IsPrimitive || type == typeof(string) || type == typeof(decimal) || type.IsEnum)
            {
                var single = root.Properties().FirstOrDefault()?.Value;
                return single?.ToObject(type, serializer);
            }
            return root.ToObject(type, serializer);
        }

        /// <summary>
        /// Puts the value at the path the field name gives, making the objects and arrays on the way.
        /// </summary>
        private static void Set(JObject root, string name, JToken value)
        {
            var segments = NameSegment.Matches(name).Cast<Match>().ToList();
            JToken current = root;
            for (var i = 0; i < segments.Count; i++)
            {
                var last = i == segments.Count - 1;
                var nextIsIndex = !last && segments[i + 1].Groups[2].Success;
                JToken child = last ? value : nextIsIndex ? (JToken)new JArray() : new JObject();
                if (segments[i].Groups[2].Success)
                {
                    var array = (JArray)current;
                    var index = int.Parse(segments[i].Groups[2].Value);
                    while (array.Count <= index)
                    {
                        array.Add(JValue.CreateNull());
                    }
                    if (last || array[index].Type == JTokenType.Null)
                    {
                        array[index] = child;
                    }
                    current = array[index];
                }
                else
                {
                    var obj = (JObject)current;
                    var key = segments[i].Groups[1].Value;
                    if (last || obj[key] == null)
                    {
                        obj[key] = child;
                    }
                    current = obj[key];
                }
            }
        }
    }
}
