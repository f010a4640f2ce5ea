/*
 * Converts a whole product or a single item to a JSON string and back. A product can also be read
 * from an already parsed JObject.
 */
namespace Dalrivex.DesignAtoms.Serialization.Json.Product
{
    using Dalrivex.DesignAtoms.Model;
    using Dalrivex.DesignAtoms.Model.Items;

    using Newtonsoft.Json.Linq;

    public interface IProductSerializer
    {
        string Serialize(Product product);

        Product Deserialize(string json);

        Product Deserialize(JObject json);

        string SerializeItem(Item modelComponent);

        Item DeserializeItem(string json);
    }
}
