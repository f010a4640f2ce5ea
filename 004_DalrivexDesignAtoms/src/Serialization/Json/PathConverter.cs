/*
 * Writes a Path as an object holding its SVG string, or as null for an empty path. Reads either
 * that object form or a bare SVG string. Because empty paths are written as null, they come back
 * as null rather than as an empty Path.
 */
using System;
using Dalrivex.DesignAtoms.Model.Math;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrivex.DesignAtoms.Serialization.Json
{
    public class PathConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var path = (Path)value;
            if (path.IsEmpty)
            {
                writer.WriteNull();
                return;
            }

            var jPath = new JObject
            {
                ["path"] = path.ToSvgString()
            };

            // A fresh serializer writes the small object, independent of the caller's converters.
            var jsonSerializer = new JsonSerializer(); 
            jsonSerializer.Serialize(writer, jPath);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            string svgString;
            // A bare string token is parsed directly as SVG.
            if (reader.TokenType == JsonToken.String)
            {
                var rawPath = (string)reader.Value;
                if(rawPath == null)
                    return null;

                return Path.FromSvgString(rawPath);
            }
            else
            {
                var jObject = JObject.Load(reader);
                svgString = jObject["path"]?.Value<string>();
                // An object without a string "path" property falls through to the exception below.
                if (svgString != null)
                {
                    return Path.FromSvgString(svgString);
                }
            }
            throw new InvalidOperationException("Incorrect path format");
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof (Path);
        }
    }
}
