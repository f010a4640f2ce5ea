/*
 * Moves VDP inputs between callers, the state's custom data and the product builder. Data sets,
 * items data and options are stored as JSON strings under the keys dataSet.json, itemsData.json
 * and vdpOptions.json, written and read through IVdpDataSerializer. ApplyStateVdpData either
 * builds a new product at once or validates the data and stores it in the state, and the
 * GetVdpProducts methods later read the stored JSON back and pass it to the builder. When a data
 * set and items data are both present, the data set is used for building.
 */
using System.Linq;
using System.Threading.Tasks;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Model.CustomData;
using Dalrivex.DesignAtoms.Serialization.Json;
using Dalrivex.DesignAtoms.Validators;
using System.Collections.Generic;
using System;
using Dalrivex.DesignAtoms.ExtensionMethods;
using NLog;

namespace Dalrivex.DesignAtoms.VDP
{
    public class VdpService : IVdpService
    {
        private readonly IVdpDataSerializer _vdpDataSerializer;
        private readonly IVdpProductBuilder _vdpProductBuilder;
        private readonly IItemsDataValidator _itemsDataValidator;
        private readonly Logger _logger = LogManager.GetCurrentClassLogger();

        public VdpService(IVdpProductBuilder vdpProductBuilder, IVdpDataSerializer vdpDataSerializer, IItemsDataValidator itemsDataValidator)
        {
            _vdpProductBuilder = vdpProductBuilder;
            _vdpDataSerializer = vdpDataSerializer;
            _itemsDataValidator = itemsDataValidator;
        }

        /// <summary>
        /// Same as the five-argument overload with no options; when storing, this removes any
        /// vdpOptions.json already in the state.
        /// </summary>
        public Task ApplyStateVdpData(State state, bool storeDataInState, DataSet dataSet, ItemsData itemsData)
        {
            return ApplyStateVdpData(state, storeDataInState, dataSet, itemsData, null);
        }

        /// <summary>
        /// If both dataSet and itemsData are null, neither branch runs and the state is left
        /// unchanged.
        /// </summary>
        public async Task ApplyStateVdpData(State state, bool storeDataInState, DataSet dataSet, ItemsData itemsData, VdpOptions options)
        {
            // Build-now path: state.Product is replaced by the built product, and nothing is
            // written to custom data.
            if (!storeDataInState &&
                (itemsData != null || dataSet != null))
            {
                state.Product = await ApplyVdpDataToProduct(state.Product, storeDataInState, options, dataSet, itemsData).ConfigureAwait(false);
            }

            // Store path: the data is checked first and only written to the state afterwards, so a
            // validation exception leaves the stored data as it was.
            if (storeDataInState && (dataSet != null || itemsData != null))
            {
                if (itemsData != null)
                {
                    // Only logs warnings about XML in plain Text values and never stops the call.
                    ItemsDataValidator.ValidateAndLog(itemsData, _logger);
                }
                await (_vdpProductBuilder as VdpProductBuilder).PreloadExternalImages(dataSet);
                await (_vdpProductBuilder as VdpProductBuilder).PreloadExternalImages(itemsData);

                if (itemsData != null)
                {
                    // Only itemsData is checked against the product's items; this throws
                    // ItemsDataValidationException when any result has Error set, which skips the
                    // SetStateVdpData call below.
                    await _itemsDataValidator.Validate(state.Product.GetAllItems(), itemsData).ConfigureAwait(false);
                }
                // Writes each given value and removes the key of each null one, so the stored data
                // ends up matching these arguments exactly.
                SetStateVdpData(state, dataSet, itemsData, options);
            }
        }

        public bool ContainsVdpData(State state)
        {
            return ContainsDataSet(state) || ContainsItemsData(state);
        }

        public DataSet GetDataSet(State state)
        {
            if (!ContainsDataSet(state))
                return null;

            // Reads the stored JSON string and parses it on every call, so each call returns a new
            // object.
            return _vdpDataSerializer.DeserializeDataSet(state.CustomData.GetDataString("dataSet.json"));
        }

        public ItemsData GetItemsData(State state)
        {
            if (!ContainsItemsData(state)) return null;

            return _vdpDataSerializer.DeserializeItemsData(state.CustomData.GetDataString("itemsData.json"));
        }

