using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using Dalrivex.AssetStorage;
using Dalrivex.DesignAtoms.Common.Caching;
using Dalrivex.DesignAtoms.StorageServices.AssetStorage;
using Dalrivex.DesignAtoms.StorageServices.AssetStorage.Interfaces;
using Dalrivex.DesignAtoms.StorageServices.Configuration;
using Xunit;
using Fonts = Dalrivex.DesignAtoms.StorageServices.AssetStorage.Dto.Fonts;

namespace Dalrivex.DesignAtoms.StorageServices.Tests
{
    public sealed class FontStorageTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "fontstorage-" + Guid.NewGuid().ToString("N"));
        private readonly AssetStorageServer.AssetStorageServer _server;
        private readonly HttpClient _http = new HttpClient();

        public FontStorageTests()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            _server = new AssetStorageServer.AssetStorageServer($"http://127.0.0.1:{port}/", _folder, "test-key");
            _server.Start();
        }

        [Fact]
        public async Task FontStorageOverAssetStorageServiceListsTheUploadedFont()
        {
            var fontsClient = new FontsApiClient(new ApiClientConfiguration { ApiUrl = _server.Url, ApiKey = "test-key" }, _http);
            await fontsClient.CreateAsync(3, "Test-Bold", "Test", "Bold", new FileParameter(new MemoryStream(new byte[] { 1, 2, 3 }), "Test-Bold.ttf"), "/", "Test-Bold.ttf");
            var configuration = new Configuration();
            var service = new AssetStorageService(null, configuration, new PublicFonts(fontsClient), null, null, null, null, 3);

            using (var fontStorage = new FontStorage(service, null, null, new MemoryCachingService(), 3))
            {
                var names = await fontStorage.GetFontFilesAsync("", true);

                Assert.Equal(new[] { "Test-Bold.ttf" }, names.ToArray());
            }
        }

        public void Dispose()
        {
            _server.Dispose();
            _http.Dispose();
            Directory.Delete(_folder, true);
        }

        private sealed class Configuration : IConfiguration
        {
            public int RetryCount => 0;
            public string AssetStorageEndpoint => null;
            public string AssetStorageApiKey => null;
            public string AssetProcessorEndpoint => null;
            public string AssetProcessorApiKey => null;
        }

        /// <summary>
        /// Joins the fonts client to the storage services the way the editor's adapter does.
        /// </summary>
        private sealed class PublicFonts : IPublicFontsApiClient
        {
            private readonly IFontsApiClient _client;

            public PublicFonts(IFontsApiClient client) => _client = client;

            public int? GetExceptionStatusCode(Exception e) => (e as ApiClientException)?.StatusCode;

            public async Task<Fonts.FontDto> GetAsync(int tenantId, string id) => Map(await _client.GetAsync(id, tenantId));

            public async Task<Stream> GetFileAsync(int tenantId, string id) => (await _client.GetFileAsync(id, null, tenantId)).Stream;

            public async Task<Fonts.PagedOfFontDto> GetAllAsync(int tenantId, string path, bool includeSubfolders, int? take = null, int? skip = null, string search = null)
            {
                var page = await _client.GetAllAsync(null, path, includeSubfolders, skip, take, null, search, null, tenantId);
                return new Fonts.PagedOfFontDto { Total = (int)page.Total, Items = page.Items.Select(Map).ToList() };
            }

            private static Fonts.FontDto Map(FontDto font) => new Fonts.FontDto { Id = font.Id, Name = font.Name, FolderId = font.FolderId, TenantId = font.TenantId, LastModified = font.LastModified, Size = font.Size };
        }
    }
}
