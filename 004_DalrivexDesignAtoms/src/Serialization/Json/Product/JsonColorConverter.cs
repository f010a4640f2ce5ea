/*
 * Maps Color values to and from JSON, writing each color as the object IColorSerializer produces
 * and reading a JSON object, a web color string or null. An object is offered to
 * IGmColorSerializer first and falls back to IColorSerializer only when the first declines, so an
 * object both accept is read in the gm form. Both serializers come in through the constructor.
 */
using System;
using System.Runtime.Serialization;
using Dalrivex.DesignAtoms.Model.Color;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrivex.DesignAtoms.Serialization.Json.Product
{
    public class JsonColorConverter : JsonConverter
    {
        private readonly IColorSerializer _colorSerializer;
        private readonly IGmColorSerializer _gmColorSerializer;

        public JsonColorConverter(IColorSerializer colorSerializer, IGmColorSerializer gmColorSerializer)
        {
            _colorSerializer = colorSerializer;
            _gmColorSerializer = gmColorSerializer;
        }

        public override bool CanConvert(Type objectType)
        {
            // IsAssignableFrom makes the converter apply to Color and to any type derived from it.
            return typeof(Color).IsAssignableFrom(objectType);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            JObject colorJObject = SerializeColorObject((Color)value);
            colorJObject.WriteTo(writer);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            JsonToken currentToken = reader.TokenType;
            switch (currentToken)
            {
                case JsonToken.StartObject:
                    JObject colorJObject = JObject.Load(reader);
                    return DeserializeColorObject(colorJObject);
                case JsonToken.String:
                    string colorJson = (string)reader.Value;
                    // A plain string is parsed as a web color by ColorUtils rather than by either
                    // injected serializer.
                    return ColorUtils.ParseWebColor(colorJson);
                case JsonToken.Null:
                    return null;
            }
            // Any other token, such as a number, a boolean or an array, ends up here.
            throw new SerializationException($"Unexpected token type ${reader.TokenType} while deserializing color");
        }

        public JObject SerializeColorObject(Color color)
        {
            return _colorSerializer.SerializeColor(color);
        }

        private Color DeserializeColorObject(JObject colorJObject)
        {
            if (_gmColorSerializer.CanDeserializeGmColor(colorJObject))
            {
                return _gmColorSerializer.DeserializeGmColor(colorJObject);
            }
            if (_colorSerializer.CanDeserializeColor(colorJObject))
            {
                return _colorSerializer.DeserializeColor(colorJObject);
            }
            // Thrown when neither serializer recognises the object's shape.
            throw new ArgumentException("Could not deserialize received object");
        }
    }
}
