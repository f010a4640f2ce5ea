/*
 * Wraps two generated clients that share one HttpClient: the storage client serves reads and the
 * image processor client performs updates. Every result is mapped into the editor's image DTOs.
 * GetAsync returns null on a storage 404, while the list, file and folder calls let client
 * exceptions propagate. An update comes back as the same ImageDto shape as a read, so callers can
 * treat the two results alike.
 */
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Dalrivex.AssetProcessor;
using Dalrivex.AssetStorage;
using Dalrivex.DesignAtoms.StorageServices.AssetStorage.Dto.Images;
using ImageDto = Dalrivex.DesignAtoms.StorageServices.AssetStorage.Dto.Images.ImageDto;
using PagedOfImageDto = Dalrivex.DesignAtoms.StorageServices.AssetStorage.Dto.Images.PagedOfImageDto;
using FolderContentOfImageDto = Dalrivex.DesignAtoms.StorageServices.AssetStorage.Dto.Images.FolderContentOfImageDto;
using Dalrivex.DesignAtoms.StorageServices.AssetStorage.Interfaces;
using Dalrivex.DesignAtoms.StorageServices.Configuration;
using AutoMapper;

namespace Dalrivex.DesignEditor.Code.Services.AssetStorage
{
    public class PublicImagesApiClient : IPublicImagesApiClient
    {
        private readonly IMapper _mapper;

        private readonly IImageProcessorApiClient _assetProcessorApiClient;

        private readonly IImagesApiClient        _assetStorageApiClient;

        public PublicImagesApiClient(IConfiguration config, HttpClient httpClient) {
            _mapper = AssetStorageHelper.InitMapper();
            // The processor and storage clients get separate configurations from the helper but
            // send their requests through the same HttpClient.
            _assetProcessorApiClient = new ImageProcessorApiClient(AssetStorageHelper.GetProcessorApiClientConfig(config), httpClient);
            _assetStorageApiClient = new ImagesApiClient(AssetStorageHelper.GetStorageApiClientConfig(config), httpClient);
        }

        public int? GetExceptionStatusCode(System.Exception e) {
            return AssetStorageHelper.GetExceptionStatusCode(e);
        }

        /*   assets   */
        public async Task<ImageDto> GetAsync(int tenantId, string id) {
            try {
                var result = await _assetStorageApiClient.GetAsync(id, tenantId).ConfigureAwait(false);
                return _mapper.Map<ImageDto>(result);
            } catch (ApiClientException<ProblemDetails> e) {
                // A 404 in the ProblemDetails body means the image does not exist, so null is
                // returned.
                if (e.Result.Status == 404) return null;
                throw;
            } catch (Dalrivex.AssetStorage.ApiClientException e) {
                if (e.StatusCode == 404) return null;
                throw;
            }
        }

        public async Task<PagedOfImageDto> GetAllAsync(int tenantId, string path, bool includeSubfolders, int? take = null, int? skip = null, string search = null) {
            var result = await
                _assetStorageApiClient.GetAllAsync(path, includeSubfolders, skip, take, null, search, null,tenantId).ConfigureAwait(false);
            return _mapper.Map<PagedOfImageDto>(result);
        }

        public async Task<Stream> GetFileAsync(int tenantId, string id) {
            var result = await _assetStorageApiClient.GetFileAsync(id, null, tenantId).ConfigureAwait(false);
            return result?.Stream;
        }

        public async Task<FolderContentOfImageDto> GetFolderAsync(int tenantId, string fullPath) {
            var result = await _assetStorageApiClient.GetFolderAsync(fullPath, tenantId).ConfigureAwait(false);
            return _mapper.Map<FolderContentOfImageDto>(result);
        }

        public async Task<ImageDto> UpdateAsync(int tenantId, string id, string name = null) {
            // Renaming goes through the processor client instead of storage. When name is omitted,
            // null is forwarded unchanged.
            var result = await _assetProcessorApiClient.UpdateAsync(id, tenantId, name).ConfigureAwait(false);
            return _mapper.Map<ImageDto>(result);
        }
    }
}
