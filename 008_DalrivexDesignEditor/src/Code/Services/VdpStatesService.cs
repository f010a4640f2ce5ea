/*
 * Produces editor states for variable-data printing, one per product definition. For each
 * definition it derives a deterministic state id from hashes of the definition, the VDP data,
 * theme, rendering config and options. It then reuses a stored state with that id if one exists,
 * or else converts the definition to editor init data, applies theme and VDP data, and saves the
 * new state. The three public methods differ only in the data source they pass on: items data, a
 * data set, or none. storeInCache chooses the file cache with a "preview_" id prefix instead of
 * the states service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using Dalrivex.DesignAtoms;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Configuration.RenderingConfig;
using Dalrivex.DesignAtoms.Convert;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.StorageServices;
using Dalrivex.DesignAtoms.VDP;
using Dalrivex.DesignEditor.Code.Configuration;
using Dalrivex.DesignEditor.Code.Convert;
using Dalrivex.DesignEditor.Code.Controllers;
using Dalrivex.DesignEditor.Code.Errors;
using Dalrivex.DesignEditor.Code.Model;
using Dalrivex.DesignEditor.Code.StateManagement;
using Dalrivex.DesignEditor.Code.VDP;
using Dalrivex.DesignEditor.ServiceBase;
using Dalrivex.DesignEditor.ServiceBase.Controllers;
using Dalrivex.DesignEditor.ServiceBase.DataSets;
using Dalrivex.DesignEditor.ServiceBase.Helpers;
using Dalrivex.DesignEditor.ServiceBase.StateManagement;
using Dalrivex.DesignEditor.ServiceFactory;
using AutoMapper;
using NLog;

namespace Dalrivex.DesignEditor.Code.Services
{
    public class VdpStatesService : IVdpStatesService
    {
        private readonly ISpConfiguration _configuration;
        private readonly IUserDataPathResolver _userDataPathResolver;
        private readonly IStatesService _statesService;        
        /// <summary>
        /// All trace output from this class goes to the "VdpService" logger.
        /// </summary>
        private readonly ILogger _logger = LogManager.GetLogger("VdpService");
        private readonly FileCacheStateSerializer _fileCacheStateSerializer;        
        private readonly ITemplateConfigShortcutsService _shortcutsService;        
        private readonly IClientConfigJsonService _clientConfigJsonService;
        private readonly ProductDefinitionsService _productDefinitionsService;
        private readonly IStateStorage _stateStorage;
        private readonly IVdpService _vdpService;
        private readonly IProductHandler _productHandler;
        private readonly IExternalStateStorage _externalStateStorage;

        public VdpStatesService(ISpConfiguration configuration, IUserDataPathResolver userDataPathResolver, IStatesService statesService, FileCacheStateSerializer fileCacheStateSerializer,
            ITemplateConfigShortcutsService templateConfigShortcutsService, IClientConfigJsonService clientConfigJsonService, ProductDefinitionsService productDefinitionsService, IVdpService vdpService,
            IStateStorageFactory stateStorageFactory, IProductHandler productHandler, IExternalStateStorage externalStateStorage)
        {
            _configuration = configuration;
            _userDataPathResolver = userDataPathResolver;
            _statesService = statesService;
            _fileCacheStateSerializer = fileCacheStateSerializer;
            _shortcutsService = templateConfigShortcutsService;
            _clientConfigJsonService = clientConfigJsonService;
            _productDefinitionsService = productDefinitionsService;
            _vdpService = vdpService;            
            // Public storage is taken from the factory once and used only when hashing surface
            // templates for the state id.
            _stateStorage = stateStorageFactory.CreatePublicStorage();
            _productHandler = productHandler;
            _externalStateStorage = externalStateStorage;
        }

        public async Task<IEnumerable<StateWithId>> GetVdpStates(ItemsData itemsData, ProductDefinitionsCollection productDefinitions, string userId, ProductThemeConfig productTheme, string productThemeName, RenderingConfig renderingConfig, HttpContext currentHttpContext,
            bool storeInCache, bool storeDataInState, VdpOptions options)
        {
            if (itemsData == null) throw new ArgumentNullException("itemsData");
            if (productDefinitions == null) throw new ArgumentNullException("productDefinitions");
            if (userId == null) throw new ArgumentNullException("userId");            
            var result = new List<StateWithId>();
            // An explicit theme wins; the name lookup runs only when productTheme is null.
            productTheme = productTheme ?? _clientConfigJsonService.GetProductTheme(productThemeName);
            
            foreach (var item in productDefinitions)
            {
                // Definitions are processed one at a time in collection order; definitions
                // yielding no state are left out, so the result can be shorter than the input.
                var state = await GetVdpState(itemsData, null, userId, productTheme, renderingConfig, currentHttpContext, storeInCache, storeDataInState, options, item).ConfigureAwait(false);
                if (state != null)
                {
                    result.Add(state);
                }
            }

            return result; 
        }

        public async Task<IEnumerable<StateWithId>> GetVdpStates(DataSet dataSet, ProductDefinitionsCollection productDefinitions, string userId, ProductThemeConfig productTheme, string productThemeName,
            RenderingConfig renderingConfig, HttpContext currentHttpContext, bool storeInCache, bool storeDataInState, VdpOptions options)
        {
            if (dataSet == null) throw new ArgumentNullException("dataSet");
            if (productDefinitions == null) throw new ArgumentNullException("productDefinitions");
            if (userId == null) throw new ArgumentNullException("userId");

            var result = new List<StateWithId>();
            productTheme = productTheme ?? _clientConfigJsonService.GetProductTheme(productThemeName);
            
            foreach (var item in productDefinitions)
            {
                var state = await GetVdpState(null, dataSet, userId, productTheme, renderingConfig, currentHttpContext, storeInCache, storeDataInState, options, item).ConfigureAwait(false);
                if (state != null)
                {
                    result.Add(state);
                }
            }

            return result;
        }

        public async Task<IEnumerable<StateWithId>> GetStates(ProductDefinitionsCollection productDefinitions, string userId, ProductThemeConfig productTheme, string productThemeName, RenderingConfig renderingConfig, HttpContext currentHttpContext,
            bool storeInCache)
        {
            if (productDefinitions == null) throw new ArgumentNullException("productDefinitions");
            if (userId == null) throw new ArgumentNullException("userId");
            var result = new List<StateWithId>();
            productTheme = productTheme ?? _clientConfigJsonService.GetProductTheme(productThemeName);
            
            foreach (var item in productDefinitions)
            {
                // Without VDP data, storeDataInState is forced to false and options to null, so
                // the ids differ from those of the VDP overloads for the same definition.
                var spState = await GetVdpState(null, null, userId, productTheme, renderingConfig, currentHttpContext, storeInCache, false, null, item).ConfigureAwait(false);
                if (spState != null)
                {
                    result.Add(spState);
                }
            }

            return result;
        }

        private async Task<StateWithId> GetVdpState(ItemsData itemsData, DataSet dataSet, string userId, ProductThemeConfig productTheme, RenderingConfig renderingConfig, HttpContext currentHttpContext, bool storeInCache, bool storeDataInState,
            VdpOptions options, ProductDefinitionsItem productDefinition)
        {
            // The id is computed before any lookup, since it is the only key for finding a
            // previously saved state.
            var vdpStateId = await GetVdpStateId(productDefinition, itemsData, dataSet, options, productTheme, renderingConfig, userId, storeInCache, storeDataInState).ConfigureAwait(false);
            
            if (storeInCache)
            {
                // A cache miss (null) falls through to building and saving a new state.
                var state= _fileCacheStateSerializer.Deserialize(userId, vdpStateId, true);
                if (state != null)
                {
                    return new StateWithId { State = state, StateId = vdpStateId };
                }
            }
            else
            {
                // A null result or Exists false both count as missing and lead to a rebuild.
                var stateExistsResult = await _statesService.StateExistsAsync(userId, vdpStateId, true).ConfigureAwait(false);
                if (stateExistsResult != null && stateExistsResult.Exists)
                {
                    var state = await _statesService.LoadStateAsync(userId, vdpStateId, false).ConfigureAwait(false);

                    return new StateWithId
                    {
                        State = state,
                        StateId = vdpStateId
                    };
                }
            }

            // If conversion yields null there is nothing to save, and the definition gives no
            // state.
            var pd = await _productDefinitionsService.ConvertToEditorInitData(productDefinition, userId, currentHttpContext).ConfigureAwait(false);

            if (pd != null)
            {
                var spState = await SaveVdpState(pd, productTheme, dataSet, itemsData, pd.UserId, vdpStateId, renderingConfig, storeInCache, storeDataInState, options).ConfigureAwait(false);
                return new StateWithId { State = spState, StateId = vdpStateId };
            }

            return null;
        }

        private async Task<string> GetVdpStateId(ProductDefinitionsItem productDefinition, ItemsData itemsData, DataSet dataSet, VdpOptions vdpOptions, ProductThemeConfig productTheme, RenderingConfig renderingConfig, string userId, bool storeInCache, bool storeDataInState)
        {            
            // Items data is preferred over the data set for the hash; with neither, 0 is used.
            int vdpDataHash = (itemsData?.GetHashCode() ?? dataSet?.GetHashCode()) ?? 0;
            // An empty theme hashes to 0, the same as no theme.
            int productThemeHash = (productTheme != null && productTheme.Any()) ? productTheme.GetHashCode() : 0;
            int renderingConfigHash = renderingConfig?.GetHashCode() ?? 0;

            byte[] productDefinitionHash = null;
            // A definition with surfaces is parsed and its templates serialized to bytes;
            // otherwise a referenced state contributes its stored hash; with neither, no extra
            // bytes are added.
            if (productDefinition.ProductDefinition?.Surfaces != null)
            {
                var productDefinitionParser = new ProductDefinitionParser(_configuration, _statesService);
                var parsed = await productDefinitionParser.Parse(productDefinition.ProductDefinition, userId).ConfigureAwait(false);
                var context = new SurfaceTemplateValidator.ValidatorContext();

                // Each template's bytes are concatenated in template order; Aggregate has no seed,
                // so an empty template list throws InvalidOperationException.
                productDefinitionHash = parsed.Templates.Select(x => SurfaceTemplateHelper.GetBytes(context, x, userId, _configuration.MasterUserId, null, _stateStorage, _externalStateStorage, _shortcutsService).ToList()).Aggregate((x, y) =>
                {
                    var result = new List<byte>();
                    result.AddRange(x);
                    result.AddRange(y);
                    return result;
                }).ToArray();
            }
            else if (productDefinition.StateId != null)
            {
                productDefinitionHash = await _statesService.GetStateHashAsync(userId, productDefinition.StateId).ConfigureAwait(false);
            }

            // The StateId's hash is used when present, else the hash of ProductDefinitionJson.
            int productDefinitionHashCode = productDefinition.StateId?.GetHashCode() ?? productDefinition.ProductDefinitionJson.GetHashCode();
            var concatHash = new List<byte>();            
            // Bytes are laid out as four 4-byte ints (definition, data, theme, rendering config),
            // then the template or state hash bytes, then one byte for storeDataInState, then 4
            // bytes of options hash if options exist; with neither extra part that is 17 bytes.
            concatHash.AddRange(BitConverter.GetBytes(productDefinitionHashCode));
            concatHash.AddRange(BitConverter.GetBytes(vdpDataHash));
            concatHash.AddRange(BitConverter.GetBytes(productThemeHash));
            concatHash.AddRange(BitConverter.GetBytes(renderingConfigHash));
            
            if (productDefinitionHash != null) concatHash.AddRange(productDefinitionHash);
            
            // Including this flag keeps states with and without embedded data under different ids.
            concatHash.AddRange(BitConverter.GetBytes(storeDataInState));

            if (vdpOptions != null) concatHash.AddRange(BitConverter.GetBytes(vdpOptions.GetHashCode()));
            
            // The combined bytes are reduced to one id string, so equal inputs map to the same
            // stored state.
            var vdpStateId = Md5Utils.ComputeFileIdString(concatHash.ToArray());
            
            if (storeInCache)
            {
                // The prefix keeps cache preview ids apart from ids saved through the states
                // service.
                return $"preview_{vdpStateId}";
            }

            return $"{vdpStateId}";
        }

        private async Task<SpState> SaveVdpState(EditorInitController.EditorInitData editorInitData, ProductThemeConfig productTheme, DataSet dataSet, ItemsData itemsData, string userId, string vdpStateId, RenderingConfig renderingConfig, bool storeInCache, bool storeDataInState, VdpOptions options)
        {
            _logger.TraceExt("begin");

            // An explicit rendering config wins over the one from the init data.
            var renderConfig = renderingConfig ?? editorInitData.RenderingConfig;
            var publicFolderPath = _configuration.PublicGalleryFolderPath;
            var imageFolderPath = _userDataPathResolver.GetImageFolderPath(userId);

            var product = editorInitData.Product;
            if(productTheme != null)
            {
                _productHandler.ApplyProductTheme(product, productTheme, renderingConfig);
            }
            
            var spState = new SpState(product)
            {
                RenderingConfig = renderConfig
            };
            
            // VDP data must be applied before serialization so the saved state already contains
            // it.
            await _vdpService.ApplyStateVdpData(spState, storeDataInState, dataSet, itemsData, options).ConfigureAwait(false);
            _logger.TraceExt($"save state {vdpStateId} (storeInCache: {storeInCache}) begin ..");

            if (storeInCache)
            {
                // The id is passed by ref so the serializer can change it; the closing trace logs
                // the resulting value.
                _fileCacheStateSerializer.Serialize(userId, spState, ref vdpStateId);
            }
            else
            {
                await _statesService.SaveStateAsync(userId, spState, vdpStateId).ConfigureAwait(false);
            }

            _logger.TraceExt($"save state {vdpStateId} end");
            return spState;
        }
    }
}
