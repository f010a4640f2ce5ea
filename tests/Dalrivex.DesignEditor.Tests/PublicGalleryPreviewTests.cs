using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Web.Hosting;
using System.Web.Http;
using System.Web.Http.Hosting;
using Autofac;
using Autofac.Core.Lifetime;
using Autofac.Integration.WebApi;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.DesignEditor.Code.Configuration.MessageBus;
using Dalrivex.DesignEditor.Code.Controllers;
using Dalrivex.DesignEditor.Code.Model;
using Dalrivex.DesignEditor.Code.Services;
using Dalrivex.DesignEditor.Code.Services.PublicGallery;
using Dalrivex.DesignEditor.Controllers;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Dalrivex.DesignEditor.Tests
{
    /// <summary>
    /// A public gallery of a red and a green image (80x40) in two categories, made here, and an
    /// uploaded remote image. Gallery requests go through the host's routes and pipeline with their
    /// controllers taken from a container built over the gallery (the request's dependency scope).
    /// </summary>
    [Collection(EditorHostCollection.Name)]
    public sealed class PublicGalleryPreviewTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "gallery-" + Guid.NewGuid().ToString("N"));
        private readonly HttpClient _client;
        private readonly IContainer _container;

        public PublicGalleryPreviewTests(EditorHost host)
        {
            _client = host.Client;
            Image(Color.Red, Path.Combine(_root, "public", "Animals", "red.png"));
            Image(Color.Lime, Path.Combine(_root, "public", "Plants", "green.png"));
            _container = CustomersCanvasInitialization.BuildContainer(new HttpConfiguration(), TestConfiguration.Create(
                ("PublicGalleryFolderPath", Path.Combine(_root, "public")), ("RootCategoryName", "root"), ("AllCategoryName", "all"),
                ("AppUrl", "http://editor.test"), ("UserDataFolderPath", _root),
                ("MessageBusConfiguration", MessageBusConfiguration.FromAppSettings(new NameValueCollection()))));
            ((FileCacheConfiguration)_container.Resolve<IFileCacheConfiguration>()).RootPath = Path.Combine(_root, "cache");
        }

        private static byte[] Image(Color color, string path = null)
        {
            using (var bitmap = new Bitmap(80, 40))
            using (var graphics = Graphics.FromImage(bitmap))
            using (var stream = new MemoryStream())
            {
                graphics.Clear(color);
                bitmap.Save(stream, ImageFormat.Png);
                if (path != null)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    File.WriteAllBytes(path, stream.ToArray());
                }
                return stream.ToArray();
            }
        }

        private async Task<HttpResponseMessage> Get(string url)
        {
            using (var scope = _container.BeginLifetimeScope(MatchingScopeLifetimeTags.RequestLifetimeScopeTag))
            {
                var request = new HttpRequestMessage(HttpMethod.Get, url);
                request.Properties[HttpPropertyKeys.DependencyScope] = new AutofacWebApiDependencyScope(scope);
                var response = await _client.SendAsync(request);
                await response.Content.LoadIntoBufferAsync();
                return response;
            }
        }

        private static string SizeAndColour(HttpResponseMessage response)
        {
            if (response.StatusCode != HttpStatusCode.OK)
                return response.StatusCode + " " + response.Content.ReadAsStringAsync().Result;
            using (var image = new Bitmap(response.Content.ReadAsStreamAsync().Result))
                return $"{response.StatusCode} {image.Width}x{image.Height} {image.GetPixel(10, 10).Name}";
        }

        [Fact]
        public async Task PublicFilesAreListedAsPublicAndPreviewedThroughBothRoutes()
        {
            var categories = JArray.Parse(await (await Get("api/ImagePicker/GetPublicCategories?allowAllCategory=false")).Content.ReadAsStringAsync());
            var items = categories.Where(c => (int)c["fileCount"] > 0).Select(c => Get("api/ImagePicker/GetPublicFiles/" + c["id"]).Result.Content.ReadAsStringAsync().Result)
                .SelectMany(json => JObject.Parse(json)["items"]).OrderBy(i => (string)i["name"]).ToArray();

            Assert.Equal(new[] { "public:Plants/green.png http://editor.test/api/Gallery/Public/files/download/Plants/green.png False",
                "public:Animals/red.png http://editor.test/api/Gallery/Public/files/download/Animals/red.png False" },
                items.Select(i => $"{i["path"]} {i["originalUrl"]} {i["isUserImage"]}"));
            Assert.Equal("OK 40x20 ff00ff00", SizeAndColour(await Get($"api/GalleryDialog/GetGalleryPreview/{items[0]["storageId"]}/40/40")));
            Assert.Equal("OK 30x15 ffff0000", SizeAndColour(await Get($"api/ImagePicker/GetGalleryPreview?id={items[1]["storageId"]}&width=30&maxHeight=40")));
            Assert.Equal("BadRequest id is empty", SizeAndColour(await Get("api/ImagePicker/GetGalleryPreview?id=&width=30&maxHeight=40")));
        }

        /// <summary>
        /// Total, pages, next page and items of pages of two: a page counts the files past it.
        /// </summary>
        [Fact]
        public async Task APageOfACategoryCountsTheFilesPastIt()
        {
            Image(Color.Blue, Path.Combine(_root, "public", "Animals", "blue.png"));
            Image(Color.Yellow, Path.Combine(_root, "public", "Animals", "yellow.png"));
            var categories = JArray.Parse(await (await Get("api/ImagePicker/GetPublicCategories")).Content.ReadAsStringAsync());
            async Task<string> Page(string name, int page)
            {
                var id = categories.Single(c => (string)c["name"] == name)["id"];
                var json = JObject.Parse(await (await Get($"api/ImagePicker/GetPublicFiles/{id}?pageSize=2&page={page}")).Content.ReadAsStringAsync());
                return $"{json["total"]} {json["totalPages"]} {json["nextPage"]} {json["items"].Count()}";
            }

            Assert.Equal(new[] { "3 2 1 2", "3 2 -1 1", "3 2 1 2", "4 2 -1 2" },
                new[] { await Page("Animals", 0), await Page("Animals", 1), await Page("all", 0), await Page("all", 1) });
        }

        /// <summary>
        /// A later page of a vector file previewed as a shape is rasterized to a one-page PNG, whose
        /// size gives the preview's. The imaging stand-in reads no PDF, so an SVG served as having
        /// two pages stands in for one.
        /// </summary>
        [Fact]
        public async Task AShapePreviewOfALaterPageIsSizedFromItsRasterizedPage()
        {
            using (var scope = _container.BeginLifetimeScope(MatchingScopeLifetimeTags.RequestLifetimeScopeTag))
            {
                var id = await scope.Resolve<IRenderingService>().GetGalleryPreviewThumbnailId(new TwoPageGallery(), "leaf.svg", 40, 40,
                    ImagePickerController.PsdActionMode.Design, ImagePickerController.SvgActionMode.Shape, ImagePickerController.PdfActionMode.Vector, null, 1);

                using (var stream = scope.Resolve<IFileCache>().GetReadStream(id, false))
                using (var image = new Bitmap(stream))
                    Assert.Equal(new Size(40, 20), image.Size);
            }
        }

        /// <summary>A gallery of one blue 40x20 SVG whose every page is 40x20.</summary>
        private sealed class TwoPageGallery : IGalleryService
        {
            public Task<Stream> GetFileStream(string fileId) => Task.FromResult<Stream>(new MemoryStream(Encoding.UTF8.GetBytes(
                "<svg xmlns='http://www.w3.org/2000/svg' width='40' height='20'><rect width='40' height='20' fill='#0000ff'/></svg>")));
            public Task<Size> GetFilePageSize(string fileId, int pageIndex) => Task.FromResult(new Size(40, 20));
            public Task<bool> FileExists(string fileId) => Task.FromResult(true);
            public Task<IEnumerable<GalleryCategory>> GetCategories(GetCategoriesRequest request) => throw new NotSupportedException();
            public Task<GetCategoryFilesPageResponse> GetCategoryFilesPage(GetCategoryFilesPageRequest request) => throw new NotSupportedException();
            public Task<IEnumerable<CategoryFileInfo>> GetCategoryFiles(GetCategoryFilesPageRequest request) => throw new NotSupportedException();
            public IEnumerable<GalleryItem> ToGalleryItems(IEnumerable<CategoryFileInfo> fileInfo, ImagePickerController.SvgActionMode svgAction) => throw new NotSupportedException();
            public Task<int> GetFilePageCount(CategoryFileInfo file) => Task.FromResult(2);
        }

        [Fact]
        public async Task ARemotePreviewFitsTheAskedBox()
        {
            using (var scope = _container.BeginLifetimeScope(MatchingScopeLifetimeTags.RequestLifetimeScopeTag))
            {
                var controller = scope.Resolve<RemoteSourceController>();
                // With a request current, configuration is read for its path, under the application's.
                var appPath = AppDomain.CurrentDomain.GetData(".appVPath");
                AppDomain.CurrentDomain.SetData(".appVPath", "/");
                HttpContext.Current = new HttpContext(new Upload(Image(Color.Red)));
                try
                {
                    Assert.Equal("OK 200x100 ffff0000", SizeAndColour(await controller.GetPreview("red.png", 200, 100)));
                }
                finally
                {
                    HttpContext.Current = null;
                    AppDomain.CurrentDomain.SetData(".appVPath", appPath);
                }
            }
        }

        /// <summary>A multipart POST of one PNG file, served to HttpContext.</summary>
        private sealed class Upload : SimpleWorkerRequest
        {
            private readonly byte[] _body;

            public Upload(byte[] png) : base("/", Path.GetTempPath(), "GetPreview", "", new StringWriter())
            {
                var head = Encoding.ASCII.GetBytes("--b\r\nContent-Disposition: form-data; name=\"f\"; filename=\"red.png\"\r\nContent-Type: image/png\r\n\r\n");
                _body = head.Concat(png).Concat(Encoding.ASCII.GetBytes("\r\n--b--\r\n")).ToArray();
            }

            public override string GetHttpVerbName() => "POST";
            public override string GetKnownRequestHeader(int index) =>
                index == HeaderContentType ? "multipart/form-data; boundary=b" : index == HeaderContentLength ? _body.Length.ToString() : base.GetKnownRequestHeader(index);
            public override byte[] GetPreloadedEntityBody() => _body;
            public override int GetPreloadedEntityBodyLength() => _body.Length;
            public override int GetTotalEntityBodyLength() => _body.Length;
            public override bool IsEntireEntityBodyIsPreloaded() => true;
            public override string MapPath(string virtualPath) => Path.GetTempPath();
        }

        public void Dispose()
        {
            _container.Dispose();
            try { Directory.Delete(_root, true); } catch (IOException) { }
        }
    }
}
