/*
 * Converts System.Drawing.PointF to and from a JSON object with X and Y members.
 */
using System;
using System.Drawing;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrivex.DesignAtoms.Serialization.Json
{
    public class PointFConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            PointF point = (PointF) value;
            // A fresh serializer with default settings keeps the names "X" and "Y" untouched by
            // the outer contract resolver, which matches the exact keys ReadJson looks for.
            var s = new JsonSerializer();
            s.Serialize(writer, new {point.X, point.Y});
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                // A JSON null reads as the point (0, 0).
                return new PointF();
            }

            PointF value = new PointF();
            var jsonObject = (JObject) serializer.Deserialize(reader);

            // Keys match case-sensitively. Unknown keys are ignored and a missing one stays 0, so
            // {"Y":2} gives (0, 2). A token that is not an object fails the JObject cast.
            foreach (var property in jsonObject)
            {
                switch (property.Key)
                {
                    case "X":
                        value.X = property.Value.Value<float>();
                        break;
                    case "Y":
                        value.Y = property.Value.Value<float>();
                        break;
                }
            }

            return value;
        }

        public override bool CanConvert(Type objectType)
        {
            return (objectType == typeof(PointF));
        }
    }
}
