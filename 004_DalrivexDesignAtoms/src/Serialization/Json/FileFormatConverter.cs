/*
 * Writes a FileFormat as its member name and reads it back from a string, ignoring case and
 * treating "jpg" as "jpeg", so "JPG" is parsed as "jpeg". A null token gives null, and text that
 * does not parse, or parses to None, falls back to the existing value.
 */
using System;
using Dalrivex.DesignAtoms.Model.Configuration;
using Newtonsoft.Json;

namespace Dalrivex.DesignAtoms.Serialization.Json
{
    public class FileFormatConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            serializer.Serialize(writer, value.ToString());
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, 
            JsonSerializer serializer)
        {
            if (reader.Value == null)
            {
                return null;
            }
            var rawValue = reader.Value.ToString();
            if (string.Equals(rawValue, "jpg", StringComparison.InvariantCultureIgnoreCase))
            {
                rawValue = "jpeg";
            }
            if (Enum.TryParse<FileFormat>(rawValue, true, out var result) && result != FileFormat.None)
            {
                return result;
            }
            return (FileFormat)existingValue;
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(FileFormat);
        }
    }
}
