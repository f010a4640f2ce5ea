using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace Dalrivex.GraphicsMill.Templates.Tests
{
    [Collection("FontServerAddress")]
    public class FontSourceTests : IDisposable
    {
        internal const string DejaVuFolder = "/usr/share/fonts/truetype/dejavu";
        private readonly string _cache = Path.Combine(Path.GetTempPath(), "FontSourceTests-" + Guid.NewGuid().ToString("N"));

        public FontSourceTests()
        {
            Directory.CreateDirectory(_cache);
        }

        public void Dispose()
        {
            Directory.Delete(_cache, true);
        }

        internal static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Theory]
        [InlineData("squirrel", "DejaVuSerif-Bold.ttf")]
        [InlineData("google", "DejaVuSerif-bold.ttf")]
        public void GetFont_KeepsOnlyTheRequestedFaceOfTheDownloadedFamily(string source, string fileName)
        {
            using (var server = new FontServer.FontServer(FreePort(), DejaVuFolder))
            {
                FontSourceSettings.FontServerAddress = server.BaseAddress;
                IFontSource fontSource = source == "google" ? (IFontSource)new GoogleFontSource("key") : new SquirrelFontSource();

                string file = fontSource.GetFont("DejaVuSerif-Bold", _cache);

                Assert.Equal(Path.Combine(_cache, fileName), file);
                Assert.Equal(new[] { file }, Directory.GetFiles(_cache));
                Assert.Equal(string.Empty, fontSource.GetFont("NoSuchFont-Regular", _cache));
            }
        }

        [Fact]
        public void FileSystemSource_CopiesTheFontFromItsFolder()
        {
            string fonts = Path.Combine(_cache, "fonts");
            Directory.CreateDirectory(fonts);
            File.Copy(Path.Combine(DejaVuFolder, "DejaVuSans.ttf"), Path.Combine(fonts, "DejaVuSans.ttf"));
            IFontSource fontSource = new FileSystemSource(fonts);

            Assert.Equal(Path.Combine(_cache, "DejaVuSans.ttf"), fontSource.GetFont("DejaVuSans", _cache));
            Assert.Equal(string.Empty, fontSource.GetFont("DejaVuSerif", _cache));
        }
    }
}
