// Stand-in for the web font services (Google Fonts API, FontSquirrel), which are not served here:
// answers their font lists and downloads on 127.0.0.1 from the .ttf files of a local folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;

namespace FontServer
{
    /// <summary>
    /// Serves the .ttf files of one folder. A file "Family-Style.ttf" belongs to the family
    /// "Family" with the style "style" ("regular" when there is no dash).
    /// GET /webfonts/v1/webfonts?key=...   Google-style list: {"items":[{"family","files":{style:url}}]}
    /// GET /api/fontlist/all               FontSquirrel-style list: [{"family_name","family_urlname"}]
    /// GET /fontfacekit/{urlname}          zip of the family's files
    /// GET /fonts/download/{urlname}       zip of the family's files
    /// GET /files/{file}                   one font file
    /// </summary>
    public sealed class FontServer : IDisposable
    {
        private readonly string _fontFolder;
        private readonly HttpListener _listener = new HttpListener();
        private readonly Thread _thread;

        public FontServer(int port, string fontFolder)
        {
            _fontFolder = fontFolder;
            BaseAddress = "http://127.0.0.1:" + port;
            _listener.Prefixes.Add(BaseAddress + "/");
            _listener.Start();
            _thread = new Thread(Serve) { IsBackground = true };
            _thread.Start();
        }

        public string BaseAddress { get; private set; }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8090;
            string folder = args.Length > 1 ? args[1] : "/usr/share/fonts/truetype/dejavu";
            using (var server = new FontServer(port, folder))
            {
                Console.WriteLine("Font server on {0} serving {1}; press Enter to stop.", server.BaseAddress, folder);
                Console.ReadLine();
            }
        }

        private Dictionary<string, List<string>> Families()
        {
            return Directory.GetFiles(_fontFolder, "*.ttf")
                .GroupBy(f => Path.GetFileNameWithoutExtension(f).Split('-')[0])
                .ToDictionary(g => g.Key, g => g.OrderBy(f => f).ToList());
        }

        private static string Style(string file)
        {
            string[] parts = Path.GetFileNameWithoutExtension(file).Split('-');
            return parts.Length > 1 ? parts[1].ToLowerInvariant() : "regular";
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                try
                {
                    Answer(context);
                }
                catch (Exception ex)
                {
                    context.Response.StatusCode = 500;
                    Write(context.Response, Encoding.UTF8.GetBytes(ex.Message), "text/plain");
                }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            var json = new JavaScriptSerializer();
            var families = Families();

            if (path == "/webfonts/v1/webfonts")
            {
                var items = families.Select(f => new Dictionary<string, object>
                {
                    { "family", f.Key },
                    { "files", f.Value.ToDictionary(Style, file => BaseAddress + "/files/" + Path.GetFileName(file)) }
                }).ToList();
                Write(context.Response, Encoding.UTF8.GetBytes(json.Serialize(new Dictionary<string, object> { { "items", items } })), "application/json");
            }
            else if (path == "/api/fontlist/all")
            {
                var list = families.Keys.Select(f => new Dictionary<string, object>
                {
                    { "family_name", f },
                    { "family_urlname", f.ToLowerInvariant() }
                }).ToList();
                Write(context.Response, Encoding.UTF8.GetBytes(json.Serialize(list)), "application/json");
            }
            else if (path.StartsWith("/fontfacekit/") || path.StartsWith("/fonts/download/"))
            {
                string urlName = path.Substring(path.LastIndexOf('/') + 1);
                var family = families.FirstOrDefault(f => f.Key.Equals(urlName, StringComparison.OrdinalIgnoreCase));
                if (family.Value == null)
                {
                    NotFound(context.Response);
                    return;
                }
                using (var zipData = new MemoryStream())
                {
                    using (var zip = new ZipArchive(zipData, ZipArchiveMode.Create, true))
                    {
                        foreach (string file in family.Value)
                        {
                            using (var entry = zip.CreateEntry(family.Key + "/" + Path.GetFileName(file)).Open())
                            using (var source = File.OpenRead(file))
                                source.CopyTo(entry);
                        }
                    }
                    Write(context.Response, zipData.ToArray(), "application/zip");
                }
            }
            else if (path.StartsWith("/files/"))
            {
                string file = Path.Combine(_fontFolder, Path.GetFileName(path));
                if (!File.Exists(file))
                {
                    NotFound(context.Response);
                    return;
                }
                Write(context.Response, File.ReadAllBytes(file), "font/ttf");
            }
            else
            {
                NotFound(context.Response);
            }
        }

        private static void NotFound(HttpListenerResponse response)
        {
            response.StatusCode = 404;
            Write(response, new byte[0], "text/plain");
        }

        private static void Write(HttpListenerResponse response, byte[] body, string contentType)
        {
            response.ContentType = contentType;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.OutputStream.Close();
        }

        public void Dispose()
        {
            _listener.Stop();
            _listener.Close();
        }
    }
}
