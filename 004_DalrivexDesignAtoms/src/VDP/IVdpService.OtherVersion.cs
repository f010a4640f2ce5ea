/*
 * Declares the VDP service contract on State objects: applying or storing data sets and items
 * data, checking and reading stored data, and building one combined product or a sequence of
 * VdpProductData from a state.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Serialization.Json;

namespace Dalrivex.DesignAtoms.VDP
{
    public interface IVdpService
    {
        Task ApplyStateVdpData(State state, bool storeDataInState, DataSet dataSet, ItemsData itemsData);
        Task ApplyStateVdpData(State state, bool storeDataInState, DataSet dataSet, ItemsData itemsData, VdpOptions options);
        bool ContainsVdpData(State state);
        DataSet GetDataSet(State state);
        ItemsData GetItemsData(State state);
        Product GetCombinedVdpProductFromState(State state);
        Task<Product> GetCombinedVdpProductFromStateAsync(State state);
        /// <summary>
        /// Each returned VdpProductData pairs a built product with the items data used for it.
        /// </summary>
        Task<IEnumerable<VdpProductData>> GetVdpProductsFromStateAsync(State state, SplitOptions splitOptions);
        void SetStateVdpData(State spState, DataSet dataSet, ItemsData itemsData);
        void SetStateVdpData(State spState, DataSet dataSet, ItemsData itemsData, VdpOptions options);
    }
}
