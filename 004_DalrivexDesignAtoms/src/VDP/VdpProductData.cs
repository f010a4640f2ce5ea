/*
 * Pairs a built product with its items data; the service sets FirstItemsData to the parsed items
 * data, or null when the state holds none.
 */
using Dalrivex.DesignAtoms.Model;

namespace Dalrivex.DesignAtoms.VDP
{
    public class VdpProductData
    {

        public VdpProductData(Product product, ItemsData firstItemsData)
        {
            Product = product;
            FirstItemsData = firstItemsData;
        }

        public Product Product { get; set; }
        public ItemsData FirstItemsData { get; set; }
    }
}
