using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using Autofac;
using Autofac.Core.Lifetime;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Serialization;
using Dalrivex.DesignAtoms.StorageServices.AssetStorage.Interfaces;
using Dalrivex.DesignEditor.Code.Configuration.MessageBus;
using Dalrivex.DesignEditor.Code.Controllers;
using Dalrivex.DesignEditor.Code.StateManagement;
using Dalrivex.DesignEditor.Code.StateManagement.Operation;
using Dalrivex.DesignEditor.ServiceFactory;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Dalrivex.DesignEditor.Tests
{
    /// <summary>
    /// States in asset-storage mode, over the asset-storage stand-in.
    /// </summary>
    public sealed class AssetStorageStateNameTests : IDisposable
    {
        private readonly AssetStorageStandIn _storage = new AssetStorageStandIn();
        private readonly Func<JsonSerializerSettings> _jsonDefaults = JsonConvert.DefaultSettings;

        [Theory]
        [InlineData("a.png", "/", "a.png")]
        [InlineData("img/a.png", "/img", "a.png")]
        [InlineData(@"\img\a.png", "/img", "a.png")]
        public void APathGivesItsFolderAndName(string path, string folder, string name)
        {
            Assert.Equal(folder, PathUtils.GetFolder(path, '/'));
            Assert.Equal(name, PathUtils.GetName(path));
        }

        [Fact]
        public async Task AStateSavedIsListedUnderItsNameInTheRootFolder()
        {
            var file = new MemoryStream();
            using (var container = CustomersCanvasInitialization.BuildContainer(new HttpConfiguration(), TestConfiguration.Create(
                ("AssetStorageStates", true), ("AssetStorageTenantId", (int?)1), ("MasterUserId", "master"),
                ("MessageBusConfiguration", MessageBusConfiguration.FromAppSettings(new NameValueCollection())))))
            using (var scope = container.BeginLifetimeScope(MatchingScopeLifetimeTags.RequestLifetimeScopeTag, b =>
            {
                // The storage address that the site reads from Web.config, then the editor's state bindings over it.
                _storage.Register(b);
                foreach (var type in new[] { typeof(IAssetStorageService), typeof(IStateStorageFactory), typeof(IStateOperationFactory), typeof(IStatesService) })
                    Global.DefaultDependecies[type](b);
            }))
            {
                JsonConvert.DefaultSettings = () => DefaultJsonSettings.Get(container.Resolve<DesignAtoms.Configuration.IConfiguration>());
                scope.Resolve<IStateFileSerializer>().Serialize(new State(new Product()), file);
                var states = scope.Resolve<StatesController>();
                states.Request = new HttpRequestMessage { Content = new MultipartFormDataContent { { new ByteArrayContent(file.ToArray()), "file", "card1.st" } } };
                Assert.Equal(HttpStatusCode.OK, (await states.PostState("u1", "card1")).StatusCode);
            }

            using (var http = new HttpClient())
            {
                http.DefaultRequestHeaders.Add("X-API-Key", AssetStorageStandIn.ApiKey);
                var listed = JObject.Parse(await http.GetStringAsync(_storage.Server.Url + "api/storage/v1/private-designs?tenantId=1&userId=u1&path=/"));
                var design = Assert.Single(listed["items"]);
                Assert.Equal("card1", (string)design["name"]);
                Assert.Null((string)design["folderId"]);
            }
        }

        [Fact]
        public async Task AStateIsReportedToExistAfterItsSaveAndNotAfterItsDelete()
        {
            using (var container = CustomersCanvasInitialization.BuildContainer(new HttpConfiguration(), TestConfiguration.Create(
                ("AssetStorageStates", true), ("AssetStorageTenantId", (int?)1), ("MasterUserId", "master"),
                ("MessageBusConfiguration", MessageBusConfiguration.FromAppSettings(new NameValueCollection())))))
            using (var scope = container.BeginLifetimeScope(MatchingScopeLifetimeTags.RequestLifetimeScopeTag, b =>
            {
                _storage.Register(b);
                foreach (var type in new[] { typeof(IAssetStorageService), typeof(IStateStorageFactory) })
                    Global.DefaultDependecies[type](b);
            }))
            {
                var storage = scope.Resolve<IStateStorageFactory>().CreateUserStorage("u1");
                var existed = storage.StateExists("card2");
                await storage.SaveStateAsync(new MemoryStream(new byte[] { 1, 2, 3 }), "card2", false);
                var saved = storage.StateExists("card2");
                storage.DeleteState("card2");

                Assert.Equal((false, true, false), (existed, saved, storage.StateExists("card2")));
            }
        }

        public void Dispose()
        {
            JsonConvert.DefaultSettings = _jsonDefaults;
            _storage.Dispose();
        }
    }
}
