using System;
using System.IO;
using Xunit;

namespace Dalrivex.GraphicsMill.Templates.Tests
{
    [Collection("FontServerAddress")]
    public class FontResolverTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "FontResolverTests-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(_folder))
                Directory.Delete(_folder, true);
        }

        [Fact]
        public void Find_AsksTheSourcesInOrderAndRegistersTheFontFound()
        {
            string fonts = Path.Combine(_folder, "fonts");
            Directory.CreateDirectory(fonts);
            File.Copy(Path.Combine(FontSourceTests.DejaVuFolder, "DejaVuSans.ttf"), Path.Combine(fonts, "DejaVuSans.ttf"));
            using (var server = new FontServer.FontServer(FontSourceTests.FreePort(), FontSourceTests.DejaVuFolder))
            {
                FontSourceSettings.FontServerAddress = server.BaseAddress;
                var resolver = new FontResolver(Path.Combine(_folder, "cache"));
                resolver.AddSource(new FileSystemSource(fonts));
                resolver.AddSource(new SquirrelFontSource());

                Assert.True(resolver.Find("DejaVuSans"));
                Assert.True(resolver.Find("DejaVuSerif-Bold"));
                Assert.True(resolver.FontRegistry.Contains("DejaVuSerif-Bold"));
                Assert.Equal(new[] { "DejaVuSans.ttf", "DejaVuSerif-Bold.ttf" }, Array.ConvertAll(Directory.GetFiles(Path.Combine(_folder, "cache")), Path.GetFileName));
                Assert.False(resolver.Find("NoSuchFont-Regular"));
            }
        }

        [Fact]
        public void Find_KeepsAnotherFontOfTheSameFileNameUnderANumberedName()
        {
            var resolver = new FontResolver(Path.Combine(_folder, "cache"));
            foreach (var face in new[] { "DejaVuSans", "DejaVuSerif" })
            {
                string fonts = Path.Combine(_folder, face);
                Directory.CreateDirectory(fonts);
                File.Copy(Path.Combine(FontSourceTests.DejaVuFolder, face + ".ttf"), Path.Combine(fonts, "Font.ttf"));
                resolver.AddSource(new FileSystemSource(fonts));
            }

            Assert.True(resolver.Find("DejaVuSans"));
            Assert.True(resolver.Find("DejaVuSerif"));

            string[] cached = Array.ConvertAll(Directory.GetFiles(Path.Combine(_folder, "cache")), Path.GetFileName);
            Array.Sort(cached, StringComparer.Ordinal);
            Assert.Equal(new[] { "Font.ttf", "Font_1.ttf" }, cached);
            Assert.True(resolver.FontRegistry.Contains("DejaVuSerif"));
        }
    }
}
