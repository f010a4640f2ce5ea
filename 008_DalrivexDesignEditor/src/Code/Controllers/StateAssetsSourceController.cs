/*
 * Serves a user's saved design states as an asset source: listing them with preview image URLs,
 * returning a state's product as JSON, rendering preview thumbnails, and deleting or renaming
 * states. Per-user storage comes from IStateStorageFactory, and states are loaded, saved and
 * deleted through IStatesService. GetList and Rename build preview links with GetPreviewUrlsAsync,
 * and Preview renders thumbnails through IRenderingService, then serves the cached file.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using Dalrivex.DesignAtoms.Configuration.RenderingConfig;
using Dalrivex.DesignAtoms.Convert;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.DesignAtoms.StorageServices;
using Dalrivex.DesignEditor.Code.Configuration;
using Dalrivex.DesignEditor.Code.Filters;
using Dalrivex.DesignEditor.Code.Model;
using Dalrivex.DesignEditor.Code.Services;
using Dalrivex.DesignEditor.Code.StateManagement;
using Dalrivex.DesignEditor.ServiceFactory;
using Dalrivex.GraphicsMill.Codecs;
using Newtonsoft.Json;

namespace Dalrivex.DesignEditor.Code.Controllers
{
    [AwaitInitializationActionFilter]
    public class StateAssetsSourceController : ApiController
    {
        private readonly IStatesService _statesServices;
        private readonly IRenderingService _renderingService;
        private readonly IStateStorageFactory _stateStorageFactory;
        private readonly DesignAtoms.Serialization.ProductJsonConverter _productConverter;
        private readonly DesignAtoms.Serialization.Json.ColorConverter _colorConverter;
        private readonly ISpConfiguration _spConfiguration;
        private readonly IFileCache _fileCache;
        /// <summary>
        /// Width and height written into every preview URL built by GetPreviewUrlsAsync; Preview
        /// itself renders whatever size it is given.
        /// </summary>
        private readonly Size _defaultMaxSize = new Size(400, 400);

        public StateAssetsSourceController(
            IStatesService statesServices,
            IRenderingService renderingService,
            IStateStorageFactory stateStorageFactory,
            DesignAtoms.Serialization.ProductJsonConverter productConverter,
            DesignAtoms.Serialization.Json.ColorConverter colorConverter,
            ISpConfiguration spConfiguration,
            IFileCache fileCache)
        {
            _statesServices = statesServices;
            _renderingService = renderingService;
            _stateStorageFactory = stateStorageFactory;

            _productConverter = productConverter;
            _colorConverter = colorConverter;
            _spConfiguration = spConfiguration;
            _fileCache = fileCache;
        }

        [HttpGet]
        [TokenAuthorizationFilter]
        public async Task<HttpResponseMessage> GetList(string userId, int? take = null, int? skip = null, string search = null, int previewPages = 1)
        {
            var storage = _stateStorageFactory.CreateUserStorage(userId);
            var stateIds = storage.GetStateFileInfos(take, skip, search)
                .Select(info => info.StateId).ToList();
            var items = new List<StateAssetInfo>();

            // GetPreviewUrlsAsync loads each state again to count its surfaces, so listing costs
            // one state load per item.
            foreach (string id in stateIds)
            {
                string[] previewUrl = await GetPreviewUrlsAsync(id, userId, previewPages).ConfigureAwait(false);
                items.Add(new StateAssetInfo()
                {
                    StateId = id,
                    PreviewUrl = previewUrl
                });
            }
		
            // Complete tells the client whether more states remain. It is true when no take was
            // given, when this page came back shorter than take, or when a one-item probe starting
            // at skip + take finds nothing. For example, take 10 and skip 20 returning 10 items
            // probes from position 30.
            bool complete = !take.HasValue || items.Count() < take || !storage.GetStateFileInfos(1, skip + take, search).Any();
            return new GetListResponse { Complete = complete, Items = items }.ToJsonResponse();
        }

        [HttpGet]
        [TokenAuthorizationFilter]
        public List<string> GetDesignNames(string userId)
        {
            return _stateStorageFactory.CreateUserStorage(userId)
                                       .GetStateFileInfos(null, null, null)
                                       .Select(info => info.StateId)
                                       .ToList();
        }

        [HttpGet]
        [TokenAuthorizationFilter]
        public async Task<HttpResponseMessage> GetProduct(string stateId, string userId)
        {
            SpState spState = await _statesServices.LoadStateAsync(userId, stateId, false).ConfigureAwait(false);
            // Serialized with the injected product and color converters instead of default
            // Json.NET handling, then wrapped as a JSON response.
            return JsonConvert.SerializeObject(spState.Product, _productConverter, _colorConverter).ToJsonResponse();
        }

        [HttpGet]
        public async Task<HttpResponseMessage> Preview(string stateId, string userId, int width, int height, int pageIndex)
        {
            // The stored state's hash is part of the cache name together with ids and size, so a
            // changed hash gives a different name and a fresh render.
            byte[] hash = _stateStorageFactory.CreateUserStorage(userId).GetStateHash(stateId);
            string cacheName = Md5Utils.ComputeObjectsCacheName(new object[] { stateId, hash, userId, width, height }, String.Empty);

            // Deferred loader handed to the rendering service in place of a product; the state is
            // loaded only if the service invokes it.
            Func<Task<Tuple<Product, RenderingConfig>>> productLoader = async () =>
            {
                var state = await _statesServices.LoadStateAsync(userId, stateId, false).ConfigureAwait(false);
                // Proof settings for a plain JPEG thumbnail: mockup, safety, spine and folding
                // lines off; stub content and placeholder hints on.
                var config = new RenderingConfig
                {
                    DefaultProofRendering = new RenderingConfig.ProofImageRendering
                    {
                        CropSafetyLineName = String.Empty,
                        FileFormat = FileFormat.Jpeg,
                        InStringPlaceholderHintsEnabled = true,
                        MockupEnabled = false,
                        SafetyLinesEnabled = false,
                        ShowStubContent = true,
                        SpineAndFoldingLinesEnabled = false
                    }
                };
                return new Tuple<Product, RenderingConfig>(state.Product, config);
            };

            string filePath = await _renderingService.GetProductThumbnailAsync(cacheName, productLoader, new Size(width, height), pageIndex).ConfigureAwait(false);

            var response = ControllerHelper.CacheFileToResponse(_fileCache, filePath, false);

            return response;
        }

        [HttpDelete]
        [TokenAuthorizationFilter]
        public Task<bool> Delete(string userId, string stateId)
        {
            return _statesServices.DeleteStateAsync(userId, stateId);
        }

        [HttpPost]
        [TokenAuthorizationFilter]
        public async Task<HttpResponseMessage> Rename(string userId, string stateId, string name, int previewPages = 1)
        {
            // Renaming is a copy then a delete: the state is saved under the new name, which
            // returns the id to use from now on, and only afterwards is the old id removed.
            var res = await _statesServices.LoadStateAsync(userId, stateId).ConfigureAwait(false);

            var updatedStateId = await _statesServices.SaveStateAsync(userId, res.State, name).ConfigureAwait(false);

            var stateRemoved = await _statesServices.DeleteStateAsync(userId, stateId).ConfigureAwait(false);

            string[] previewUrl = await GetPreviewUrlsAsync(updatedStateId, userId, previewPages).ConfigureAwait(false);

            var item = new StateAssetInfo
            {
                StateId = updatedStateId,
                PreviewUrl = previewUrl
            };

            // Complete is true only when the old state was removed and the save returned a
            // non-empty id; the item carries the new id either way.
            return new RenameResponse { Complete = stateRemoved && !String.IsNullOrEmpty(updatedStateId), Item = item }.ToJsonResponse();
        }

        private string BuildPreviewUrl(string stateId, string userId, string baseUrl, Size maxSize, int surfaceIndex = 0)
        {
            // With the default size and surface 2, the last three path segments are 400, 400 and
            // 2.
            return $"{baseUrl}/api/StateAssetsSource/{userId}/Preview/{stateId}/{maxSize.Width}/{maxSize.Height}/{surfaceIndex}";
        }

        private async Task<string[]> GetPreviewUrlsAsync(string stateId, string userId, int numberOfPagesToInclude)
        {
            string baseUrl = UrlUtil.GetApplicationUrl(_spConfiguration.AppUrl, HttpContext.Current);
            var loadedState = await _statesServices.LoadStateAsync(userId, stateId).ConfigureAwait(false);

            List<string> previewUrls = new List<string>();
            var adjNumberOfPages = numberOfPagesToInclude;
            // When the state has fewer surfaces than requested, the count drops to 1, not to the
            // surface count: 3 surfaces with 5 requested gives 1 URL, while 3 surfaces with 2
            // requested gives 2 URLs for indices 0 and 1.
            if (loadedState.State.Product.Surfaces.Count() < adjNumberOfPages)
            {
                adjNumberOfPages = 1;
            }

            for (int i = 0; i < adjNumberOfPages; i++)
            {
                previewUrls.Add(BuildPreviewUrl(stateId, userId, baseUrl, _defaultMaxSize, i));
            }
            return previewUrls.ToArray();
        }
    }
}
