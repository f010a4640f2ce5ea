/*
 * Read-only access to a tenant's public fonts: metadata by id, the file stream, and a paged
 * listing where take, skip and search are optional.
 */
using System.IO;
using System.Threading.Tasks;
using Dalrivex.DesignAtoms.StorageServices.AssetStorage.Dto.Fonts;

namespace Dalrivex.DesignAtoms.StorageServices.AssetStorage.Interfaces
{
    public interface IPublicFontsApiClient : IAssetStorageApiClient
    {
        Task<FontDto> GetAsync(int tenantId, string id);

        Task<Stream> GetFileAsync(int tenantId, string id);

        Task<PagedOfFontDto> GetAllAsync(int tenantId, string path, bool includeSubfolders,
            int? take = null,
            int? skip = null, string search = null);
    }
}
