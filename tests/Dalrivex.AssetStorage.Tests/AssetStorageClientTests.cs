using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;

namespace Dalrivex.AssetStorage.Tests
{
    public sealed class AssetStorageClientTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "assetstorage-" + Guid.NewGuid().ToString("N"));
        private readonly AssetStorageServer.AssetStorageServer _server;
        private readonly HttpClient _http = new HttpClient();

        public AssetStorageClientTests()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            _server = new AssetStorageServer.AssetStorageServer($"http://127.0.0.1:{port}/", _folder, "test-key");
            _server.Start();
        }

        private ApiClientConfiguration Config(string apiKey) => new ApiClientConfiguration { ApiUrl = _server.Url, ApiKey = apiKey };

        [Fact]
        public async Task UploadedFontAndImageAreListedDownloadedAndDeleted()
        {
            var fonts = new FontsApiClient(Config("test-key"), _http);
            var images = new ImagesApiClient(Config("test-key"), _http);
            var fontBytes = new byte[] { 0, 1, 0, 0, 42, 7 };
            var imageBytes = new byte[] { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3 };

            var font = await fonts.CreateAsync(7, "Test-Regular", "Test", "Regular", new FileParameter(new MemoryStream(fontBytes), "Test.ttf"), "/", "Test.ttf");
            await images.CreateAsync(7, file: new FileParameter(new MemoryStream(imageBytes), "logo.png"), path: "/logos", name: "logo.png");

            var fontList = await fonts.GetAllAsync(tenantId: 7);
            var imageList = await images.GetAllAsync("/logos", tenantId: 7);
            Assert.Equal("Test-Regular", fontList.Items.Single().Metadata.PostscriptName);
            var image = imageList.Items.Single();
            Assert.Equal("logos", image.FolderId);

            using (var fontFile = await fonts.GetFileAsync(font.Id, tenantId: 7))
            using (var imageFile = await images.GetFileAsync(image.Id, tenantId: 7))
            {
                Assert.Equal(fontBytes, ((MemoryStream)fontFile.Stream).ToArray());
                Assert.Equal(imageBytes, ((MemoryStream)imageFile.Stream).ToArray());
            }

            await fonts.DeleteAsync(font.Id, 7);
            Assert.Equal(0, (await fonts.GetAllAsync(tenantId: 7)).Total);
            var missing = await Assert.ThrowsAsync<ApiClientException<ProblemDetails>>(() => fonts.GetAsync(font.Id, 7));
            Assert.Equal(404, missing.Result.Status);
        }

        [Fact]
        public async Task WrongApiKeyIsRefusedWithItsStatusCode()
        {
            var fonts = new FontsApiClient(Config("wrong-key"), _http);

            var error = await Assert.ThrowsAnyAsync<ApiClientException>(() => fonts.GetAllAsync(tenantId: 7));

            Assert.Equal(401, error.StatusCode);
        }

        [Fact]
        public async Task FontListIsFilteredByEveryPostscriptNameGiven()
        {
            var fonts = new FontsApiClient(Config("test-key"), _http);
            foreach (var name in new[] { "A-Regular", "B-Bold", "C-Italic" })
            {
                await fonts.CreateAsync(8, name, name, "Regular", new FileParameter(new MemoryStream(new byte[] { 1 }), name + ".ttf"), "/", name + ".ttf");
            }

            var found = await fonts.GetAllAsync(CollectionAdapter.Create(new[] { "A-Regular", "C-Italic" }), tenantId: 8);

            Assert.Equal(new[] { "A-Regular", "C-Italic" }, found.Items.Select(f => f.Metadata.PostscriptName).OrderBy(n => n));
        }

        public void Dispose()
        {
            _server.Dispose();
            _http.Dispose();
            Directory.Delete(_folder, true);
        }
    }
}
