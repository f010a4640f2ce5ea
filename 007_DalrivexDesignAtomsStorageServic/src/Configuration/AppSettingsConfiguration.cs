using System.Configuration;

namespace Dalrivex.DesignAtoms.StorageServices.Configuration
{
    /// <summary>
    /// Reads the asset storage and asset processor settings from the application's appSettings,
    /// under keys named as the properties. A missing or unreadable AssetStorageRetryCount gives
    /// 3 retries.
    /// </summary>
    public class AppSettingsConfiguration : IConfiguration
    {
        public int RetryCount => int.TryParse(ConfigurationManager.AppSettings["AssetStorageRetryCount"], out var retryCount) ? retryCount : 3;

        public string AssetStorageEndpoint => ConfigurationManager.AppSettings["AssetStorageEndpoint"];

        public string AssetStorageApiKey => ConfigurationManager.AppSettings["AssetStorageApiKey"];

        public string AssetProcessorEndpoint => ConfigurationManager.AppSettings["AssetProcessorEndpoint"];

        public string AssetProcessorApiKey => ConfigurationManager.AppSettings["AssetProcessorApiKey"];
    }
}
