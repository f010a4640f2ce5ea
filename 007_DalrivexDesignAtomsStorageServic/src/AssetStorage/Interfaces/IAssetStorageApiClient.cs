using System;

namespace Dalrivex.DesignAtoms.StorageServices.AssetStorage.Interfaces
{
    /// <summary>
    /// Base for every asset storage client, so callers can map a failed request to an HTTP status.
    /// A null result means no status code could be found.
    /// </summary>
    public interface IAssetStorageApiClient
    {
        /// <summary>
        /// Retrieves the http response status code from the exception.
        /// </summary>
        /// <returns></returns>
        int? GetExceptionStatusCode(Exception e);
    }
}
