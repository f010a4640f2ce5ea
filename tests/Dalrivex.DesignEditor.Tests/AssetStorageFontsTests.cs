using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Web.Http;
using Autofac;
using Dalrivex.AssetStorage;
using Dalrivex.DesignAtoms;
using Dalrivex.DesignAtoms.Services;
using Dalrivex.DesignAtoms.StorageServices.AssetStorage.Interfaces;
using Dalrivex.DesignEditor.Code.Configuration.MessageBus;
using Xunit;
using StorageConfiguration = Dalrivex.DesignAtoms.StorageServices.Configuration.IConfiguration;

namespace Dalrivex.DesignEditor.Tests
{
    /// <summary>
    /// The editor's fonts in asset-storage mode, over the asset-storage stand-in.
    /// </summary>
    public sealed class AssetStorageFontsTests : IDisposable
    {
        private const string Font = "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf";
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "editorfonts-" + Guid.NewGuid().ToString("N"));
        private readonly AssetStorageServer.AssetStorageServer _server;

        public AssetStorageFontsTests()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            _server = new AssetStorageServer.AssetStorageServer($"http://127.0.0.1:{port}/", _folder, "test-key");
            _server.Start();
        }

        [Fact]
        public async Task AFontUploadedUnderTheFontsPathIsFoundByItsPostScriptName()
        {
            using (var http = new HttpClient())
                await new FontsApiClient(new ApiClientConfiguration { ApiUrl = _server.Url, ApiKey = "test-key" }, http)
                    .CreateAsync(1, "DejaVuSans", "DejaVu Sans", "Book", new FileParameter(File.OpenRead(Font), "DejaVuSans.ttf"), "/fonts", "DejaVuSans.ttf");
            using (var container = CustomersCanvasInitialization.BuildContainer(new HttpConfiguration(), TestConfiguration.Create(
                ("AssetStorageFonts", true), ("AssetStorageTenantId", (int?)1), ("AssetStorageFontsPath", "/fonts"),
                ("MessageBusConfiguration", MessageBusConfiguration.FromAppSettings(new NameValueCollection())))))
            using (var scope = container.BeginLifetimeScope(b =>
            {
                // The storage address that the site reads from Web.config, then the editor's own font bindings over it.
                b.RegisterInstance(new Storage(_server.Url)).As<StorageConfiguration>();
                foreach (var type in new[] { typeof(IAssetStorageService), typeof(IFontStorage), typeof(IFontService) })
                    Global.DefaultDependecies[type](b);
            }))
            using (var stream = await scope.Resolve<IFontService>().GetFontStreamByPostscriptNameAsync("DejaVuSans"))
                Assert.Equal(new FileInfo(Font).Length, stream.Length);
        }

        public void Dispose()
        {
            _server.Dispose();
            Directory.Delete(_folder, true);
        }

        private sealed class Storage : StorageConfiguration
        {
            public Storage(string url) => AssetStorageEndpoint = AssetProcessorEndpoint = url;
            public int RetryCount => 0;
            public string AssetStorageEndpoint { get; }
            public string AssetStorageApiKey => "test-key";
            public string AssetProcessorEndpoint { get; }
            public string AssetProcessorApiKey => "test-key";
        }
    }
}
