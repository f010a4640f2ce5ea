using System;
using System.IO;
using System.IO.Compression;
using Dalrivex.DesignAtoms.Common.Caching;
using Dalrivex.DesignAtoms.Convert;
using Dalrivex.DesignAtoms.Convert.TemplateStorage;
using Xunit;

namespace Dalrivex.DesignAtoms.Tests
{
    public class ImportTemplateStorageTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "import-storage-" + Guid.NewGuid().ToString("N"));
        private readonly MemoryCachingService _caching = new MemoryCachingService();

        public ImportTemplateStorageTests()
        {
            Directory.CreateDirectory(Path.Combine(_root, "designs"));
            Directory.CreateDirectory(Path.Combine(_root, "mockups"));
            File.WriteAllText(Path.Combine(_root, "designs", "card.idml"), "idml");
            File.WriteAllText(Path.Combine(_root, "mockups", "card.png"), "png");
        }

        private LocalTemplateStorage CreateStorage() => new LocalTemplateStorage(
            Path.Combine(_root, "designs"), Path.Combine(_root, "mockups"), Path.Combine(_root, "sources"), _caching);

        [Fact]
        public void DesignAndMockupAreFoundByNameInTheirOwnFolders()
        {
            var storage = CreateStorage();

            using (var reader = new StreamReader(storage.GetStream(TemplateImageType.Design, "card")))
            {
                Assert.Equal("idml", reader.ReadToEnd());
            }

            Assert.True(storage.IsExists(TemplateImageType.Mockup, "card"));
            Assert.Equal(3, storage.GetMetadata(TemplateImageType.Mockup, "card").FileSize);
        }

        [Fact]
        public void MissingSourceIsReportedWithItsNameAndType()
        {
            var storage = CreateStorage();

            Assert.False(storage.IsExists(TemplateImageType.Source, "card"));
            var error = Assert.Throws<TemplateImageNotFoundException>(() => storage.GetStream(TemplateImageType.Source, "card"));
            Assert.Equal("card", error.Name);
            Assert.Equal(TemplateImageType.Source, error.Type);
        }

        [Fact]
        public void TemplateConfigSitsBesideTheDesignWithoutItsPackageExtension()
        {
            Assert.Equal(Path.Combine("a", "card.json"), new MultipageTemplate { Filename = Path.Combine("a", "card.IDML") }.ConfigFileName);
            Assert.Equal(Path.Combine("a", "card.pdf.json"), new MultipageTemplate { Filename = Path.Combine("a", "card.pdf") }.ConfigFileName);
        }

        [Fact]
        public void StreamStorageTakesAStreamThatCannotSeek()
        {
            var packed = new MemoryStream();
            using (var zip = new GZipStream(packed, CompressionMode.Compress, true))
            {
                zip.Write(new byte[] { 1, 2, 3 }, 0, 3);
            }
            packed.Position = 0;

            var storage = new StreamTemplateStorage("card", new GZipStream(packed, CompressionMode.Decompress));

            Assert.Equal(3, storage.GetMetadata(TemplateImageType.Design, "card").FileSize);
            Assert.Equal(3, storage.GetStream(TemplateImageType.Design, "card").Length);
        }

        public void Dispose()
        {
            _caching.Dispose();
            Directory.Delete(_root, true);
        }
    }
}
