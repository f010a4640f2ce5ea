using System;
using Dalrivex.DesignEditor.Code.IframeApiModel;
using Dalrivex.DesignEditor.Code.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrivex.DesignEditor.Code.Serialization
{
    /// <summary>
    /// Reads one product of a request: a string is the id of a saved state, an object a product
    /// definition, which keeps its JSON text too.
    /// </summary>
    public class ProductDefinitionItemConverter : JsonConverter
    {
        public override bool CanWrite => false;

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(ProductDefinitionsItem);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return ReadItem(JToken.Load(reader), serializer);
        }

        internal static ProductDefinitionsItem ReadItem(JToken token, JsonSerializer serializer)
        {
            switch (token.Type)
            {
                case JTokenType.Null:
                    return null;
                case JTokenType.String:
                    return new ProductDefinitionsItem { StateId = token.Value<string>() };
                case JTokenType.Object:
                    return new ProductDefinitionsItem
                    {
                        ProductDefinition = token.ToObject<ProductDefinition>(serializer),
                        ProductDefinitionJson = token.ToString(Formatting.None)
                    };
                default:
                    throw new JsonSerializationException($"A product definition or a state id was expected, not {token.Type}");
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Reads the products of a request: an array of product definitions and state ids, or a single
    /// one.
    /// </summary>
    public class ProductDefinitionsCollectionConverter : JsonConverter
    {
        public override bool CanWrite => false;

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(ProductDefinitionsCollection);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var token = JToken.Load(reader);
            if (token.Type == JTokenType.Null)
            {
                return null;
            }

            var collection = new ProductDefinitionsCollection();
            if (token is JArray array)
            {
                foreach (var item in array)
                {
                    collection.Add(ProductDefinitionItemConverter.ReadItem(item, serializer));
                }
            }
            else
            {
                collection.Add(ProductDefinitionItemConverter.ReadItem(token, serializer));
            }
            return collection;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
