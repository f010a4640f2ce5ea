using System;
using System.IO;
using System.Threading;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Xunit;

namespace Dalrivex.DesignAtoms.Tests
{
    public class ServicesFileCacheTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "filecache-" + Guid.NewGuid().ToString("N"));

        [Fact]
        public void CleanupEvictsCachedFilesButKeepsSourceFiles()
        {
            var configuration = new FileCacheConfiguration(new DefaultApplicationEnvironment())
            {
                RootPath = _root, MaxSize = 1000, CleanUpInterval = 1, MaxUtilizationThreshold = 90, UtilizationTarget = 50
            };
            using (var fileCache = new FileCache(configuration))
            {
                var sourceId = fileCache.AddFile("png", new MemoryStream(new byte[600]), isSource: true);
                var cachedId = fileCache.AddFile("png", new MemoryStream(new byte[600]));

                using (var stream = fileCache.GetReadStream(cachedId))
                    Assert.Equal(600, stream.Length);

                for (int i = 0; i < 50 && fileCache.FileExists(cachedId); i++)
                    Thread.Sleep(100);

                Assert.False(fileCache.FileExists(cachedId));
                Assert.True(fileCache.FileExists(sourceId));
                Assert.Null(fileCache.GetReadStream(cachedId));
            }
        }

        [Fact]
        public void ASpilledMemoryStreamClosedByItsWriterRemovesItsFile()
        {
            Directory.CreateDirectory(_root);
            var path = Path.Combine(_root, "spill.tmp");
            using (var writer = new StreamWriter(new LimitedMemoryStream(path, 4)))
            {
                writer.Write("0123456789");
                writer.Flush();
                writer.Write("x");
                writer.Flush();
                Assert.True(File.Exists(path));
            }

            Assert.False(File.Exists(path));
        }

        public void Dispose()
        {
            if (Directory.Exists(_root))
                Directory.Delete(_root, true);
        }
    }
}
