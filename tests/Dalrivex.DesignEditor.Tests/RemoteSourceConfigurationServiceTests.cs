using System.IO;
using Dalrivex.DesignEditor.Code;
using Dalrivex.DesignEditor.Code.Configuration.SourceConfig;
using Xunit;

namespace Dalrivex.DesignEditor.Tests
{
    public class RemoteSourceConfigurationServiceTests
    {
        [Fact]
        public void SourcesAreRemoteParametersNamedByTheirKey()
        {
            var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".json");
            File.WriteAllText(path, "{ \"Stock\": { \"requestParams\": { \"key\": \"1\" }, \"hiResSecret\": { \"httpHeader\": \"X-Secret\", \"secret\": \"s\" } } }");
            var configuration = TestConfiguration.Create(("AssetSourcesConfigPath", path));

            var sources = new RemoteSourceConfigurationService(configuration).GetRemoteSourceConfiguration().AssetSourceParams;

            var stock = Assert.IsType<RemoteSourceParams>(sources["Stock"]);
            Assert.Equal("Stock", stock.Name);
            Assert.Equal("s", stock.HiResSecret.Secret);
        }
    }
}
