/*
 * Writes a RectangleF as an object with lower-case x, y, width and height, and reads such objects
 * back with keys matched case-insensitively.
 */
using System;
using System.Drawing;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrivex.DesignAtoms.Serialization.Json
{
    public class RectangleFConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var rect = (RectangleF)value;
            serializer.Serialize(writer, new
            {
                x = rect.X,
                y = rect.Y,
                width = rect.Width,
                height = rect.Height
            });
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A JSON null yields null, which fits only the Nullable<RectangleF> type that
            // CanConvert also claims.
            if (reader.TokenType == JsonToken.Null)
                return null;

            var rect = new RectangleF();

            var obj = (JObject)serializer.Deserialize(reader);
            foreach (var token in obj)
            {
                // Keys are lower-cased and left/top are accepted as aliases for x/y; unknown keys
                // are skipped and missing ones stay 0, so {"Left":5,"Top":7,"Width":10} reads as X
                // 5, Y 7, Width 10, Height 0.
                switch (token.Key.ToLower())
                {
                    case "left":
                    case "x":
                        rect.X = token.Value.Value<float>();
                        break;

                    case "top":
                    case "y":
                        rect.Y = token.Value.Value<float>();
                        break;

                    case "width":
                        rect.Width = token.Value.Value<float>();
                        break;

                    case "height":
                        rect.Height = token.Value.Value<float>();
                        break;
                }
            }

            return rect;
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(RectangleF) ||
                    objectType == typeof(Nullable<RectangleF>);
        }

    }
}