        /// <summary>
        /// Repeats the caller's condition; with storeDataInState true or no data it returns the
        /// product unchanged. A non-null dataSet wins even when itemsData is also given.
        /// </summary>
        private async Task<Product> ApplyVdpDataToProduct(Product product, bool storeDataInState, VdpOptions options, DataSet dataSet, ItemsData itemsData)
        {
            if (!storeDataInState && (dataSet != null || itemsData != null))
            {
                if (dataSet != null)
                {
                    _logger.TraceExt("build product with dataset begin...");
                    var result = await _vdpProductBuilder.BuildProductAsync(product, dataSet, options).ConfigureAwait(false);
                    _logger.TraceExt("build product with dataset end");
                    return result;
                }
                else
                {
                    _logger.TraceExt("build product with itemsData begin...");
                    var result = await _vdpProductBuilder.BuildProductAsync(product, itemsData, options).ConfigureAwait(false);
                    _logger.TraceExt("build product with itemsData end");
                    return result;
                }
            }
            return product;
        }

        public Product GetCombinedVdpProductFromState(State state)
        {
            // Blocks the calling thread until the async version finishes; GetResult rethrows the
            // original exception rather than an AggregateException.
            return GetCombinedVdpProductFromStateAsync(state).ConfigureAwait(false).GetAwaiter().GetResult();
        }

        public async Task<Product> GetCombinedVdpProductFromStateAsync(State state)
        {
            var vdpProducts = await GetVdpProductsFromStateAsync(state, SplitOptions.None).ConfigureAwait(false);
            // First throws InvalidOperationException if the sequence is empty; the items-data path
            // and the no-data path each return exactly one element.
            return vdpProducts.First().Product;
        }

        public async Task<IEnumerable<VdpProductData>> GetVdpProductsFromStateAsync(State state, SplitOptions splitOptions)
        {
            Product product = state.Product;
            VdpOptions vdpOptions = null;

            // Options are optional: without the key, null options are passed to the builder.
            if (state.CustomData.ContainsKey("vdpOptions.json"))
            {
                vdpOptions = _vdpDataSerializer.DeserializeVdpOptions(state.CustomData.GetDataString("vdpOptions.json"));
            }

            // Checked before items data, so a stored data set takes precedence and any stored
            // itemsData.json is ignored in this call.
            if (ContainsDataSet(state))
            {
                var dataSet = _vdpDataSerializer.DeserializeDataSet(state.CustomData.GetDataString("dataSet.json"));
                
                return await _vdpProductBuilder.BuildProductsAsync(product, dataSet, vdpOptions, splitOptions).ConfigureAwait(false);
            }
            else if (ContainsItemsData(state))
            {
                var itemsData = _vdpDataSerializer.DeserializeItemsData(state.CustomData.GetDataString("itemsData.json"));
                var vdpProduct = await _vdpProductBuilder.BuildProductAsync(product, itemsData, vdpOptions).ConfigureAwait(false);
                // Items data always yields a single product, paired with the items data that built
                // it.
                return new[] { new VdpProductData(vdpProduct, itemsData) }; 
            }

            // No stored data: the state's own product is returned as is, with no items data.
            return new[] { new VdpProductData(product, null) }; ;
        }

        public void SetStateVdpData(State spState, DataSet dataSet, ItemsData itemsData)
        {
            SetStateVdpData(spState, dataSet, itemsData, null);
        }

        /// <summary>
        /// Each of the three keys is set or removed on its own; for example, (dataSet, null, null)
        /// stores dataSet.json and removes itemsData.json and vdpOptions.json.
        /// </summary>
        public void SetStateVdpData(State spState, DataSet dataSet, ItemsData itemsData, VdpOptions options)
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

            if (options != null)
            {
                spState.CustomData.AddData("vdpOptions.json", _vdpDataSerializer.SerializeVdpOptions(options));
            }
            else
            {
                spState.CustomData.Remove("vdpOptions.json");
            }
        }

        /// <summary>
        /// Data is considered present when the key exists, whatever its content.
        /// </summary>
        private bool ContainsDataSet(State state)
        {
            return state.CustomData.ContainsKey("dataSet.json");
        }

        private bool ContainsItemsData(State state)
        {
            return state.CustomData.ContainsKey("itemsData.json");
        }
    }
}
