/*
 * Sets the contract for turning a product and its variable data into a saved state and back:
 * creating the state with the data either expanded or stored beside the product, rebuilding the
 * product from such a state, and writing the data into a state.
 */
using System.Threading.Tasks;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Configuration.RenderingConfig;
using Dalrivex.DesignAtoms.Model;

namespace Dalrivex.DesignAtoms.Services
{
    public interface IVdpService
    {
        Task<State> CreateVdpStateAsync(Product product, ProductThemeConfig productTheme, DataSet dataSet, ItemsData itemsData, RenderingConfig renderingConfig, bool storeDataInState, string publicImagesFolderPath, string userImagesFolderPath);
        Product GetVdpProductFromState(State state, string publicImagesFolderPath, string userImagesFolderPath);
        Task<Product> GetVdpProductFromStateAsync(State state, string publicImagesFolderPath, string userImagesFolderPath);
        void SetStateVdpData(State spState, DataSet dataSet, ItemsData itemsData);
    }
}
