/*
 * Declares the VDP service contract: it applies or stores data sets and items data on a State,
 * reports and reads back stored data, and builds products from it. Synchronous and Task-returning
 * forms sit side by side, and the overloads without options take no VdpOptions.
 */
namespace Dalrivex.DesignAtoms.VDP
{
    using System.Collections.Generic;
    using System.Threading.Tasks;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    using Model;
    using Model.Items;

    public interface IVdpService
    {
        Product GetCombinedVdpProductFromState(State state);

        Task<Product> GetCombinedVdpProductFromStateAsync(State state);

        Task<IEnumerable<VdpProductData>> GetVdpProductsFromStateAsync(State state, SplitOptions splitOptions);

        void SetStateVdpData(State spState, DataSet dataSet, ItemsData itemsData);

        void SetStateVdpData(State spState, DataSet dataSet, ItemsData itemsData, VdpOptions options);

        Task ApplyStateVdpData(State state, bool storeDataInState, DataSet dataSet, ItemsData itemsData);

        Task ApplyStateVdpData(State state, bool storeDataInState, DataSet dataSet, ItemsData itemsData, VdpOptions options);

        bool ContainsVdpData(State state);

        DataSet GetDataSet(State state);

        ItemsData GetItemsData(State state);
    }

    /// <summary>
    /// Passed through to the product builder's BuildProductsAsync;
    /// GetCombinedVdpProductFromStateAsync always passes None and keeps only the first product.
    /// </summary>
    public enum SplitOptions
    {
        None,
        SurfaceData,
        ItemsData,
    }
}
