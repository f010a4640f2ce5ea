/*
 * Fetches images from URLs into a cache. It derives a cache name per URL, checks existence by Uri
 * or string, and downloads one image or many. It can also validate a cached copy against a storage
 * id and read web image metadata.
 */
namespace Dalrivex.DesignAtoms.Services.RemoteImageLoader
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    public interface IRemoteImageLoader
    {
        string GetImageUrlCacheName(Uri url);

        Task<bool> IsExistsAsync(Uri url);

        Task<bool> IsExistsAsync(string url);

        Task<string> DownloadImageToCacheAsync(Uri uri);

        /// <summary>
        /// Synchronous counterpart of DownloadImageToCacheAsync, with the same string result.
        /// </summary>
        string DownloadImageToCache(Uri uri);

        Task DownloadImagesToCacheAsync(IEnumerable<string> urls);

        Task<bool> ValidateCachedImageAsync(Uri uri, string storageId);

        Task<WebImageMetadata> GetImageMetadataAsync(Uri uri);
    }
}
