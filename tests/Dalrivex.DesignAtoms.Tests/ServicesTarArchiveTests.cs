using System.IO;
using System.Linq;
using System.Text;
using Dalrivex.DesignAtoms.Storage;
using Xunit;
using TarArchive = Dalrivex.DesignAtoms.Storage.TarArchive.TarArchive;

namespace Dalrivex.DesignAtoms.Tests
{
    public class ServicesTarArchiveTests
    {
        [Fact]
        public void FilesWrittenToAnArchiveAreReadBackByName()
        {
            var longName = "CustomData/" + new string('x', 120);
            var stream = new MemoryStream();
            using (var archive = new TarArchive(stream, TarArchive.Mode.Create))
            {
                archive.AddFileWithId("product.json", new MemoryStream(Encoding.UTF8.GetBytes("{}")));
                archive.WriteToStream("icc_profiles\\Rgb.icm", s => s.Write(new byte[700], 0, 700));
                archive.AddFileWithId(longName, new MemoryStream(Encoding.UTF8.GetBytes("data")));
            }

            stream.Position = 0;
            using (var archive = BaseArchive.CreateArchive(stream))
            {
                Assert.Equal(new[] { "product.json", "icc_profiles/Rgb.icm", longName }, archive.GetFileList().ToArray());
                Assert.Equal(700, archive.GetReadStream("icc_profiles/Rgb.icm").Length);
                Assert.Equal("data", new StreamReader(archive.GetReadStream(longName)).ReadToEnd());
                Assert.Null(archive.GetReadStream("missing.json"));
            }
        }
    }
}
