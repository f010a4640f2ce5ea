/*
 * Reads a ProductThemeConfig from a JSON object in which every property value is a string or an
 * object. Each value is stored in the config under its property name, with objects converted to
 * Model.ItemData. Any failure, including the shape checks in TryReadJson, is rethrown as
 * ProductThemeConfigSerializationException with the original as inner exception. Writing is not
 * supported.
 */
using System;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Exceptions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrivex.DesignAtoms.Serialization.Json
{
    class ProductThemeConfigConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(ProductThemeConfig);
        }
        
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            try
            {
                ProductThemeConfig productThemeConfig;
                productThemeConfig = TryReadJson(reader);
                
                return productThemeConfig;
            }
            catch (Exception e)
            {
                throw new ProductThemeConfigSerializationException("Unable to read Json. See inner exception.", e);
            }
        }

        private ProductThemeConfig TryReadJson(JsonReader reader)
        {
            // The reader must be positioned on the object's start token; JObject.Load then
            // consumes the whole object.
            if (reader.TokenType != JsonToken.StartObject)
            {
                throw new JsonSerializationException("Unexpected token! The ProductThemeConfig must be the Object.");
            }

            var result = new ProductThemeConfig();

            var json = JObject.Load(reader);

            foreach (var jProperty in json.Properties())
            {
                var token = jProperty.Value;

                switch (token.Type)
                {
                    case JTokenType.String:
                        result[jProperty.Name] = token.Value<string>();
                        break;

                    case JTokenType.Object:
                        // This ToObject call uses a default serializer, not the one passed to
                        // ReadJson, so the caller's converters and settings do not apply to
                        // ItemData.
                        result[jProperty.Name] = token.ToObject<Model.ItemData>();
                        break;

                    // Numbers, booleans, arrays and nulls are all rejected, so {"a":1} throws. An
                    // empty object yields an empty config.
                    default:
                        throw new JsonSerializationException(
                            $"Unexpected token! The property '{jProperty.Name}' must be string or Object.");
                }
            }

            return result;
        }

        public override bool CanWrite => false;

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotImplementedException();
        }
    }
}
