/*
 * Newtonsoft JSON converter for the FileFormat enum. It writes the enum's ToString text and reads
 * strings case-insensitively, with "jpg" accepted as "jpeg". A null token gives null, and text
 * that fails to parse or parses to the enum's default value falls back to the existing value.
 */
using System;
using Dalrivex.GraphicsMill.Codecs;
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
                return null;

            var value = reader.Value.ToString();
            if (String.Equals(value, "jpg", StringComparison.InvariantCultureIgnoreCase))
                value = "jpeg";

            FileFormat parsedValue;
            // Enum.TryParse also accepts numeric text, and the default-value check rejects a parse
            // that lands on the enum's default member.
            if (Enum.TryParse(value, true, out parsedValue) && parsedValue != default(FileFormat))
                return parsedValue;

            return (FileFormat)existingValue;
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof (FileFormat);
        }
    }
}
