/*
 * Reads a second JSON layout for colors and refuses to write, since CanWrite is false and
 * WriteJson throws. ReadJson accepts only an object or null and passes objects to
 * DeserializeColorObject, which picks a reader by the "type" field. RGB, CMYK, grayscale and spot
 * colors are supported. Alpha is always read from "alpha", and a profile is read as a string under
 * "profile" instead of a stored profile id. A spot color's ink holds a nested color object, which
 * is read by the same dispatch.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Dalrivex.DesignAtoms.Model.Color;
using Dalrivex.DesignAtoms.ExtensionMethods;

namespace Dalrivex.DesignAtoms.Serialization.Json.Product
{
    public class NewColorConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            switch (reader.TokenType)
            {
                case JsonToken.StartObject:
                    var colorJObject = JObject.Load(reader);
                    return DeserializeColorObject(colorJObject);
                case JsonToken.Null:
                    return null;
                default:
                    // Strings, numbers and any other non-object tokens are rejected here, unlike
                    // ColorConverter, which accepts a web color string.
                    throw new SerializationException($"Unexpected token type ${reader.TokenType} while deserializing color");
            }
        }

        private Color DeserializeColorObject(JObject colorJObject)
        {
            // A missing type is logged and turns into a null color rather than an exception.
            if (!colorJObject.TryGetValue(_typePropertyName, out var typeToken))
            {
                _logger.Error($"{_typePropertyName} not found");
                return null;
            }

            // A JSON null type gives a null colorType, which falls to the default branch and
            // throws.
            var colorType = ((JValue)typeToken).Value?.ToString();

            switch (colorType)
            {
                case "RgbColor":
                    return ReadRgbColor(colorJObject);
                case "CmykColor":
                    return ReadCmykColor(colorJObject);
                case "SpotColor":
                    return ReadSpotColor(colorJObject);
                case "GrayscaleColor":
                    return ReadGrayscaleColor(colorJObject);
                // Lab colors and any unknown names end here, where the message is logged and then
                // thrown.
                default:
                    string errorMessage = "Color converter for color type '" + colorType + "' is not implemented.";
                    _logger.ErrorExt(errorMessage);
                    throw new NotImplementedException(errorMessage);
            }
        }

        private GrayscaleColor ReadGrayscaleColor(JObject colorJObject)
        {
            var l = colorJObject["l"].Value<byte>();
            var a = colorJObject["alpha"].Value<byte>();
            // The profile is optional and is passed to the constructor as a plain string, or null
            // when the key is absent.
            var profile = colorJObject["profile"]?.Value<string>();

            return new GrayscaleColor(l, a, profile);
        }

        private SpotColor ReadSpotColor(JObject colorJObject)
        {
            // The ink is nested under "ink" with its own keys, unlike the flat inkName and
            // inkColor keys of ColorConverter.
            var inkObj = colorJObject["ink"].Value<JObject>();
            var ink = ReadInk(inkObj);

            var tint = colorJObject["tint"].Value<byte>();
            var a = colorJObject["alpha"].Value<byte>();

            return new SpotColor(ink, tint, a);
        }

        private Ink ReadInk(JObject inkObj)
        {
            var name = inkObj["name"].Value<string>();
            var altColorObj = inkObj["alternativeColor"].Value<JObject>();
            // Recursion through DeserializeColorObject means a missing type here gives a null
            // alternative color rather than an exception.
            var alternativeColor = DeserializeColorObject(altColorObj);
            var solidity = inkObj["solidity"].Value<float>();

            return new Ink(name, alternativeColor, solidity);
        }

        private RgbColor ReadRgbColor(JObject colorJObject)
        {
            var r = colorJObject["r"].Value<byte>();
            var g = colorJObject["g"].Value<byte>();
            var b = colorJObject["b"].Value<byte>();
            var a = colorJObject["alpha"].Value<byte>();
            var profile = colorJObject["profile"]?.Value<string>();

            return new RgbColor(r, g, b, a, profile);
        }

        private CmykColor ReadCmykColor(JObject colorJObject)
        {
            var c = colorJObject["c"].Value<byte>();
            var m = colorJObject["m"].Value<byte>();
            var y = colorJObject["y"].Value<byte>();
            var k = colorJObject["k"].Value<byte>();
            var alpha = colorJObject["alpha"].Value<byte>();
            var profile = colorJObject["profile"]?.Value<string>();

            return new CmykColor(c, m, y, k, alpha, profile);
        }

        public override bool CanWrite { get; } = false;

        public override bool CanConvert(Type objectType)
        {
            return typeof(Color).IsAssignableFrom(objectType);
        }

        public override bool CanRead { get; } = true;
        private static readonly NLog.ILogger _logger = NLog.LogManager.GetCurrentClassLogger();
        private static string _typePropertyName = "type";
    }
}
