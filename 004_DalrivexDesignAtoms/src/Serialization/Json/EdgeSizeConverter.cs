/*
 * Reads an EdgeSize either from an object with separate horizontal and vertical values or from a
 * single number, and is used for reading only.
 */
using System;
using Dalrivex.DesignAtoms.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrivex.DesignAtoms.Serialization.Json
{
    public class EdgeSizeConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.StartObject)
            {
                JObject jObject = (JObject) serializer.Deserialize(reader);
                if (jObject.Type != JTokenType.Object)
                {
                    throw new InvalidOperationException();
                }

                float horizontal = 0;
                float vertical = 0;

                // Keys match case-sensitively and any other key is ignored. A missing key stays 0,
                // so {"horizontal": 2} gives EdgeSize(2, 0).
                foreach (var pair in jObject)
                {
                    switch (pair.Key)
                    {
                        case "horizontal":
                            horizontal = pair.Value.Value<float>();
                            break;
                        case "vertical":
                            vertical = pair.Value.Value<float>();
                            break;
                    }
                }

                return new EdgeSize(horizontal, vertical);
            }

            // Any token other than an object is read as one float. For example, 3 becomes new
            // EdgeSize(3).
            return new EdgeSize(serializer.Deserialize<float>(reader));
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(EdgeSize);
        }

        /// <summary>
        /// With CanWrite false, Json.NET does not call the throwing WriteJson when serializing.
        /// </summary>
        public override bool CanWrite => false;
    }
}
