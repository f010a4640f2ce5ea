using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Web.Http;
using Autofac;
using Autofac.Core.Lifetime;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Controllers;
using Dalrivex.DesignAtoms.Serialization;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.DesignEditor.Code.Configuration.MessageBus;
using Dalrivex.DesignEditor.Code.Controllers;
using Dalrivex.DesignEditor.Code.IframeApiModel;
using Dalrivex.DesignEditor.Code.ImagePicker;
using Dalrivex.DesignEditor.Code.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Dalrivex.DesignEditor.Tests
{
    /// <summary>
    /// Galleries, designs, remote sources, the image editor and the viewer's resources through the
    /// start class's container, with its folders and configuration files in a temp folder.
    /// </summary>
    public class GalleryAndTemplateTests : IClassFixture<GalleryAndTemplateTests.Host>
    {
        public sealed class Host : IDisposable
        {
            public readonly string Root = Path.Combine(Path.GetTempPath(), "gallery-" + Guid.NewGuid().ToString("N"));
            private readonly Func<JsonSerializerSettings> _jsonDefaults = JsonConvert.DefaultSettings;

            public Host()
            {
                ForgetConfigFiles();
                Directory.CreateDirectory(Root);
                File.WriteAllText(Path.Combine(Root, "client.json"), "{}");
                File.WriteAllText(Path.Combine(Root, "sources.json"), "{ \"Remote1\": { \"hiResSecret\": { \"httpHeader\": \"X-Secret\", \"secret\": \"s\" } } }");
                Container = CustomersCanvasInitialization.BuildContainer(new HttpConfiguration(), TestConfiguration.Create(
                    ("PublicGalleryFolderPath", Path.Combine(Root, "public")), ("UserDataFolderPath", Root),
                    ("DesignFolderPath", Path.Combine(Root, "designs")), ("ClientConfigPath", Path.Combine(Root, "client.json")),
                    ("AssetSourcesConfigPath", Path.Combine(Root, "sources.json")),
                    ("MessageBusConfiguration", MessageBusConfiguration.FromAppSettings(new NameValueCollection()))));
                ((FileCacheConfiguration)Container.Resolve<IFileCacheConfiguration>()).RootPath = Path.Combine(Root, "cache");
                // As Web API registration sets them.
                Injector.CurrentFactory = () => Container;
                JsonConvert.DefaultSettings = () => DefaultJsonSettings.Get(Container.Resolve<IConfiguration>());
            }

            public IContainer Container { get; }

            public T Call<T>(Func<ILifetimeScope, T> action)
            {
                using (var scope = Container.BeginLifetimeScope(MatchingScopeLifetimeTags.RequestLifetimeScopeTag))
                    return action(scope);
            }

            /// <summary>
            /// The editor keeps configuration files read in a process-wide cache, under fixed keys.
            /// </summary>
            private static void ForgetConfigFiles()
            {
                System.Runtime.Caching.MemoryCache.Default.Remove("clientConfig");
                System.Runtime.Caching.MemoryCache.Default.Remove("assetSourcesConfig");
            }

            public void Dispose()
            {
                ForgetConfigFiles();
                JsonConvert.DefaultSettings = _jsonDefaults;
                Container.Dispose();
                try { Directory.Delete(Root, true); } catch (IOException) { }
            }
        }

        private readonly Host _host;

        public GalleryAndTemplateTests(Host host)
        {
            _host = host;
        }

        /// <summary>
        /// An 80x40 image, white on the left half and red on the right.
        /// </summary>
        private static byte[] Image(ImageFormat format, string path = null)
        {
            using (var bitmap = new Bitmap(80, 40))
            using (var graphics = Graphics.FromImage(bitmap))
            using (var stream = new MemoryStream())
            {
                graphics.Clear(Color.White);
                graphics.FillRectangle(Brushes.Red, 40, 0, 40, 40);
                bitmap.Save(stream, format);
                if (path != null)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    File.WriteAllBytes(path, stream.ToArray());
                }
                return stream.ToArray();
            }
        }

        private static Size SizeOf(HttpResponseMessage response)
        {
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            using (var image = new Bitmap(response.Content.ReadAsStreamAsync().Result))
                return image.Size;
        }

        [Fact]
        public void GalleryPreviewsAreOfTheAskedSize()
        {
            var path = Path.Combine(_host.Root, "public", "Animals", "dog.jpg");
            Image(ImageFormat.Jpeg, path);

            var preview = _host.Call(s => s.Resolve<ImagePickerController>()
                .GetGalleryPreview(s.Resolve<IMetaDataCache>().GetImageMetaData(path).StorageId, 40, 40).Result);

            Assert.Equal(new Size(40, 20), SizeOf(preview));
        }

        [Fact]
        public void FilesInAGallerySubfolderAreDownloadedAndRenamedInTheirFolder()
        {
            var images = Path.Combine(_host.Root, "u1", "images");
            Image(ImageFormat.Png, Path.Combine(images, "Animals", "cat.png"));

            var (download, rename) = _host.Call(s => (SizeOf(s.Resolve<PrivateGalleryController>().GetOriginalFile("u1", "Animals/cat.png", 0, 0, 0, 0, 0, 0, 0)),
                s.Resolve<PrivateGalleryController>().ChangeUserFile("u1", "Animals/cat.png", "kitty.png").StatusCode));

            Assert.Equal((new Size(80, 40), HttpStatusCode.OK), (download, rename));
            Assert.True(File.Exists(Path.Combine(images, "Animals", "kitty.png")));
        }

        [Fact]
        public void ANewFileNameThatClimbsOutOfTheUserFolderMovesNothing()
        {
            var cat = Path.Combine(_host.Root, "u2", "images", "Animals", "cat.png");
            Image(ImageFormat.Png, cat);

            var status = _host.Call(s => s.Resolve<PrivateGalleryController>().ChangeUserFile("u2", "Animals/cat.png", "../../cat.png").StatusCode);

            Assert.Equal((HttpStatusCode.BadRequest, true, false), (status, File.Exists(cat), File.Exists(Path.Combine(_host.Root, "u2", "cat.png"))));

            // A file path that climbs out is neither deleted nor moved.
            var outside = Path.Combine(_host.Root, "u2", "dog.png");
            Image(ImageFormat.Png, outside);
            var deleted = _host.Call(s => s.Resolve<PrivateGalleryController>().DeleteUserFile("u2", "../dog.png").StatusCode);
            var moved = _host.Call(s => s.Resolve<PrivateGalleryController>().ChangeUserFile("u2", "../dog.png", "dog2.png").StatusCode);
            Assert.Equal((HttpStatusCode.BadRequest, HttpStatusCode.BadRequest, true), (deleted, moved, File.Exists(outside)));
        }

        /// <summary>
        /// The definition names the design without extension; the editor hands the storage its full path.
        /// </summary>
        [Fact]
        public void ADesignNamedInAProductDefinitionIsFound()
        {
            Image(ImageFormat.Png, Path.Combine(_host.Root, "designs", "card.png"));
            var definition = new ProductDefinition { Surfaces = new BaseSurfaceDefinition[] { new SurfaceTemplate { PrintAreas = new BasePrintAreaDefinition[] { new PrintAreaTemplate { DesignFile = "card" } } } } };

            var response = _host.Call(s => s.Resolve<ItemReaderController>().Post(new ItemReaderController.ItemReaderRequest
            {
                ProductDefinition = new ProductDefinitionsItem { ProductDefinition = definition },
                Target = new ItemReaderController.ItemReaderTarget { Item = "" }
            }).Result);

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal(80, (int)JObject.Parse(response.Content.ReadAsStringAsync().Result)["content"]["source"]["width"]);
        }

        /// <summary>
        /// The design (96 dpi) fills the surface its size in points gives: the red right half starts mid-way.
        /// </summary>
        [Fact]
        public void ADesignThumbnailShowsTheWholeDesign()
        {
            Image(ImageFormat.Png, Path.Combine(_host.Root, "designs", "banner.png"));

            var thumbnail = _host.Call(s => s.Resolve<ProductTemplatesController>().Designs("banner", 60, 60, null, ProductTemplatesController.Mode.Design).Result);

            using (var image = new Bitmap(thumbnail.Content.ReadAsStreamAsync().Result))
                Assert.Equal((new Size(60, 30), true), (image.Size, image.GetPixel(35, 15).G < 100));
        }

        [Fact]
        public void ANewDesignIsPutWithTheGivenExtension()
        {
            var status = _host.Call(s =>
            {
                var controller = s.Resolve<ProductTemplatesController>();
                controller.Request = new HttpRequestMessage { Content = new MultipartFormDataContent { { new ByteArrayContent(Image(ImageFormat.Png)), "file", "logo.png" } } };
                return controller.PutDesign("logo", "png").Result.StatusCode;
            });

            Assert.Equal((HttpStatusCode.OK, true), (status, File.Exists(Path.Combine(_host.Root, "designs", "logo.png"))));
        }

        [Fact]
        public void ADesignIdThatClimbsOutOfTheDesignsFolderDeletesNothing()
        {
            Directory.CreateDirectory(Path.Combine(_host.Root, "designs"));
            var kept = Path.Combine(_host.Root, "kept", "a.png");
            Image(ImageFormat.Png, kept);

            var status = _host.Call(s => s.Resolve<ProductTemplatesController>().DeleteDesign("../kept").StatusCode);

            Assert.Equal((HttpStatusCode.NotFound, true), (status, File.Exists(kept)));
        }

        [Fact]
        public void AMissingFileIsRefusedWithItsMessage()
        {
            var response = _host.Call(s => s.Resolve<PublicGalleryController>().GetFile("Animals/none.png"));

            Assert.Equal((HttpStatusCode.BadRequest, "File none.png not found"), (response.StatusCode, response.Content.ReadAsStringAsync().Result.Split('\n')[0]));
        }

        [Fact]
        public async Task ARemoteImageIsFetchedWithItsSourceSecret()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();
            var server = new HttpListener();
            server.Prefixes.Add(url);
            server.Start();
            var secret = server.GetContextAsync().ContinueWith(t =>
            {
                var png = Image(ImageFormat.Png);
                t.Result.Response.OutputStream.Write(png, 0, png.Length);
                t.Result.Response.Close();
                return t.Result.Request.Headers["X-Secret"];
            });

            var meta = await _host.Call(s => s.Resolve<IMetaDataCache>().GetWebImageMetaAsync(url + "a.png", "Remote1"));
            server.Close();

            Assert.Equal(("s", 80, 40), (await secret, meta.Size.Width, meta.Size.Height));
        }

        /// <summary>
        /// The effects come as a request body reads them, and as the contrast-colour query reads them.
        /// </summary>
        [Fact]
        public void AnAutoEraseEffectIsReadFromJson()
        {
            const string json = "{\"effects\":[{\"__type\":\"AutoEraseEffect\",\"points\":[{\"pointColor\":\"rgb(255,255,255)\"}]}]}";
            var id = _host.Container.Resolve<IFileCache>().AddFile("png", new MemoryStream(Image(ImageFormat.Png)), true);
            var data = JsonConvert.DeserializeObject<ImageEditorController.ImageEditorData>(json, WebApiConfig.GetJsonSerializerSettings(_host.Container));

            var (result, contrast) = _host.Call(s => (s.Resolve<ImageEditorController>().ProcessImage(id, data).Content.ReadAsStringAsync().Result,
                s.Resolve<ImageEditorController>().GetContrastPixelColor(id, json).Content.ReadAsStringAsync().Result));

            using (var image = new Bitmap(_host.Container.Resolve<IFileCache>().GetReadStream((string)JObject.Parse(result)["imageId"])))
                Assert.Equal((0, 255), (image.GetPixel(10, 10).A, image.GetPixel(60, 10).A));
            Assert.Equal("rgb(0,0,0)", (string)JObject.Parse(contrast)["textColor"]);
        }

        [Fact]
        public void TheViewerServesItsBackgroundAndWaitClock()
        {
            var sizes = _host.Call(s => new[] { "background", "waitclock" }.Select(image => SizeOf(s.Resolve<ViewerController>().Resource(image))).ToArray());

            Assert.Equal(new[] { new Size(1, 1), new Size(1, 1) }, sizes);
        }

        [Fact]
        public void TheViewerLeavesNoCachedResourceOpen()
        {
            var root = Path.Combine(_host.Root, "viewer-cache");
            using (var cache = new FileCache(new FileCacheConfiguration(new DefaultApplicationEnvironment()) { RootPath = root }))
            {
                for (var i = 0; i < 2; i++)
                    _host.Call(s => s.Resolve<ViewerController>(new TypedParameter(typeof(IFileCache), cache)).Resource("background")).Dispose();

                var file = Directory.GetFiles(root, "*Background*", SearchOption.AllDirectories).Single();
                using (new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.None)) { }
            }
        }
    }
}
