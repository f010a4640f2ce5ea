using System;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Threading.Tasks;
using System.Web.Http;
using Autofac;
using Autofac.Core.Lifetime;
using Dalrivex.DesignAtoms;
using Dalrivex.DesignAtoms.Controllers;
using Dalrivex.DesignAtoms.Services;
using Dalrivex.DesignAtoms.Services.Fonts;
using Dalrivex.DesignEditor.Code.Configuration.MessageBus;
using Dalrivex.DesignEditor.Code.Controllers;
using Xunit;

namespace Dalrivex.DesignEditor.Tests
{
    /// <summary>
    /// Viewer fonts and renderings of a missing state, from the start class's container in a
    /// request scope, with the user data and fonts in a temp folder.
    /// </summary>
    public sealed class ViewerFontsAndUnknownStateTests : IDisposable
    {
        private const string Font = "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf";
        private readonly string _root = Path.Combine(Path.GetTempPath(), "viewer-" + Guid.NewGuid().ToString("N"));
        private readonly IContainer _container;

        public ViewerFontsAndUnknownStateTests()
        {
            _container = CustomersCanvasInitialization.BuildContainer(new HttpConfiguration(), TestConfiguration.Create(
                ("UserDataFolderPath", _root), ("MasterUserId", "master"),
                ("MessageBusConfiguration", MessageBusConfiguration.FromAppSettings(new NameValueCollection()))));
        }

        [Fact]
        public async Task TheViewerGivesAKnownFontGZippedAndAnUnknownOneAsNotFound()
        {
            Directory.CreateDirectory(Path.Combine(_root, "Fonts"));
            File.Copy(Font, Path.Combine(_root, "Fonts", "DejaVuSans.ttf"));
            using (var scope = _container.BeginLifetimeScope(MatchingScopeLifetimeTags.RequestLifetimeScopeTag, b =>
            {
                b.RegisterInstance<IFontStorage>(new LocalFontStorage(Path.Combine(_root, "Fonts")));
                Global.DefaultDependecies[typeof(IFontService)](b);
            }))
            {
                var viewer = scope.Resolve<ViewerController>();
                var font = new MemoryStream();
                using (var gzip = new GZipStream(await (await viewer.Fonts("DejaVuSans")).Content.ReadAsStreamAsync(), CompressionMode.Decompress))
                    gzip.CopyTo(font);

                Assert.Equal(File.ReadAllBytes(Font), font.ToArray());
                Assert.Equal(HttpStatusCode.NotFound, (await viewer.Fonts("NoSuchFont")).StatusCode);
            }
        }

        [Fact]
        public async Task ProofAndHiResOutputOfAMissingStateAreNotFound()
        {
            using (var scope = _container.BeginLifetimeScope(MatchingScopeLifetimeTags.RequestLifetimeScopeTag))
            {
                var rendering = scope.Resolve<RenderingController>();

                Assert.Equal(HttpStatusCode.NotFound, (await rendering.GetProofImage("u1", "missing", "0_0.png")).StatusCode);
                Assert.Equal(HttpStatusCode.NotFound, (await rendering.GetHiResOutput("u1", "missing", "0_0.pdf")).StatusCode);
            }
        }

        public void Dispose()
        {
            _container.Dispose();
            if (Directory.Exists(_root))
                Directory.Delete(_root, true);
        }
    }
}
