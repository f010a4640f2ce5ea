using System;
using System.Collections.Specialized;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using Autofac;
using Dalrivex.AssetStorage;
using Dalrivex.DesignAtoms;
using Dalrivex.DesignAtoms.Services;
using Dalrivex.DesignAtoms.StorageServices.AssetStorage.Interfaces;
using Dalrivex.DesignEditor.Code.Configuration.MessageBus;
using Xunit;

namespace Dalrivex.DesignEditor.Tests
{
    /// <summary>
    /// The editor's fonts in asset-storage mode, over the asset-storage stand-in.
    /// </summary>
    public sealed class AssetStorageFontsTests : IDisposable
    {
        private const string Font = "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf";
        private readonly AssetStorageStandIn _storage = new AssetStorageStandIn();

        [Fact]
        public async Task AFontUploadedUnderTheFontsPathIsFoundByItsPostScriptName()
        {
            using (var http = new HttpClient())
                await new FontsApiClient(new ApiClientConfiguration { ApiUrl = _storage.Server.Url, ApiKey = AssetStorageStandIn.ApiKey }, http)
                    .CreateAsync(1, "DejaVuSans", "DejaVu Sans", "Book", new FileParameter(File.OpenRead(Font), "DejaVuSans.ttf"), "/fonts", "DejaVuSans.ttf");
            using (var container = CustomersCanvasInitialization.BuildContainer(new HttpConfiguration(), TestConfiguration.Create(
                ("AssetStorageFonts", true), ("AssetStorageTenantId", (int?)1), ("AssetStorageFontsPath", "/fonts"),
                ("MessageBusConfiguration", MessageBusConfiguration.FromAppSettings(new NameValueCollection())))))
            using (var scope = container.BeginLifetimeScope(b =>
            {
                // The storage address that the site reads from Web.config, then the editor's own font bindings over it.
                _storage.Register(b);
                foreach (var type in new[] { typeof(IAssetStorageService), typeof(IFontStorage), typeof(IFontService) })
                    Global.DefaultDependecies[type](b);
            }))
            using (var stream = await scope.Resolve<IFontService>().GetFontStreamByPostscriptNameAsync("DejaVuSans"))
                Assert.Equal(new FileInfo(Font).Length, stream.Length);
        }

        public void Dispose()
        {
            _storage.Dispose();
        }
    }
}
