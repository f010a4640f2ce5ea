/*
 * Adapts the generated designs storage client to the editor's design DTOs. Each call forwards to
 * DesignsApiClient with the tenant id as the last argument, and the result is converted with a
 * mapper built by AssetStorageHelper. GetAsync and GetAllAsync turn a storage 404 into a null
 * result and rethrow any other status. GetFileAsync and GetFolderAsync have no such handling, so
 * their client exceptions reach the caller, who can read the status through
 * GetExceptionStatusCode.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Dalrivex.AssetStorage;
using Dalrivex.DesignAtoms.StorageServices.AssetStorage.Dto.Designs;
using DesignDto = Dalrivex.DesignAtoms.StorageServices.AssetStorage.Dto.Designs.DesignDto;
using PagedOfDesignDto = Dalrivex.DesignAtoms.StorageServices.AssetStorage.Dto.Designs.PagedOfDesignDto;
using FolderContentOfDesignDto = Dalrivex.DesignAtoms.StorageServices.AssetStorage.Dto.Designs.FolderContentOfDesignDto;
using Dalrivex.DesignAtoms.StorageServices.AssetStorage.Interfaces;
using Dalrivex.DesignAtoms.StorageServices.Configuration;
using AutoMapper;

namespace Dalrivex.DesignEditor.Code.Services.AssetStorage
{
    public class PublicDesignsApiClient : IPublicDesignsApiClient
    {
        private readonly IMapper _mapper;

        private readonly DesignsApiClient _assetStorageApiClient;

        /// <summary>
        /// Each instance builds its own mapper and storage client, and the storage client uses the
        /// HttpClient passed in.
        /// </summary>
        public PublicDesignsApiClient(IConfiguration config, HttpClient httpClient) {
            _mapper = AssetStorageHelper.InitMapper();
            _assetStorageApiClient = new DesignsApiClient(AssetStorageHelper.GetStorageApiClientConfig(config), httpClient);
        }

        public int? GetExceptionStatusCode(Exception e) {
            return AssetStorageHelper.GetExceptionStatusCode(e);
        }

        public async Task<DesignDto> GetAsync(int tenantId, string id) {
            try {
                var result = await _assetStorageApiClient.GetAsync(id, tenantId).ConfigureAwait(false);
                return _mapper.Map<DesignDto>(result);
            } catch (ApiClientException<ProblemDetails> e) {
                // With the ProblemDetails variant the status comes from the response body; the
                // plain variant below carries it on the exception itself. A 404 in either form
                // becomes null.
                if (e.Result.Status == 404) return null;
                throw;
            } catch (ApiClientException e) {
                if (e.StatusCode == 404) return null;
                throw;
            }
        }

        /// <summary>
        /// Take and skip pass straight through.
        /// </summary>
        public async Task<PagedOfDesignDto> GetAllAsync(int tenantId, string path, bool includeSubfolders, int? take, int? skip, string search = null) {
            try {
                // The client takes skip before take, the reverse of this method's parameter order.
                // The filters this class does not expose are passed as null.
                var result = await _assetStorageApiClient.GetAllAsync(null, null, path, includeSubfolders, skip, take, null, search, null, tenantId)
                    .ConfigureAwait(false);
                return _mapper.Map<PagedOfDesignDto>(result);
            } catch (ApiClientException<ProblemDetails> e) {
                if (e.Result.Status == 404) return null;
                throw;
            } catch (ApiClientException e) {
                if (e.StatusCode == 404) return null;
                throw;
            }
        }

        public async Task<Stream> GetFileAsync(int tenantId, string id) {
            var result = await _assetStorageApiClient.GetFileAsync(id, null, tenantId).ConfigureAwait(false);
            // A null file response becomes a null stream rather than an exception.
            return result?.Stream;
        }

        public async Task<FolderContentOfDesignDto> GetFolderAsync(int tenantId, string fullPath) {
            var result = await _assetStorageApiClient.GetFolderAsync(fullPath, tenantId).ConfigureAwait(false);
            return _mapper.Map<FolderContentOfDesignDto>(result);
        }
    }
}
