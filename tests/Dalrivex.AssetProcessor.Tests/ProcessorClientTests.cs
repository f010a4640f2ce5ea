using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;
using Storage = Dalrivex.AssetStorage;

namespace Dalrivex.AssetProcessor.Tests
{
    public sealed class ProcessorClientTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "assetprocessor-" + Guid.NewGuid().ToString("N"));
        private readonly AssetStorageServer.AssetStorageServer _server;
        private readonly HttpClient _http = new HttpClient();

        public ProcessorClientTests()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            _server = new AssetStorageServer.AssetStorageServer($"http://127.0.0.1:{port}/", _folder, "test-key");
            _server.Start();
        }

        [Fact]
        public async Task UpdateReplacesTheFileAndNameOfAStoredPrivateDesign()
        {
            var storage = new Storage.PrivateDesignsApiClient(new Storage.ApiClientConfiguration { ApiUrl = _server.Url, ApiKey = "test-key" }, _http);
            var processor = new PrivateDesignProcessorApiClient(new ApiClientConfiguration { ApiUrl = _server.Url, ApiKey = "test-key" }, _http);
            await storage.CreateAsync(5, "user1", "state1", file: new Storage.FileParameter(new MemoryStream(new byte[] { 1 })), path: "/", name: "old.st");

            var updated = await processor.UpdateAsync("state1", 5, "user1", "new.st", file: new FileParameter(new MemoryStream(new byte[] { 2, 3 })));

            Assert.Equal("new.st", updated.Name);
            using (var file = await storage.GetFileAsync("state1", tenantId: 5, userId: "user1"))
            {
                Assert.Equal(new byte[] { 2, 3 }, ((MemoryStream)file.Stream).ToArray());
            }
            var otherUser = await Assert.ThrowsAsync<ApiClientException>(() => processor.UpdateAsync("state1", 5, "user2", "x.st"));
            Assert.Equal(404, otherUser.StatusCode);
        }

        [Fact]
        public async Task DesignCustomFieldsAreSentAsOneJsonFieldAndReadBack()
        {
            var storage = new Storage.PrivateDesignsApiClient(new Storage.ApiClientConfiguration { ApiUrl = _server.Url + "/", ApiKey = "test-key" }, _http);
            var processor = new PrivateDesignProcessorApiClient(new ApiClientConfiguration { ApiUrl = _server.Url + "/", ApiKey = "test-key" }, _http);
            await storage.CreateAsync(5, "user1", "state2", file: new Storage.FileParameter(new MemoryStream(new byte[] { 1 })), path: "/", name: "a.st");

            var fields = new System.Collections.Generic.Dictionary<string, object> { { "product", "card" }, { "pages", 2 } };
            var updated = await processor.UpdateAsync("state2", 5, "user1", designParams_customFields: DictionaryAdapter.Create(fields));

            Assert.Equal("card", updated.CustomFields["product"]);
            Assert.Equal(2L, updated.CustomFields["pages"]);
            Assert.Equal("a.st", updated.Name);
        }

        public void Dispose()
        {
            _server.Dispose();
            _http.Dispose();
            Directory.Delete(_folder, true);
        }
    }
}
