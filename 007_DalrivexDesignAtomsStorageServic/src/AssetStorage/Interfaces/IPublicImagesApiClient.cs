/*
 * A tenant's public images: metadata, paged listing, file stream, folder content, and renaming
 * through UpdateAsync. No call takes a user id.
 */
using System.IO;
using System.Threading.Tasks;
using Dalrivex.DesignAtoms.StorageServices.AssetStorage.Dto.Images;

namespace Dalrivex.DesignAtoms.StorageServices.AssetStorage.Interfaces
{
    public interface IPublicImagesApiClient : IAssetStorageApiClient
    {
        Task<ImageDto> GetAsync(int tenantId, string id);

        /// <summary>
        /// take comes before skip here, the reverse of the order in
        /// IImageAssetStorageService.GetPublicImages.
        /// </summary>
        Task<PagedOfImageDto> GetAllAsync(int tenantId, string path, bool includeSubfolders,
            int? take = null, int? skip = null, string search = null);
        Task<Stream> GetFileAsync(int tenantId, string id);

        Task<FolderContentOfImageDto> GetFolderAsync(int tenantId, string fullPath);

        Task<ImageDto> UpdateAsync(int tenantId, string id, string name = null);
    }
}
