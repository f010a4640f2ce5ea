/*
 * Private image access by tenant and user: metadata, paged listing, file stream and rename. No
 * upload or delete is declared here.
 */
using System.IO;
using System.Threading.Tasks;
using Dalrivex.DesignAtoms.StorageServices.AssetStorage.Dto.Images;

namespace Dalrivex.DesignAtoms.StorageServices.AssetStorage.Interfaces
{
    public interface IPrivateImagesApiClient : IAssetStorageApiClient
    {
        Task<ImageDto> GetAsync(int tenantId, string userId, string id);

        Task<PagedOfImageDto> GetAllAsync(int tenantId, string userId, string path, bool includeSubfolders,
            int? take, int? skip, string search = null);

        Task<Stream> GetFileAsync(int tenantId, string userId, string id);

        /// <summary>
        /// Besides the ids, only a name can be passed, and it defaults to null.
        /// </summary>
        Task<ImageDto> UpdateAsync(int tenantId, string userId, string id, string name = null);
    }
}
