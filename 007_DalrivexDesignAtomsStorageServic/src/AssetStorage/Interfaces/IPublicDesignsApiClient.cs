/*
 * Read-only access to a tenant's public designs: metadata by id, a paged listing, the file stream
 * and folder content. No call takes a user id.
 */
using System.IO;
using System.Threading.Tasks;
using Dalrivex.DesignAtoms.StorageServices.AssetStorage.Dto.Designs;

namespace Dalrivex.DesignAtoms.StorageServices.AssetStorage.Interfaces
{
    public interface IPublicDesignsApiClient : IAssetStorageApiClient
    {
        Task<DesignDto> GetAsync(int tenantId, string id);

        Task<PagedOfDesignDto> GetAllAsync(int tenantId, string path, bool includeSubfolders,
            int? take, int? skip, string search = null);
        Task<Stream> GetFileAsync(int tenantId, string id);

        Task<FolderContentOfDesignDto> GetFolderAsync(int tenantId, string fullPath);
    }
}
