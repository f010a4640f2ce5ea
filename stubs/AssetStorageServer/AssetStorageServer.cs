// Stand-in for the Asset Storage and Asset Processor services, which are not served here: answers on
// 127.0.0.1 the routes that the Dalrivex.AssetStorage and Dalrivex.AssetProcessor clients call, keeping
// each asset as a JSON record and a file in a folder it is given, and checking the X-API-Key header.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AssetStorageServer
{
    /// <summary>
    /// Storage routes: api/storage/v1/{kind}[/{id}[/file]], api/storage/v1/{kind}/folder(s), with kind
    /// fonts, images, designs, private-images or private-designs. Processor routes: PUT
    /// api/processor/v1/{kind}/{id}, which updates the stored asset and reads image metadata.
    /// Private kinds keep each asset for the user it was created for (query userId).
    /// </summary>
    public sealed class AssetStorageServer : IDisposable
    {
        private static readonly string[] Kinds = { "fonts", "images", "designs", "private-images", "private-designs" };

        private readonly HttpListener _listener = new HttpListener();
        private readonly string _dataFolder;
        private readonly string _apiKey;
        private readonly object _lock = new object();

        public AssetStorageServer(string url, string dataFolder, string apiKey)
        {
            Url = url;
            _dataFolder = dataFolder;
            _apiKey = apiKey;
            _listener.Prefixes.Add(url);
        }

        public string Url { get; }

        public void Start()
        {
            Directory.CreateDirectory(_dataFolder);
            _listener.Start();
            Task.Run(AcceptLoop);
        }

        public void Dispose()
        {
            if (_listener.IsListening)
            {
                _listener.Stop();
            }
            _listener.Close();
        }

        private async Task AcceptLoop()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception) when (!_listener.IsListening)
                {
                    return;
                }
                catch (HttpListenerException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }

                var _ = Task.Run(() => HandleAsync(context));
            }
        }

        private async Task HandleAsync(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                if (context.Request.Headers["X-API-Key"] != _apiKey)
                {
                    WriteProblem(response, 401, "Unauthorized", "The X-API-Key header is missing or wrong.");
                    return;
                }

                var segments = context.Request.Url.AbsolutePath.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
                if (segments.Length >= 4 && segments[0] == "api" && segments[2] == "v1" && Kinds.Contains(segments[3]))
                {
                    var store = new Store(this, context.Request, segments[3]);
                    var rest = segments.Skip(4).ToArray();
                    if (segments[1] == "storage" && await HandleStorageAsync(context, store, rest).ConfigureAwait(false))
                    {
                        return;
                    }
                    if (segments[1] == "processor" && await HandleProcessorAsync(context, store, rest).ConfigureAwait(false))
                    {
                        return;
                    }
                }

                WriteProblem(response, 404, "Not Found", $"{context.Request.HttpMethod} {context.Request.Url.AbsolutePath} is not served by the stand-in.");
            }
            catch (ProblemException ex)
            {
                WriteProblem(response, ex.Status, ex.Title, ex.Message);
            }
            catch (Exception ex)
            {
                WriteProblem(response, 500, "Internal Server Error", ex.Message);
            }
        }

        private async Task<bool> HandleStorageAsync(HttpListenerContext context, Store store, string[] rest)
        {
            var request = context.Request;
            var method = request.HttpMethod;
            if (rest.Length == 0 && method == "GET")
            {
                WriteJson(context.Response, 200, store.List());
            }
            else if (rest.Length == 0 && method == "POST")
            {
                WriteJson(context.Response, 201, store.Create(await ReadFormAsync(request).ConfigureAwait(false)));
            }
            else if (rest.Length == 1 && rest[0] == "folder" && method == "GET")
            {
                WriteJson(context.Response, 200, store.GetFolder(request.QueryString["fullPath"]));
            }
            else if (rest.Length == 1 && rest[0] == "folders" && method == "GET")
            {
                WriteJson(context.Response, 200, store.GetAllFolders());
            }
            else if (rest.Length == 1 && method == "GET")
            {
                WriteJson(context.Response, 200, store.Get(rest[0]));
            }
            else if (rest.Length == 1 && method == "PUT")
            {
                WriteJson(context.Response, 200, store.Update(rest[0], await ReadFormAsync(request).ConfigureAwait(false), false));
            }
            else if (rest.Length == 1 && method == "DELETE")
            {
                WriteJson(context.Response, 200, store.Delete(rest[0]));
            }
            else if (rest.Length == 2 && rest[1] == "file" && method == "GET")
            {
                var record = store.Get(rest[0]);
                var bytes = store.ReadFile(rest[0]);
                context.Response.StatusCode = 200;
                context.Response.ContentType = (string)record["mimeType"] ?? "application/octet-stream";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            else
            {
                return false;
            }
            return true;
        }

        private async Task<bool> HandleProcessorAsync(HttpListenerContext context, Store store, string[] rest)
        {
            if (rest.Length != 1 || context.Request.HttpMethod != "PUT")
            {
                return false;
            }

            var form = await ReadFormAsync(context.Request).ConfigureAwait(false);
            foreach (var key in form.Fields.Keys.Where(k => k.StartsWith("designParams.")).ToList())
            {
                form.Fields[key.Substring("designParams.".Length)] = form.Fields[key];
            }
            WriteJson(context.Response, 200, store.Update(rest[0], form, true));
            return true;
        }

        private static async Task<Form> ReadFormAsync(HttpListenerRequest request)
        {
            var form = new Form();
            if (request.ContentType == null || !request.ContentType.StartsWith("multipart/form-data"))
            {
                return form;
            }

            var content = new StreamContent(request.InputStream);
            content.Headers.ContentType = MediaTypeHeaderValue.Parse(request.ContentType);
            var multipart = await content.ReadAsMultipartAsync().ConfigureAwait(false);
            foreach (var part in multipart.Contents)
            {
                var name = part.Headers.ContentDisposition?.Name?.Trim('"');
                var fileName = part.Headers.ContentDisposition?.FileName?.Trim('"');
                if (name == "file" || name == "sourceFile" || fileName != null)
                {
                    form.File = await part.ReadAsByteArrayAsync().ConfigureAwait(false);
                    form.FileName = fileName;
                    form.FileType = part.Headers.ContentType?.MediaType;
                }
                else if (name != null)
                {
                    form.Fields[name] = await part.ReadAsStringAsync().ConfigureAwait(false);
                }
            }
            return form;
        }

        private static void WriteJson(HttpListenerResponse response, int status, JToken body, string contentType = "application/json")
        {
            var bytes = Encoding.UTF8.GetBytes(body.ToString(Formatting.None));
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        private static void WriteProblem(HttpListenerResponse response, int status, string title, string detail)
        {
            WriteJson(response, status, new JObject { ["status"] = status, ["title"] = title, ["detail"] = detail }, "application/problem+json");
        }

        private sealed class Form
        {
            public readonly Dictionary<string, string> Fields = new Dictionary<string, string>();
            public byte[] File;
            public string FileName;
            public string FileType;
        }

        private sealed class ProblemException : Exception
        {
            public ProblemException(int status, string title, string detail) : base(detail)
            {
                Status = status;
                Title = title;
            }

            public int Status { get; }

            public string Title { get; }
        }

        /// <summary>
        /// The assets of one kind of one tenant (and of one user for the private kinds): a folder
        /// holding {id}.json with the asset record and {id}.bin with its file.
        /// </summary>
        private sealed class Store
        {
            private readonly AssetStorageServer _server;
            private readonly string _folder;
            private readonly string _kind;
            private readonly string _ownerId;
            private readonly int _tenantId;
            private readonly System.Collections.Specialized.NameValueCollection _query;

            public Store(AssetStorageServer server, HttpListenerRequest request, string kind)
            {
                _server = server;
                _kind = kind;
                _query = request.QueryString;
                _tenantId = int.TryParse(_query["tenantId"], out var tenantId) ? tenantId : 0;
                _ownerId = kind.StartsWith("private-") ? _query["userId"] : null;
                if (kind.StartsWith("private-") && string.IsNullOrEmpty(_ownerId))
                {
                    throw new ProblemException(400, "Bad Request", "userId is required for private assets.");
                }
                _folder = Path.Combine(server._dataFolder, "tenant-" + _tenantId, kind);
            }

            private IEnumerable<JObject> All()
            {
                if (!Directory.Exists(_folder))
                {
                    return Enumerable.Empty<JObject>();
                }
                return Directory.GetFiles(_folder, "*.json")
                    .Select(f => JObject.Parse(File.ReadAllText(f)))
                    .Where(r => _ownerId == null || (string)r["ownerId"] == _ownerId)
                    .OrderBy(r => (string)r["path"], StringComparer.Ordinal)
                    .ThenBy(r => (string)r["name"], StringComparer.Ordinal);
            }

            public JObject List()
            {
                lock (_server._lock)
                {
                    var path = NormalizePath(_query["path"]);
                    var includeSubfolders = _query["includeSubfolders"] == "true";
                    var search = _query["search"];
                    var postscriptNames = _query.GetValues("postscriptNames");
                    var items = All().Where(r => includeSubfolders
                            ? ((string)r["path"] + "/").StartsWith(path == "/" ? "/" : path + "/")
                            : (string)r["path"] == path)
                        .Where(r => string.IsNullOrEmpty(search) || ((string)r["name"]).IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0)
                        .Where(r => postscriptNames == null || postscriptNames.Contains((string)r["metadata"]?["postscriptName"]))
                        .ToList();
                    var skip = int.TryParse(_query["skip"], out var s) ? s : 0;
                    var take = int.TryParse(_query["take"], out var t) ? t : int.MaxValue;
                    return new JObject { ["total"] = items.Count, ["items"] = new JArray(items.Skip(skip).Take(take).Select(ToDto)) };
                }
            }

            public JObject Get(string id)
            {
                lock (_server._lock)
                {
                    return ToDto(Read(id));
                }
            }

            public byte[] ReadFile(string id)
            {
                lock (_server._lock)
                {
                    Read(id);
                    return File.ReadAllBytes(Path.Combine(_folder, id + ".bin"));
                }
            }

            public JObject Create(Form form)
            {
                lock (_server._lock)
                {
                    if (form.File == null)
                    {
                        throw new ProblemException(400, "Bad Request", "A file is required.");
                    }
                    form.Fields.TryGetValue("id", out var id);
                    id = string.IsNullOrEmpty(id) ? Guid.NewGuid().ToString("N") : id;
                    if (File.Exists(Path.Combine(_folder, id + ".json")))
                    {
                        throw new ProblemException(409, "Conflict", $"An asset with id '{id}' exists.");
                    }

                    var record = new JObject
                    {
                        ["id"] = id,
                        ["ownerId"] = _ownerId,
                        ["tenantId"] = _tenantId,
                        ["private"] = _ownerId != null,
                        ["path"] = "/",
                        ["name"] = form.FileName ?? id,
                        ["metadata"] = new JObject(),
                    };
                    return ToDto(Save(record, form, false));
                }
            }

            public JObject Update(string id, Form form, bool readMetadata)
            {
                lock (_server._lock)
                {
                    return ToDto(Save(Read(id), form, readMetadata));
                }
            }

            public JObject Delete(string id)
            {
                lock (_server._lock)
                {
                    var record = Read(id);
                    File.Delete(Path.Combine(_folder, id + ".json"));
                    File.Delete(Path.Combine(_folder, id + ".bin"));
                    return ToDto(record);
                }
            }

            /// <summary>
            /// Folders are the paths of the stored assets and every parent of them.
            /// </summary>
            public JObject GetFolder(string fullPath)
            {
                lock (_server._lock)
                {
                    var path = NormalizePath(fullPath);
                    var all = All().ToList();
                    var entities = all.Where(r => (string)r["path"] == path).Select(ToDto).ToList();
                    var children = FolderPaths(all).Where(f => f != "/" && ParentOf(f) == path).Select(f => FolderInfo(f, all)).ToList();
                    if (path != "/" && entities.Count == 0 && children.Count == 0)
                    {
                        throw new ProblemException(404, "Not Found", $"Folder '{path}' not found.");
                    }
                    return new JObject { ["id"] = path, ["folders"] = new JArray(children), ["entities"] = new JArray(entities), ["entitiesCount"] = entities.Count };
                }
            }

            public JArray GetAllFolders()
            {
                lock (_server._lock)
                {
                    var all = All().ToList();
                    return new JArray(FolderPaths(all).Where(f => f != "/").Select(f =>
                    {
                        var info = FolderInfo(f, all);
                        info["parentId"] = ParentOf(f);
                        info["ownerId"] = _ownerId;
                        return info;
                    }));
                }
            }

            private JObject FolderInfo(string path, List<JObject> all)
            {
                var inside = all.Where(r => ((string)r["path"] + "/").StartsWith(path + "/")).ToList();
                return new JObject
                {
                    ["id"] = path,
                    ["name"] = path.Substring(path.LastIndexOf('/') + 1),
                    ["path"] = path,
                    ["isPrivate"] = _ownerId != null,
                    ["hasChildren"] = inside.Any(r => (string)r["path"] != path),
                    ["lastModified"] = inside.Max(r => (DateTimeOffset)r["lastModified"]),
                };
            }

            private static IEnumerable<string> FolderPaths(IEnumerable<JObject> records)
            {
                var result = new SortedSet<string>(StringComparer.Ordinal);
                foreach (var record in records)
                {
                    for (var path = (string)record["path"]; path != null; path = ParentOf(path))
                    {
                        result.Add(path);
                    }
                }
                return result;
            }

            private static string ParentOf(string path)
            {
                if (path == "/")
                {
                    return null;
                }
                var index = path.LastIndexOf('/');
                return index <= 0 ? "/" : path.Substring(0, index);
            }

            private JObject Read(string id)
            {
                var file = Path.Combine(_folder, id + ".json");
                var record = File.Exists(file) ? JObject.Parse(File.ReadAllText(file)) : null;
                if (record == null || (_ownerId != null && (string)record["ownerId"] != _ownerId))
                {
                    throw new ProblemException(404, "Not Found", $"Asset '{id}' not found in {_kind}.");
                }
                return record;
            }

            private JObject Save(JObject record, Form form, bool readMetadata)
            {
                var id = (string)record["id"];
                var metadata = (JObject)record["metadata"];
                foreach (var field in form.Fields)
                {
                    var value = ParseValue(field.Value);
                    if (field.Key.StartsWith("metadata."))
                    {
                        metadata[field.Key.Substring("metadata.".Length)] = value;
                    }
                    else if (field.Key == "path")
                    {
                        record["path"] = NormalizePath(field.Value);
                    }
                    else if (field.Key == "name" || field.Key == "customFields" || field.Key == "hasProblems")
                    {
                        record[field.Key] = value;
                    }
                }

                Directory.CreateDirectory(_folder);
                if (form.File != null)
                {
                    File.WriteAllBytes(Path.Combine(_folder, id + ".bin"), form.File);
                    record["size"] = form.File.LongLength;
                    record["mimeType"] = form.FileType ?? MimeType((string)record["name"]);
                }
                if (readMetadata && _kind.EndsWith("images"))
                {
                    ReadImageMetadata(metadata, File.ReadAllBytes(Path.Combine(_folder, id + ".bin")), (string)record["name"]);
                }

                var path = (string)record["path"];
                record["folderId"] = path == "/" ? null : path.Trim('/');
                record["lastModified"] = DateTimeOffset.UtcNow;
                File.WriteAllText(Path.Combine(_folder, id + ".json"), record.ToString());
                return record;
            }

            private static JToken ParseValue(string text)
            {
                if (text == "null")
                {
                    return JValue.CreateNull();
                }
                if (text.StartsWith("{") || text.StartsWith("[") || text == "true" || text == "false")
                {
                    return JToken.Parse(text);
                }
                return text;
            }

            private static JObject ToDto(JObject record)
            {
                var dto = (JObject)record.DeepClone();
                dto.Remove("path");
                return dto;
            }

            private static void ReadImageMetadata(JObject metadata, byte[] data, string name)
            {
                metadata["format"] = (Path.GetExtension(name) ?? "").TrimStart('.').ToLowerInvariant();
                metadata["isVector"] = new[] { "svg", "pdf", "eps", "ai" }.Contains((string)metadata["format"]);
                try
                {
                    using (var image = System.Drawing.Image.FromStream(new MemoryStream(data), false, false))
                    {
                        metadata["width"] = image.Width;
                        metadata["height"] = image.Height;
                        metadata["dpiX"] = image.HorizontalResolution.ToString(System.Globalization.CultureInfo.InvariantCulture);
                        metadata["dpiY"] = image.VerticalResolution.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    }
                }
                catch (Exception)
                {
                    // Formats System.Drawing cannot read keep only their format.
                }
            }

            private static string MimeType(string name)
            {
                switch ((Path.GetExtension(name) ?? "").ToLowerInvariant())
                {
                    case ".png": return "image/png";
                    case ".jpg":
                    case ".jpeg": return "image/jpeg";
                    case ".gif": return "image/gif";
                    case ".svg": return "image/svg+xml";
                    case ".pdf": return "application/pdf";
                    case ".ttf": return "font/ttf";
                    case ".otf": return "font/otf";
                    case ".json": return "application/json";
                    default: return "application/octet-stream";
                }
            }

            private static string NormalizePath(string path)
            {
                var trimmed = (path ?? "").Replace('\\', '/').Trim('/');
                while (trimmed.Contains("//"))
                {
                    trimmed = trimmed.Replace("//", "/");
                }
                return "/" + trimmed;
            }
        }
    }
}
