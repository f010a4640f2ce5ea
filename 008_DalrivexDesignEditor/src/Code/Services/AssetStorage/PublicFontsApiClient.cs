/*
 * Adapts the generated fonts storage client to the editor's font DTOs in the same way as the other
 * public clients. Calls forward with the tenant id last, and results are mapped with the helper's
 * mapper. No status codes are intercepted here, so a missing font surfaces as a client exception
 * instead of null. Callers can get the status code from that exception through
 * GetExceptionStatusCode.
 */
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Dalrivex.AssetStorage;
using Dalrivex.DesignAtoms.StorageServices.AssetStorage.Dto.Fonts;
using FontDto = Dalrivex.DesignAtoms.StorageServices.AssetStorage.Dto.Fonts.FontDto;
using PagedOfFontDto = Dalrivex.DesignAtoms.StorageServices.AssetStorage.Dto.Fonts.PagedOfFontDto;
using Dalrivex.DesignAtoms.StorageServices.AssetStorage.Interfaces;
using Dalrivex.DesignAtoms.StorageServices.AssetStorage.Upload;
using Dalrivex.DesignAtoms.StorageServices.Configuration;
using AutoMapper;

namespace Dalrivex.DesignEditor.Code.Services.AssetStorage
{
    public class PublicFontsApiClient : IPublicFontsApiClient
    {
        private readonly IMapper _mapper;

        /// <summary>
        /// The field is typed as the interface, while the constructor always creates the concrete
        /// FontsApiClient.
        /// </summary>
        private readonly IFontsApiClient _assetStorageApiClient;

        public PublicFontsApiClient(IConfiguration config, HttpClient httpClient) {
            _mapper = AssetStorageHelper.InitMapper();
            _assetStorageApiClient = new FontsApiClient(AssetStorageHelper.GetStorageApiClientConfig(config), httpClient);
        }

        public int? GetExceptionStatusCode(System.Exception e) {
            return AssetStorageHelper.GetExceptionStatusCode(e);
        }

        /*   assets   */

        public async Task<FontDto> GetAsync(int tenantId, string id) {
            var result = await _assetStorageApiClient.GetAsync(id, tenantId).ConfigureAwait(false);
            return _mapper.Map<FontDto>(result);
        }

        public async Task<Stream> GetFileAsync(int tenantId, string id) {
            var result = await _assetStorageApiClient.GetFileAsync(id, null, tenantId).ConfigureAwait(false);
            // A null file response becomes a null stream.
            return result?.Stream;
        }

        /// <summary>
        /// Null take and skip leave paging to the storage service defaults.
        /// </summary>
        public async Task<PagedOfFontDto> GetAllAsync(int tenantId, string path, bool includeSubfolders, int? take = null, int? skip = null, string search = null) {
            // Skip precedes take in the client call, so the two are swapped relative to this
            // method's signature.
            var result =
                await _assetStorageApiClient.GetAllAsync(null, path, includeSubfolders, skip, take, null, search, null, tenantId).ConfigureAwait(false);
            return _mapper.Map<PagedOfFontDto>(result);
        }
    }
}
