/*
 * Converts Margin to and from JSON. Writing always emits an object with four lowercase side keys.
 * Reading accepts null, a bare number applied through the one-argument constructor, or an object.
 * In an object, "horizontal" and "vertical" act as shorthands that a specific side overrides, keys
 * match case-insensitively, and any side left unset becomes 0.
 */
using System;
using Dalrivex.DesignAtoms.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrivex.DesignAtoms.Serialization.Json.Product
{
    public class MarginConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var margin = (Margin)value;

            // The shorthand keys are never written, only the four explicit sides.
            serializer.Serialize(writer, new
            {
                left = margin.Left,
                top = margin.Top,
                right = margin.Right,
                bottom = margin.Bottom,
            });
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            if (reader.TokenType != JsonToken.StartObject)
            {
                // Any non-object token is read as one float, e.g. 5 gives new Margin(5).
                return new Margin(serializer.Deserialize<float>(reader));
            }

            var marginObject = serializer.Deserialize<JObject>(reader);

            float? horizontalMargin = null;
            float? verticalMargin = null;

            float? leftMargin = null;
            float? topMargin = null;
            float? rightMargin = null;
            float? bottomMargin = null;

            foreach (var marginProperty in marginObject)
            {
                // Lowercasing makes "Left" and "LEFT" match "left"; keys not listed are ignored.
                switch (marginProperty.Key.ToLower())
                {
                    case "horizontal":
                        horizontalMargin = marginProperty.Value.Value<float>();
                        break;
                    case "vertical":
                        verticalMargin = marginProperty.Value.Value<float>();
                        break;

                    case "left":
                        leftMargin = marginProperty.Value.Value<float>();
                        break;
                    case "top":
                        topMargin = marginProperty.Value.Value<float>();
                        break;
                    case "right":
                        rightMargin = marginProperty.Value.Value<float>();
                        break;
                    case "bottom":
                        bottomMargin = marginProperty.Value.Value<float>();
                        break;
                }
            }

            // For example {"horizontal": 10, "left": 4} gives left 4, right 10, top 0, bottom 0.
            var left = leftMargin ?? horizontalMargin ?? 0;
            var top = topMargin ?? verticalMargin ?? 0;
            var right = rightMargin ?? horizontalMargin ?? 0;
            var bottom = bottomMargin ?? verticalMargin ?? 0;

            return new Margin(left, top, right, bottom);
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(Margin);
        }
    }
}
