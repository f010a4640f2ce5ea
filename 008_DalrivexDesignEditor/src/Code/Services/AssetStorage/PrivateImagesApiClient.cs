/*
 * Wraps a remote storage client and a remote processor client for private images, built over one
 * shared HttpClient, and maps their replies into the editor's image DTOs with AutoMapper. Get,
 * listing and file download go to storage, while UpdateAsync goes to the processor and sends no
 * file. No method here catches exceptions, so a missing image throws. Callers can pass a thrown
 * exception to GetExceptionStatusCode to read its status.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using Dalrivex.DesignAtoms.StorageServices.AssetStorage.Dto.Images;
using Dalrivex.DesignAtoms.StorageServices.AssetStorage.Interfaces;
using Dalrivex.DesignAtoms.StorageServices.Configuration;

namespace Dalrivex.DesignEditor.Code.Services.AssetStorage
{
    public class PrivateImagesApiClient : IPrivateImagesApiClient
    {
        private readonly IMapper _mapper;
        private readonly Dalrivex.AssetProcessor.IPrivateImageProcessorApiClient _assetProcessorApiClient;
        private readonly Dalrivex.AssetStorage.IPrivateImagesApiClient _assetStorageApiClient;

        /// <summary>
        /// The two clients share the HttpClient but get separate settings from AssetStorageHelper,
        /// and each instance builds its own mapper.
        /// </summary>
        public PrivateImagesApiClient(IConfiguration config, HttpClient httpClient)
        {
            _mapper = AssetStorageHelper.InitMapper();
            _assetProcessorApiClient = new Dalrivex.AssetProcessor.PrivateImageProcessorApiClient(AssetStorageHelper.GetProcessorApiClientConfig(config), httpClient);
            _assetStorageApiClient = new Dalrivex.AssetStorage.PrivateImagesApiClient(AssetStorageHelper.GetStorageApiClientConfig(config), httpClient);
        }

        public int? GetExceptionStatusCode(Exception e)
        {
            return AssetStorageHelper.GetExceptionStatusCode(e);
        }

        public async Task<ImageDto> GetAsync(int tenantId, string userId, string id)
        {
            // Unlike the designs wrapper, a 404 here is not turned into null and reaches the
            // caller as an exception.
            var imageDto = await _assetStorageApiClient.GetAsync(id, tenantId, userId).ConfigureAwait(false);

            return _mapper.Map<Dalrivex.DesignAtoms.StorageServices.AssetStorage.Dto.Images.ImageDto>(imageDto);
        }

        /// <summary>
        /// Skip precedes take in the remote call.
        /// </summary>
        public async Task<PagedOfImageDto> GetAllAsync(int tenantId, string userId, string path, bool includeSubfolders, int? take, int? skip, string search = null)
        {
            // Unlike the designs listing call, this takes no two leading nulls; the later nulls
            // fill options this wrapper doesn't expose, and CancellationToken.None means the call
            // can't be cancelled.
            var imagesDto = await _assetStorageApiClient.GetAllAsync(path, includeSubfolders, skip, take, null, search, null, tenantId, userId, CancellationToken.None).ConfigureAwait(false);

            return _mapper.Map<Dalrivex.DesignAtoms.StorageServices.AssetStorage.Dto.Images.PagedOfImageDto>(imagesDto);
        }

        public async Task<Stream> GetFileAsync(int tenantId, string userId, string id)
        {
            var fileResponse = await _assetStorageApiClient.GetFileAsync(id, tenantId: tenantId, userId: userId).ConfigureAwait(false);

            // If the response object is null, null is returned instead of throwing.
            return fileResponse?.Stream;
        }

        public async Task<ImageDto> UpdateAsync(int tenantId, string userId, string id, string name = null)
        {
            // Only the name is sent, and it defaults to null, so this method can't replace image
            // content.
            var imageDto = await _assetProcessorApiClient.UpdateAsync(id, tenantId, userId, name).ConfigureAwait(false);

            return _mapper.Map<Dalrivex.DesignAtoms.StorageServices.AssetStorage.Dto.Images.ImageDto>(imageDto);
        }
    }
}
