using System;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using Autofac;
using Autofac.Core.Lifetime;
using Dalrivex.DesignAtoms.Canvas.Collection;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Serialization;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.DesignEditor.Code.Configuration.MessageBus;
using Dalrivex.DesignEditor.Code.Controllers;
using Dalrivex.DesignEditor.Code.Model;
using Newtonsoft.Json;
using Xunit;

namespace Dalrivex.DesignEditor.Tests
{
    /// <summary>
    /// The states API from the start class's container, called in a request scope, with the user
    /// data in a temp folder and the JSON defaults that Web API registration sets (its routes are
    /// process-wide, so it is not run twice).
    /// </summary>
    public class StatesApiTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "states-" + Guid.NewGuid().ToString("N"));
        private readonly Func<JsonSerializerSettings> _jsonDefaults = JsonConvert.DefaultSettings;

        [Fact]
        public async Task AStateWithTextAndImageIsSavedAndReadBack()
        {
            var container = CustomersCanvasInitialization.BuildContainer(new HttpConfiguration(), TestConfiguration.Create(
                ("UserDataFolderPath", _root), ("MasterUserId", "master"),
                ("MessageBusConfiguration", MessageBusConfiguration.FromAppSettings(new NameValueCollection()))));
            JsonConvert.DefaultSettings = () => DefaultJsonSettings.Get(container.Resolve<DesignAtoms.Configuration.IConfiguration>());
            string imageId;
            using (var bitmap = new Bitmap(4, 4))
            using (var png = new MemoryStream())
            {
                bitmap.Save(png, System.Drawing.Imaging.ImageFormat.Png);
                png.Position = 0;
                imageId = container.Resolve<IFileCache>().AddFile("png", png, true);
            }
            var surface = new Surface(100, 100);
            surface.Containers.Add(new SurfaceContainer(new BaseItem[] { new PlainTextItem("Hello"), new ImageItem(imageId) }));
            var file = new MemoryStream();
            container.Resolve<IStateFileSerializer>().Serialize(new SpState(new Product(null, "card", new Collection<Surface> { surface })), file);

            using (container)
            using (var scope = container.BeginLifetimeScope(MatchingScopeLifetimeTags.RequestLifetimeScopeTag))
            {
                var states = scope.Resolve<StatesController>();
                states.Request = new HttpRequestMessage { Content = new MultipartFormDataContent { { new ByteArrayContent(file.ToArray()), "file", "s1.st" } } };
                Assert.Equal(HttpStatusCode.OK, (await states.PostState("u1", "s1")).StatusCode);

                var model = await (await states.GetModel("u1", "s1")).Content.ReadAsStringAsync();
                Assert.Contains("\"Hello\"", model);
                Assert.Contains(imageId, model);
            }
        }

        public void Dispose()
        {
            JsonConvert.DefaultSettings = _jsonDefaults;
            if (Directory.Exists(_root))
                Directory.Delete(_root, true);
        }
    }
}
