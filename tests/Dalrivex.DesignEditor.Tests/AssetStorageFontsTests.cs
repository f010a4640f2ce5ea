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
using Editor = Dalrivex.DesignEditor.Code.Services.AssetStorage;
using StorageConfiguration = Dalrivex.DesignAtoms.StorageServices.Configuration.IConfiguration;
using Xunit;

namespace Dalrivex.DesignEditor.Tests
{
    /// <summary>
    /// The editor's fonts and asset lists in asset-storage mode, over the asset-storage stand-in.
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

        [Fact]
        public async Task ListsWithSubfoldersReachAssetsInASubfolder()
        {
            var remote = new ApiClientConfiguration { ApiUrl = _storage.Server.Url, ApiKey = AssetStorageStandIn.ApiKey };
            FileParameter OneByte() => new FileParameter(new MemoryStream(new byte[] { 1 }), "a.bin");
            var builder = new ContainerBuilder();
            _storage.Register(builder);
            using (var container = builder.Build())
            using (var http = new HttpClient())
            {
                await new FontsApiClient(remote, http).CreateAsync(1, "A", "A", "Book", OneByte(), "/top/sub", "a.ttf");
                await new ImagesApiClient(remote, http).CreateAsync(1, file: OneByte(), path: "/top/sub", name: "a.png");
                await new DesignsApiClient(remote, http).CreateAsync(1, file: OneByte(), path: "/top/sub", name: "a.st");
                await new PrivateImagesApiClient(remote, http).CreateAsync(1, "u1", file: OneByte(), path: "/top/sub", name: "a.png");
                await new PrivateDesignsApiClient(remote, http).CreateAsync(1, "u1", file: OneByte(), path: "/top/sub", name: "a.st");
                var config = container.Resolve<StorageConfiguration>();

                Assert.Equal(new[] { 1, 1, 1, 1, 1 }, new[]
                {
                    (await new Editor.PublicFontsApiClient(config, http).GetAllAsync(1, "/top", true)).Total,
                    (await new Editor.PublicImagesApiClient(config, http).GetAllAsync(1, "/top", true)).Total,
                    (await new Editor.PublicDesignsApiClient(config, http).GetAllAsync(1, "/top", true, null, null)).Total,
                    (await new Editor.PrivateImagesApiClient(config, http).GetAllAsync(1, "u1", "/top", true, null, null)).Total,
                    (await new Editor.PrivateDesignsApiClient(config, http).GetAllAsync(1, "u1", "/top", true, null, null)).Total,
                });
            }
        }

        public void Dispose()
        {
            _storage.Dispose();
        }
    }
}
