/*
 * Builds products from a source surface or product plus VDP data given as SurfaceData, DataSet or
 * ItemsData, with or without VdpOptions. Each of these combinations has both an async and a
 * synchronous form. Only BuildProductsAsync yields several results, as VdpProductData split
 * according to SplitOptions.
 */
namespace Dalrivex.DesignAtoms.VDP
{
    using System.Collections.Generic;
    using System.Threading.Tasks;

    using Dalrivex.DesignAtoms.Model;

    public interface IVdpProductBuilder
    {
        Task<Product> BuildProductAsync(Surface sourceSurface, SurfaceData data);

        Task<Product> BuildProductAsync(Surface sourceSurface, SurfaceData data, VdpOptions options);

        Task<Product> BuildProductAsync(Product sourceProduct, DataSet data);

        Task<Product> BuildProductAsync(Product sourceProduct, DataSet data, VdpOptions options);

        /// <summary>
        /// This is the only overload returning many products, and it has no synchronous
        /// counterpart.
        /// </summary>
        Task<IEnumerable<VdpProductData>> BuildProductsAsync(Product sourceProduct, DataSet data, VdpOptions options, SplitOptions splitOptions);

        Task<Product> BuildProductAsync(Product sourceProduct, ItemsData itemsData);

        Task<Product> BuildProductAsync(Product sourceProduct, ItemsData itemsData, VdpOptions options);

        /// <summary>
        /// The synchronous overloads mirror the six async single-product ones parameter for
        /// parameter.
        /// </summary>
        Product BuildProduct(Surface sourceSurface, SurfaceData data);

        Product BuildProduct(Surface sourceSurface, SurfaceData data, VdpOptions options);

        Product BuildProduct(Product sourceProduct, DataSet data);

        Product BuildProduct(Product sourceProduct, DataSet data, VdpOptions options);

        Product BuildProduct(Product sourceProduct, ItemsData itemsData);

        Product BuildProduct(Product sourceProduct, ItemsData itemsData, VdpOptions options);
    }
}
