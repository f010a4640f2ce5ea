using System.Collections.Generic;
using System.IO;
using Dalrivex.DesignEditor.Code.Configuration;
using Dalrivex.DesignEditor.Code.Configuration.SourceConfig;
using Dalrivex.DesignEditor.Code.Serialization;
using Newtonsoft.Json;

namespace Dalrivex.DesignEditor.Code
{
    /// <summary>
    /// The asset sources' configuration (assetSourcesConfig.json): an object with the parameters
    /// of each source under its name. Without the file there is none.
    /// </summary>
    public class RemoteSourceConfigurationService : IRemoteSourceConfigurationService
    {
        private readonly ISpConfiguration _spConfiguration;

        public RemoteSourceConfigurationService(ISpConfiguration spConfiguration)
        {
            _spConfiguration = spConfiguration;
        }

        public string Get()
        {
            var path = _spConfiguration.AssetSourcesConfigPath;
            if (path == null || !File.Exists(path))
            {
                return null;
            }
            return CachedConfigReader.ReadConfig(path, "assetSourcesConfig");
        }

        /// <summary>
        /// The parsed configuration; a source whose parameters give no name is named by its key.
        /// </summary>
        public RemoteSourceConfiguration GetRemoteSourceConfiguration()
        {
            var json = Get();
            if (string.IsNullOrWhiteSpace(json))
            {
                return new RemoteSourceConfiguration();
            }

            var sources = JsonConvert.DeserializeObject<Dictionary<string, AssetSourceParams>>(json, new AssetSourceParamsConvertor());
            if (sources != null)
            {
                foreach (var source in sources)
                {
                    if (source.Value != null && string.IsNullOrEmpty(source.Value.Name))
                    {
                        source.Value.Name = source.Key;
                    }
                }
            }
            return new RemoteSourceConfiguration { AssetSourceParams = sources };
        }
    }
}
