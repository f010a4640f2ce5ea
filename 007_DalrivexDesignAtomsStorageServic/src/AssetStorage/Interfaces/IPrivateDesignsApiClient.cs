/*
 * Private design operations in Asset Storage, where every call takes the tenant id followed by the
 * owning user id. It extends IAssetStorageApiClient, so a caller can turn a failed call's
 * exception into an HTTP status code, or null.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Dalrivex.DesignAtoms.StorageServices.AssetStorage.Dto.Designs;

namespace Dalrivex.DesignAtoms.StorageServices.AssetStorage.Interfaces
{
    public interface IPrivateDesignsApiClient : IAssetStorageApiClient
    {
        Task<DesignDto> GetAsync(int tenantId, string userId, string id);
        /// <summary>
        /// The order is take then skip, the reverse of the skip-then-take order in the image
        /// service methods.
        /// </summary>
        Task<PagedOfDesignDto> GetAllAsync(int tenantId, string userId, string path, bool includeSubfolders,
            int? take, int? skip, string search = null);
        Task<FolderContentOfDesignDto> GetFolderAsync(int tenantId, string userId, string fullPath);

        Task<Stream> GetFileAsync(int tenantId, string userId, string id);

        Task<DesignDto> ImportAsync(int tenantId, string userId, string id, Stream file, string path, string name,
            Dictionary<string, object> customFields = null);

        Task<DesignDto> UpdateAsync(int tenantId, string userId, string id, Stream file, string name);

        Task<DesignDto> DeleteAsync(int tenantId, string userId, string id);
    }
}
