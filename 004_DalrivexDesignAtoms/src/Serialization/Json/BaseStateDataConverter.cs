/*
 * Turns state data into a small JSON object with a "type" name and a "value", and back. String
 * data keeps its text, while any other data is written as the Base64 of its data stream. Reading
 * rebuilds only the "string" and "stream" kinds; any other type name, or a missing property, comes
 * back as null.
 */
#region

using System;
using System.IO;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.Model.CustomData;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

#endregion

namespace Dalrivex.DesignAtoms.Serialization.Json
{
    public class BaseStateDataConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value is StringStateData)
            {
                var stringStateData = (StringStateData)value;
                var typeName = stringStateData.GetDataType();
                serializer.Serialize(writer,
                    new
                    {
                        type = typeName,
                        value = stringStateData.GetData(),
                    });
            }
            else
            {
                var b = (BaseStateData)value;
                var typeName = b.GetDataType();
                // The stream is read into Base64 inside the using block and disposed once this
                // object is written; for example, a 3-byte stream becomes a 4-character value.
                using (var stream = b.GetDataStream())
                {
                    var t = new
                    {
                        type = typeName,
                        value = stream.ToBase64()
                    };
                    serializer.Serialize(writer, t);
                }
            }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var data = JObject.Load(reader);
            // Both property names match case-insensitively, so "Type" or "VALUE" also work, and a
            // missing one gives null instead of an exception.
            if (!(data.TryGetValue("type", StringComparison.InvariantCultureIgnoreCase, out var typeToken) &&
                  data.TryGetValue("value", StringComparison.InvariantCultureIgnoreCase, out var value)))
            {
                return null;
            }

            var type = typeToken.Value<string>();
            var stringValue = value.Value<string>();

            if (String.Equals(type, "string", StringComparison.InvariantCultureIgnoreCase))
            {
                return new StringStateData(stringValue);
            }

            if (String.Equals(type, "stream", StringComparison.InvariantCultureIgnoreCase))
            {
                // The decoded bytes back a new MemoryStream, and malformed Base64 makes
                // FromBase64String throw a FormatException.
                return new StreamStateData(new MemoryStream(System.Convert.FromBase64String(stringValue)));
            }

            return null;
        }

        public override bool CanConvert(Type objectType)
        {
            return typeof(BaseStateData).IsAssignableFrom(objectType);
        }
    }
}
