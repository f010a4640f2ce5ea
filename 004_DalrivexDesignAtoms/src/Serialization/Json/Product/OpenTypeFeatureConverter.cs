/*
 * Converts OpenTypeFeature to an object holding the tag as a string and an integer value. Reading
 * parses the tag back into the enum, ignoring case.
 */
using System;
using Dalrivex.DesignAtoms.Model.Items;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrivex.DesignAtoms.Serialization.Json.Product
{
    public class OpenTypeFeatureConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var openTypeFeature = (OpenTypeFeature)value;
            serializer.Serialize(writer, new
            {
                tag = openTypeFeature.Tag.ToString(),
                value = openTypeFeature.Value
            });
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var obj = JObject.Load(reader);
            // The parse ignores case, so "liga" and "LIGA" give the same tag; text matching no
            // member makes Enum.Parse throw.
            return new OpenTypeFeature((OpenTypeFeatureTag)Enum.Parse(typeof(OpenTypeFeatureTag), obj["tag"].ToString(), true),
                obj["value"].ToObject<int>());
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(OpenTypeFeature);
        }
    }
}
