/*
 * Writes an RgbColor as a web color string via ColorUtils and reads it back from such a string,
 * while other tokens are deserialized normally.
 */
using System;
using Dalrivex.DesignAtoms.Model.Color;
using Newtonsoft.Json;

namespace Dalrivex.DesignAtoms.Serialization.Json
{
    public class RgbColorConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var color = (RgbColor)value;
            serializer.Serialize(writer, ColorUtils.ConvertToWebColor(color));
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            try
            {
                // Removed so the non-string branch does not route back into this converter; it is
                // re-added in finally.
                serializer.Converters.Remove(this);
                // reader.Value is null for tokens such as an object start, which then take default
                // deserialization.
                return reader.Value == null
                    ? serializer.Deserialize(reader, objectType)
                    : ColorUtils.ParseWebColor((string) reader.Value);
            }
            catch
            {
                // Any failure yields existingValue when it is a Color, otherwise null.
                return existingValue as Color;
            }
            finally
            {
                serializer.Converters.Add(this);
            }
        }

        public override bool CanConvert(Type objectType)
        {
            return typeof(RgbColor).IsAssignableFrom(objectType);
        }
    }
}
