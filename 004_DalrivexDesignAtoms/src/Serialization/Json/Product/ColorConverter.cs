/*
 * Lets Json.NET read and write the model Color type and any of its subclasses. Writing hands the
 * color to the color serializer and writes out the JSON object it returns. Reading accepts a JSON
 * object, a web color string or null, and any other token throws SerializationException. A JSON
 * object is offered first to the graphics-library color serializer and then to the model one, so
 * when both would accept an object the first one wins.
 */
using Dalrivex.DesignAtoms.Model.Color;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Runtime.Serialization;

namespace Dalrivex.DesignAtoms.Serialization.Json.Product
{
    public class ColorConverter : JsonConverter
    {
        private readonly IColorSerializer _colorSerializer;
        private readonly IGmColorSerializer _gmColorSerializer;

        public ColorConverter(IColorSerializer colorSerializer, IGmColorSerializer gmColorSerializer)
        {
            _colorSerializer = colorSerializer;
            _gmColorSerializer = gmColorSerializer;
        }

        public override bool CanConvert(Type objectType) 
            => typeof(Model.Color.Color).IsAssignableFrom(objectType);

        public override void WriteJson(
            JsonWriter writer, 
            object value, 
            JsonSerializer serializer)
            => SerializeColorObject((Model.Color.Color)value).WriteTo(writer);

        public override object ReadJson(
            JsonReader reader,
            Type objectType,
            object existingValue, 
            JsonSerializer serializer)
        {
            switch (reader.TokenType)
            {
                case JsonToken.StartObject:
                    // JObject.Load consumes the whole object, which leaves the reader on its end
                    // token, as Json.NET expects after ReadJson.
                    var jsonObj = JObject.Load(reader);
                    return DeserializeColorObject(jsonObj);
                case JsonToken.String:
                    return ColorUtils.ParseWebColor((string)reader.Value);
                case JsonToken.Null:
                    return null;
                default:
                    string message = $"Unexpected token type ${reader.TokenType} while deserializing color";
                    throw new SerializationException(message);
            }
        }

        public JObject SerializeColorObject(Model.Color.Color color) 
            => _colorSerializer.SerializeColor(color);

        private Model.Color.Color DeserializeColorObject(JObject colorJObject)
        {
            if (_gmColorSerializer.CanDeserializeGmColor(colorJObject))
            {
                return _gmColorSerializer.DeserializeGmColor(colorJObject);
            }
            else if (_colorSerializer.CanDeserializeColor(colorJObject))
            {
                return _colorSerializer.DeserializeColor(colorJObject);
            }
            else
            {
                // Neither serializer recognizes the object, so this throws rather than returning
                // null.
                throw new ArgumentException("Could not deserialize received object");
            }
        }
    }
}
