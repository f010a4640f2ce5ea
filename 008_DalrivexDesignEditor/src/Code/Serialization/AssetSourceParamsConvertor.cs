using System;
using System.Linq;
using Dalrivex.DesignEditor.Code.Configuration.SourceConfig;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrivex.DesignEditor.Code.Serialization
{
    /// <summary>
    /// Reads an asset source's parameters as the AssetSourceParams subclass its "type" field
    /// names, and as RemoteSourceParams (the parameters of a remote source, which can be merged)
    /// when it names none.
    /// </summary>
    public class AssetSourceParamsConvertor : JsonConverter
    {
        public override bool CanWrite => false;

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(AssetSourceParams);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            var jObject = JObject.Load(reader);
            var typeName = jObject.GetValue("type", StringComparison.OrdinalIgnoreCase)?.Value<string>();
            var type = typeName == null
                ? typeof(RemoteSourceParams)
                : typeof(AssetSourceParams).Assembly.GetTypes().FirstOrDefault(t =>
                      typeof(AssetSourceParams).IsAssignableFrom(t)
                      && t.Namespace == typeof(AssetSourceParams).Namespace
                      && (string.Equals(t.Name, typeName, StringComparison.OrdinalIgnoreCase)
                          || string.Equals(t.Name, typeName + "SourceParams", StringComparison.OrdinalIgnoreCase)));
            if (type == null)
            {
                throw new JsonSerializationException($"Unknown asset source type '{typeName}'");
            }

            var result = (AssetSourceParams)Activator.CreateInstance(type);
            serializer.Populate(jObject.CreateReader(), result);
            return result;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
