/*
 * Wraps a remote storage client and a remote processor client for private designs, built over one
 * shared HttpClient with separate configs, and maps every reply into the editor's design DTOs with
 * an AutoMapper instance. Reads, folder listing, file download and delete go to storage only.
 * Update goes to the processor only. Import first uploads to storage and then calls the processor
 * for the same id, so the two calls must run in that order. Only GetAsync and GetAllAsync turn a
 * 404 into null; the other methods let failures propagate, and GetExceptionStatusCode lets callers
 * read their status.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using Dalrivex.DesignAtoms.StorageServices.AssetStorage.Dto.Designs;
using Dalrivex.DesignAtoms.StorageServices.AssetStorage.Interfaces;
using Dalrivex.DesignAtoms.StorageServices.Configuration;

namespace Dalrivex.DesignEditor.Code.Services.AssetStorage
{
    public class PrivateDesignsApiClient : IPrivateDesignsApiClient
    {
        private readonly IMapper _mapper;
        private readonly Dalrivex.AssetProcessor.IPrivateDesignProcessorApiClient _assetProcessorApiClient;
        private readonly Dalrivex.AssetStorage.IPrivateDesignsApiClient _assetStorageApiClient;

        /// <summary>
        /// Both remote clients share the given HttpClient but each takes its own settings from
        /// AssetStorageHelper, and each instance builds its own mapper.
        /// </summary>
        public PrivateDesignsApiClient(IConfiguration config, HttpClient httpClient)
        {
            _mapper = AssetStorageHelper.InitMapper();
            _assetProcessorApiClient = new Dalrivex.AssetProcessor.PrivateDesignProcessorApiClient(AssetStorageHelper.GetProcessorApiClientConfig(config), httpClient);
            _assetStorageApiClient = new Dalrivex.AssetStorage.PrivateDesignsApiClient(AssetStorageHelper.GetStorageApiClientConfig(config), httpClient);
        }

        /// <summary>
        /// Methods that don't catch exceptions, such as GetFolderAsync or ImportAsync, rely on
        /// callers passing the thrown exception here to learn its status.
        /// </summary>
        public int? GetExceptionStatusCode(Exception e)
        {
            return AssetStorageHelper.GetExceptionStatusCode(e);
        }

        public async Task<DesignDto> GetAsync(int tenantId, string userId, string id)
        {
            try
            {
                // The remote client takes id first and then tenant and user, unlike this method's
                // parameter order.
                var designDto = await _assetStorageApiClient.GetAsync(id, tenantId, userId).ConfigureAwait(false);

                return _mapper.Map<Dalrivex.DesignAtoms.StorageServices.AssetStorage.Dto.Designs.DesignDto>(designDto);
            }
            catch (Dalrivex.AssetStorage.ApiClientException<Dalrivex.AssetStorage.ProblemDetails> e)
            {
                // A 404 in the problem-details body means the design is absent, so null is
                // returned; any other status is rethrown with `throw;`, which keeps the original
                // stack.
                if (e.Result.Status == 404)
                    return null;
                else
                    throw;
            }
            catch (Dalrivex.AssetStorage.ApiClientException e)
            {
                // Same 404-to-null rule for the plain exception type, whose status is read from
                // StatusCode instead of a body.
                if (e.StatusCode == 404)
                    return null;
                else
                    throw;
            }
        }

        /// <summary>
        /// Note that skip is passed before take here, the reverse of this method's own order.
        /// </summary>
        public async Task<PagedOfDesignDto> GetAllAsync(int tenantId, string userId, string path, bool includeSubfolders, int? take, int? skip, string search = null)
        {
            try
            {
                // The positional nulls fill remote options this wrapper doesn't expose, and
                // CancellationToken.None means no cancellation can be requested.
                var designsDto = await _assetStorageApiClient.GetAllAsync(null, null, path, includeSubfolders, skip, take, null, search, null, tenantId, userId, CancellationToken.None).ConfigureAwait(false);

                return _mapper.Map<Dalrivex.DesignAtoms.StorageServices.AssetStorage.Dto.Designs.PagedOfDesignDto>(designsDto);
            }
            catch (Dalrivex.AssetStorage.ApiClientException<Dalrivex.AssetStorage.ProblemDetails> e)
            {
                // A 404 on the listing also yields null, so callers have to handle null as well as
                // an empty page.
                if (e.Result.Status == 404)
                    return null;
                else
                    throw;
            }
            catch (Dalrivex.AssetStorage.ApiClientException e)
            {
                if (e.StatusCode == 404)
                    return null;
                else
                    throw;
            }
        }

        public async Task<FolderContentOfDesignDto> GetFolderAsync(int tenantId, string userId, string fullPath)
        {
            // No 404 handling here, so a missing folder surfaces as an exception.
            var folderContentDesignDto = await _assetStorageApiClient.GetFolderAsync(fullPath, tenantId, userId).ConfigureAwait(false);

            return _mapper.Map<Dalrivex.DesignAtoms.StorageServices.AssetStorage.Dto.Designs.FolderContentOfDesignDto>(folderContentDesignDto);
        }

        public async Task<Stream> GetFileAsync(int tenantId, string userId, string id)
        {
            var fileResponse = await _assetStorageApiClient.GetFileAsync(id, tenantId: tenantId, userId: userId).ConfigureAwait(false);

            // If the response object is null, null is returned instead of throwing.
            return fileResponse?.Stream;
        }

        public async Task<DesignDto> ImportAsync(int tenantId, string userId, string id, Stream file, string path, string name, Dictionary<string, object> customFields = null)
        {
            // The caller's stream and custom fields are wrapped in the storage client's own
            // parameter types; a null customFields is handed to the adapter unchanged.
            var fileParameter = new Dalrivex.AssetStorage.FileParameter(file);
            var designCustomFields = new Dalrivex.AssetStorage.DictionaryAdapter<string, object>(customFields);

            // The upload is stored under the caller's id and its result is discarded; the nulls
            // and false fill options this wrapper doesn't expose.
            await _assetStorageApiClient.CreateAsync(tenantId, userId, id, null, null, null, null, null, false, fileParameter, path, name, designCustomFields).ConfigureAwait(false);
            // The processor update runs only after the create has completed, and its reply, not
            // the create's, is what gets mapped and returned. If it throws, the stored upload from
            // the previous step is not undone here.
            var designDto = await _assetProcessorApiClient.UpdateAsync(id, tenantId, userId, name).ConfigureAwait(false);

            return _mapper.Map<Dalrivex.DesignAtoms.StorageServices.AssetStorage.Dto.Designs.DesignDto>(designDto);
        }

        public async Task<DesignDto> UpdateAsync(int tenantId, string userId, string id, Stream file, string name)
        {
            // This uses the processor client's FileParameter type, not the storage one used in
            // ImportAsync, and the two nulls fill unexposed parameters.
            var fileParameter = new Dalrivex.AssetProcessor.FileParameter(file);
            var designDto = await _assetProcessorApiClient.UpdateAsync(id, tenantId, userId, name, null, null, fileParameter).ConfigureAwait(false);

            return _mapper.Map<Dalrivex.DesignAtoms.StorageServices.AssetStorage.Dto.Designs.DesignDto>(designDto);
        }

        public async Task<DesignDto> DeleteAsync(int tenantId, string userId, string id)
        {
            // Unlike GetAsync, a missing design is not turned into null here.
            var designDto = await _assetStorageApiClient.DeleteAsync(id, tenantId, userId).ConfigureAwait(false);

            return _mapper.Map<Dalrivex.DesignAtoms.StorageServices.AssetStorage.Dto.Designs.DesignDto>(designDto);
        }
    }
}
