/*
 * Creates a saved State from a product plus an optional theme and variable data, and rebuilds the
 * variable-data product from such a state. The data can be expanded into the product right away
 * through the product builder. Or it can be kept serialized in the state's custom data under
 * "dataSet.json" and "itemsData.json". In that case the state holds the unexpanded product, and
 * expansion happens later in GetVdpProductFromStateAsync. Before storing, the images are preloaded
 * and the item data is validated.
 */
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Configuration.RenderingConfig;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Serialization.Json;
using Dalrivex.DesignAtoms.Validators;
using NLog;
using System.Threading.Tasks;

namespace Dalrivex.DesignAtoms.Services
{
    public class VdpService : IVdpService
    {
        private readonly IProductHandler _productHandler;
        private readonly Logger _logger = LogManager.GetCurrentClassLogger();
        private readonly IVdpDataSerializer _vdpDataSerializer;
        private readonly IVdpProductBuilder _vdpProductBuilder;
        private readonly IItemsDataValidator _itemsDataValidator;

        public VdpService(IProductHandler productHandler, IVdpProductBuilder vdpProductBuilder, IVdpDataSerializer vdpDataSerializer, IItemsDataValidator itemsDataValidator)
        {
            _productHandler = productHandler;
            _vdpProductBuilder = vdpProductBuilder;
            _vdpDataSerializer = vdpDataSerializer;
            _itemsDataValidator = itemsDataValidator;
        }

        /// <summary>
        /// The theme is applied to the passed product in place, before any branch, so stored and
        /// expanded states both carry it.
        /// </summary>
        public async Task<State> CreateVdpStateAsync(Product product, ProductThemeConfig productTheme, DataSet dataSet, ItemsData itemsData, RenderingConfig renderingConfig, bool storeDataInState, string publicImagesFolderPath, string userImagesFolderPath)
        {
            if (productTheme != null)
            {
                _productHandler.ApplyProductTheme(product, productTheme, renderingConfig);
            }

            _logger.TraceExt("apply product theme done.");

            State spState = null;

            // One branch always runs, so spState is never null afterwards. When not storing and
            // both data arguments are given, the data set wins and the item data is ignored.
            if (storeDataInState || (dataSet == null && itemsData == null))
            {
                spState = new State(product)
                {
                    RenderingConfig = renderingConfig
                };
            }
            else if (dataSet != null)
            {
                _logger.TraceExt("build product with dataset begin...");
                var vdpProduct = await _vdpProductBuilder.BuildProductAsync(product, dataSet, publicImagesFolderPath, userImagesFolderPath).ConfigureAwait(false);
                _logger.TraceExt("build product with dataset end");

                spState = new State(vdpProduct)
                {
                    RenderingConfig = renderingConfig
                };
            }
            else if (itemsData != null)
            {
                var vdpProduct = await _vdpProductBuilder.BuildProductAsync(product, itemsData, publicImagesFolderPath, userImagesFolderPath).ConfigureAwait(false);

                spState = new State(vdpProduct)
                {
                    RenderingConfig = renderingConfig
                };
            }

            // At this point spState holds the unexpanded, themed product, and the data is saved
            // into custom data instead.
            if (storeDataInState)
            {
                if (dataSet != null || itemsData != null)
                {
                    var vdpProductBuilder = _vdpProductBuilder as VdpProductBuilder;
                    // Both calls are made whichever argument is null, because each returns at once
                    // on null.
                    await vdpProductBuilder.PreloadExternalImages(dataSet);
                    await vdpProductBuilder.PreloadExternalImages(itemsData);

                    if (itemsData != null)
                    {
                        // Validation runs against the template's items, since this product was not
                        // expanded.
                        _itemsDataValidator.Validate(product.AllItems, itemsData, publicImagesFolderPath, userImagesFolderPath);
                    }

                    SetStateVdpData(spState, dataSet, itemsData);
                }
            }

            return spState;
        }

        public Product GetVdpProductFromState(State state, string publicImagesFolderPath, string userImagesFolderPath)
        {
            return GetVdpProductFromStateAsync(state, publicImagesFolderPath, userImagesFolderPath).ConfigureAwait(false).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Uses the stored product as the template. If both keys exist, only the data set is
        /// applied, which matches the priority in CreateVdpStateAsync. With neither key, the stored
        /// product is returned as it is.
        /// </summary>
        public async Task<Product> GetVdpProductFromStateAsync(State state, string publicImagesFolderPath, string userImagesFolderPath)
        {
            var vdpProduct = state.Product;
            if (state.CustomData.ContainsKey("dataSet.json"))
            {
                var dataSet = _vdpDataSerializer.DeserializeDataSet(state.CustomData.GetDataString("dataSet.json"));
                vdpProduct = await _vdpProductBuilder.BuildProductAsync(vdpProduct, dataSet, publicImagesFolderPath, userImagesFolderPath).ConfigureAwait(false);
            }
            else if (state.CustomData.ContainsKey("itemsData.json"))
            {
                var itemsData = _vdpDataSerializer.DeserializeItemsData(state.CustomData.GetDataString("itemsData.json"));
                vdpProduct = await _vdpProductBuilder.BuildProductAsync(vdpProduct, itemsData, publicImagesFolderPath, userImagesFolderPath).ConfigureAwait(false);
            }

            return vdpProduct;
        }

        /// <summary>
        /// Writes each non-null argument and removes the key of each null one, so a state keeps no
        /// data from an earlier call; both keys can be present at once.
        /// </summary>
        public void SetStateVdpData(State spState, DataSet dataSet, ItemsData itemsData)
        {
            if (dataSet != null)
            {
                spState.CustomData.AddData("dataSet.json", _vdpDataSerializer.SerializeDataSet(dataSet));
            }
            else
            {
                spState.CustomData.Remove("dataSet.json");
            }

            if (itemsData != null)
            {
                spState.CustomData.AddData("itemsData.json", _vdpDataSerializer.SerializeItemsData(itemsData));
            }
            else
            {
                spState.CustomData.Remove("itemsData.json");
            }
        }
    }
}
