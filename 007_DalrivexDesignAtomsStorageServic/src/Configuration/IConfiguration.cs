/*
 * A retry count, plus an endpoint and API key for Asset Storage and for Asset Processor, all
 * read-only.
 */
namespace Dalrivex.DesignAtoms.StorageServices.Configuration
{
    public interface IConfiguration
    {
        int RetryCount { get; }

        string AssetStorageEndpoint { get; }
        string AssetStorageApiKey { get; }

        string AssetProcessorEndpoint { get; }
        string AssetProcessorApiKey { get; }
    }
}
