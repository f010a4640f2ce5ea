/*
 * Turns products and single items into JSON strings and back. The settings are built once from the
 * configured defaults plus ProductJsonConverter. Serialize, SerializeItem and both Deserialize
 * overloads reuse those settings. DeserializeItem requests separate settings in which the product
 * converter is replaced by the converters it reports as internal.
 */
using Dalrivex.DesignAtoms.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrivex.DesignAtoms.Serialization.Json.Product
{
    public class ProductSerializer : IProductSerializer
    {
        private readonly JsonSerializerSettings _serializerSettings;
        private readonly ProductJsonConverter _productJsonConverter;
        private readonly IConfiguration _configuration;

        public ProductSerializer(IConfiguration configuration, ProductJsonConverter productJsonConverter)
        {
            _configuration = configuration;
            // Built once here and reused by every method except DeserializeItem.
            _serializerSettings = GetSerializerSettings(configuration, productJsonConverter);
            _productJsonConverter = productJsonConverter;
        }

        private static JsonSerializerSettings GetSerializerSettings(IConfiguration configuration, ProductJsonConverter productJsonConverter)
        {
            var settings = DefaultJsonSettings.Get(configuration);
            settings.Converters.Add(productJsonConverter);
            return settings;
        }

        public string Serialize(Model.Product product)
        {
            return JsonConvert.SerializeObject(product, _serializerSettings);
        }

        public string SerializeItem(Model.Items.Item modelComponent)
        {
            // Items are written with the full product settings, ProductJsonConverter included.
            return JsonConvert.SerializeObject(modelComponent, _serializerSettings);
        }

        public Model.Items.Item DeserializeItem(string json)
        {
            // A second settings object is requested rather than editing _serializerSettings, which
            // the other methods keep using.
            var itemSerializerSettings = GetSerializerSettings(_configuration, _productJsonConverter);
            itemSerializerSettings.Converters.Remove(_productJsonConverter);
            // The internal converters are appended after the default ones, in the order
            // GetInternalConverters yields them.
            foreach (var converter in _productJsonConverter.GetInternalConverters())
            {
                itemSerializerSettings.Converters.Add(converter);
            }
            return JsonConvert.DeserializeObject<Model.Items.Item>(json, itemSerializerSettings);
        }

        public Model.Product Deserialize(JObject json)
        {
            // A serializer is created on each call from the shared settings, since ToObject needs
            // a JsonSerializer and not settings.
            var serializer = JsonSerializer.Create(_serializerSettings);
            return json.ToObject<Model.Product>(serializer);
        }

        public Model.Product Deserialize(string json)
        {
            return JsonConvert.DeserializeObject<Model.Product>(json, _serializerSettings);
        }
    }
}
