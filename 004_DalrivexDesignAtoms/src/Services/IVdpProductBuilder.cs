/*
 * Sets the contract for making a variable-data product from a template and data, in three input
 * shapes: one surface with a list of data entries, a whole product with a data set, or a whole
 * product with one set of item data. Each shape has an awaitable form and a blocking form, and the
 * image folder paths are optional.
 */
using Dalrivex.DesignAtoms.Model;
using System.Threading.Tasks;

namespace Dalrivex.DesignAtoms.Services
{
    public interface IVdpProductBuilder
    {
        Task<Product> BuildProductAsync(Surface sourceSurface, SurfaceData data, string publicImagesFolderPath = null, string userImagesFolderPath = null);
        Task<Product> BuildProductAsync(Product sourceProduct, DataSet data, string publicImagesFolderPath = null, string userImagesFolderPath = null);
        Task<Product> BuildProductAsync(Product sourceProduct, ItemsData itemsData, string publicImagesFolderPath = null, string userImagesFolderPath = null);

        Product BuildProduct(Surface sourceSurface, SurfaceData data, string publicImagesFolderPath = null, string userImagesFolderPath = null);
        Product BuildProduct(Product sourceProduct, DataSet data, string publicImagesFolderPath = null, string userImagesFolderPath = null);
        Product BuildProduct(Product sourceProduct, ItemsData itemsData, string publicImagesFolderPath = null, string userImagesFolderPath = null);
    }
}
