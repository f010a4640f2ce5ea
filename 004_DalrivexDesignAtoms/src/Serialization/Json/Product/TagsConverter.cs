/*
 * Write-only converter that writes any value with a freshly constructed JsonSerializer, so the
 * calling serializer's settings and converters do not apply to that value or anything nested in
 * it.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrivex.DesignAtoms.Serialization.Json.Product
{
    public class TagsConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // The new serializer has default settings, so custom converters and naming rules of
            // the outer serializer are not used here.
            new JsonSerializer().Serialize(writer, value);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override bool CanConvert(Type objectType)
        {
            // Matches every type, so it takes effect wherever it is attached or registered.
            return true;
        }
        
        public override bool CanRead
        {
            // With CanRead false, Json.NET reads values itself and the throwing ReadJson is not
            // called.
            get { return false;}
        }
        
        public override bool CanWrite
        {
            get { return true;}
        }
    }
}
