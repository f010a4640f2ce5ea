using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace Dalrivex.GraphicsMill.Templates.Tests
{
    public class FontResolverTests : IDisposable
    {
        private const string DejaVuFolder = "/usr/share/fonts/truetype/dejavu";
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "FontResolverTests-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(_folder))
                Directory.Delete(_folder, true);
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Theory]
        [InlineData("squirrel")]
        [InlineData("google")]
        public void Find_DownloadsTheFontFromTheFontServer(string source)
        {
            using (var server = new FontServer.FontServer(FreePort(), DejaVuFolder))
            {
                FontSourceSettings.FontServerAddress = server.BaseAddress;
                var resolver = new FontResolver(Path.Combine(_folder, "cache"));
                resolver.AddSource(source == "google" ? (IFontSource)new GoogleFontSource("key") : new SquirrelFontSource());

                Assert.True(resolver.Find("DejaVuSerif-Bold"));
                Assert.True(File.Exists(Path.Combine(_folder, "cache", source == "google" ? "DejaVuSerif-bold.ttf" : "DejaVuSerif-Bold.ttf")));
                Assert.False(resolver.Find("NoSuchFont-Regular"));
            }
        }

        [Fact]
        public void Find_TakesTheFontFromTheFileSystemSource()
        {
            string fonts = Path.Combine(_folder, "fonts");
            Directory.CreateDirectory(fonts);
            File.Copy(Path.Combine(DejaVuFolder, "DejaVuSans.ttf"), Path.Combine(fonts, "DejaVuSans.ttf"));
            File.WriteAllText(Path.Combine(fonts, "broken.ttf"), "not a font");
            var resolver = new FontResolver(Path.Combine(_folder, "cache"));
            resolver.AddSource(new FileSystemSource(fonts));

            Assert.True(resolver.Find("DejaVuSans"));
            Assert.True(File.Exists(Path.Combine(_folder, "cache", "DejaVuSans.ttf")));
            Assert.False(resolver.Find("DejaVuSerif"));
        }
    }
}
