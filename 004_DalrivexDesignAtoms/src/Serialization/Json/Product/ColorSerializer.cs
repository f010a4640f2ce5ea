/*
 * Converts color model objects to and from Newtonsoft JSON objects, choosing the conversion by
 * color space. The constructor fills two lookup tables keyed by ColorSpace, one holding write
 * functions and one holding read functions. SerializeColor runs the matching writer and then adds
 * an integer "colorSpace" property. DeserializeColor reads that property back to pick the reader.
 * Spot colors carry an ink whose alternative color goes back through the same public methods, so
 * nested colors are tagged and read the same way.
 */
using System;
using System.Collections.Generic;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.Model.Color;
using Newtonsoft.Json.Linq;
using NLog;

namespace Dalrivex.DesignAtoms.Serialization.Json.Product
{
    public class ColorSerializer : IColorSerializer
    {
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();
        
        private const string ColorSpacePropertyName = "colorSpace";
        
        
        public ColorSerializer()
        {
            // Each Write method takes a concrete subclass, so the (dynamic) cast lets the call
            // bind at run time to the color's actual type without an explicit downcast; the
            // dictionary key only decides which entry runs.
            _mappedSerializers = new Dictionary<ColorSpace, Func<Color, JObject>>()
            {
                {ColorSpace.Rgb,       (color) => WriteRgbColor((dynamic)color)},
                {ColorSpace.Cmyk,      (color) => WriteCmykColor((dynamic)color)},
                {ColorSpace.Grayscale, (color) => WriteGrayscaleColor((dynamic)color)},
                {ColorSpace.Lab,       (color) => WriteLabColor((dynamic)color)},
                {ColorSpace.Spot,      (color) => WriteSpotColor((dynamic)color)},
            };

            // Method groups returning Color subclasses convert directly to Func<JObject, Color>,
            // so no casts or lambdas are needed on this side.
            _mappedDeserializers = new Dictionary<ColorSpace, Func<JObject, Color>>()
            {
                {ColorSpace.Rgb,       ReadRgbColor},
                {ColorSpace.Cmyk,      ReadCmykColor},
                {ColorSpace.Grayscale, ReadGrayscaleColor},
                {ColorSpace.Lab,       ReadLabColor},
                {ColorSpace.Spot,      ReadSpotColor}
            };
        }
        
        
        public JObject SerializeColor(Color color)
        {
            if (color == null)
                throw new ArgumentNullException();
            
            // Only the five spaces registered in the constructor pass this check; any other value
            // is logged and rejected.
            if (!_mappedSerializers.ContainsKey(color.ColorSpace))
            {
                var errorMessage = $"Color serialization for color space '{color.ColorSpace}' is not supported.";
                _logger.ErrorExt(errorMessage);
                throw new NotSupportedException(errorMessage);
            }
            
            var colorJObject = _mappedSerializers[color.ColorSpace].Invoke(color);
            // The tag is added after the writer returns, so the individual Write methods never
            // emit it themselves. It is stored as the enum's integer value, which DeserializeColor
            // casts back.
            colorJObject[ColorSpacePropertyName] = (int)color.ColorSpace;

            return colorJObject;
        }

        
        public Color DeserializeColor(JObject color)
        {
            if (color == null)
                throw new ArgumentNullException();

            // A missing tag is an ArgumentException, kept apart from the NotSupportedException
            // thrown below for a tag that is present but has no reader.
            if (!TryGetColorSpace(color, out var typeToken))
            {
                var errorMessage = $"Could not find colorSpace property in the received color object.";
                _logger.ErrorExt(errorMessage);
                throw new ArgumentException(errorMessage);
            }
            
            // Any integer casts to the enum, even one with no named member; such a value is caught
            // by the lookup that follows.
            var colorSpace = (ColorSpace) typeToken.Value<int>();
            
            if (!_mappedDeserializers.ContainsKey(colorSpace))
            {
                var errorMessage = $"Color deserialization for color space '{colorSpace}' is not supported.";
                _logger.ErrorExt(errorMessage);
                throw new NotSupportedException(errorMessage);
            }
            
            return _mappedDeserializers[colorSpace].Invoke(color);
        }

        
        /// <summary>
        /// Checks only that the tag is present, not that its value is supported or that the other
        /// fields exist, so DeserializeColor can still throw after this returns true.
        /// </summary>
        public bool CanDeserializeColor(JObject color)
        {
            return TryGetColorSpace(color, out var _);
        }

        
        private bool TryGetColorSpace(JObject color, out JToken typeToken)
        {
            return color.TryGetValue(ColorSpacePropertyName, out typeToken);
        }

        /// <summary>
        /// Filled once in the constructor and only read afterwards.
        /// </summary>
        private readonly IReadOnlyDictionary<ColorSpace, Func<Color, JObject>> _mappedSerializers;
        private readonly IReadOnlyDictionary<ColorSpace, Func<JObject, Color>> _mappedDeserializers;

        
        
        /// <summary>
        /// Channel fields are read as bytes (0 to 255). The profile is optional: the
        /// null-conditional access yields a null profile when the key is absent.
        /// </summary>
        private RgbColor ReadRgbColor(JObject colorJObject)
        {
            var r = colorJObject["r"].Value<byte>();
            var g = colorJObject["g"].Value<byte>();
            var b = colorJObject["b"].Value<byte>();
            var alpha = colorJObject["alpha"].Value<byte>();
            var profile = colorJObject["profile"]?.Value<string>();

            return new RgbColor(r, g, b, alpha, profile);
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
        
        
        private GrayscaleColor ReadGrayscaleColor(JObject colorJObject)
        {
            var l = colorJObject["l"].Value<byte>();
            var alpha = colorJObject["alpha"].Value<byte>();
            var profile = colorJObject["profile"]?.Value<string>();

            return new GrayscaleColor(l, alpha, profile);
        }

        
        private LabColor ReadLabColor(JObject color)
        {
            var l = color["l"].Value<byte>();
            // The a and b axes are read as signed bytes (-128 to 127), unlike l, which is
            // unsigned.
            var a = color["a"].Value<sbyte>();
            var b = color["b"].Value<sbyte>();
            var alpha = color["alpha"].Value<byte>();
            var profile = color["profile"]?.Value<string>();

            return new LabColor(l, a, b, alpha, profile);
        }

        
        private SpotColor ReadSpotColor(JObject color)
        {
            // The ink is a nested object rather than flat fields, matching what WriteInk produces.
            var ink = color["ink"].Value<JObject>();
            var realInk = ReadInk(ink);
            var tint = color["tint"].Value<byte>();
            var alpha = color["alpha"].Value<byte>();

            return new SpotColor(realInk, tint, alpha);
        }


        private Ink ReadInk(JObject ink)
        {
            var name = ink["name"].Value<string>();
            var alternativeColorJObject = ink["alternativeColor"].Value<JObject>();
            // Recursion through the public method means the nested alternative color must carry
            // its own colorSpace tag. If that color is itself a spot color, the recursion goes one
            // level deeper.
            var alternativeColor = DeserializeColor(alternativeColorJObject);
            var solidity = ink["solidity"].Value<float>();

            return new Ink(name, alternativeColor, solidity);
        }
        
        
        private JObject WriteRgbColor(RgbColor rgbColor)
        {
            // A null Profile is written as a JSON null value, which the reader's Value<string>()
            // turns back into null.
            var jObject = new JObject
            {
                ["r"] = rgbColor.R,
                ["g"] = rgbColor.G,
                ["b"] = rgbColor.B,
                ["alpha"] = rgbColor.Alpha,
                ["profile"] = rgbColor.Profile,
            };

            return jObject;
        }


        private JObject WriteCmykColor(CmykColor cmykColor)
        {
            var jObject = new JObject
            {
                ["c"] = cmykColor.C,
                ["m"] = cmykColor.M,
                ["y"] = cmykColor.Y,
                ["k"] = cmykColor.K,
                ["alpha"] = cmykColor.Alpha,
                ["profile"] = cmykColor.Profile,
            };

            return jObject;
        }

        private JObject WriteGrayscaleColor(GrayscaleColor grayscaleColor)
        {
            var jObject = new JObject
            {
                ["l"] = grayscaleColor.L,
                ["alpha"] = grayscaleColor.Alpha,
                ["profile"] = grayscaleColor.Profile
            };

            return jObject;
        }

        private JObject WriteLabColor(LabColor labColor)
        {
            var jObject = new JObject
            {
                ["l"] = labColor.L,
                ["a"] = labColor.A,
                ["b"] = labColor.B,
                ["alpha"] = labColor.Alpha,
                ["profile"] = labColor.Profile
            };

            return jObject;
        }

        private JObject WriteSpotColor(SpotColor spotColor)
        {
            // The colorSpace tag is left out here; SerializeColor adds it after this returns.
            var jObject = new JObject
            {
                ["ink"] = WriteInk(spotColor.Ink),
                ["tint"] = spotColor.Tint,
                ["alpha"] = spotColor.Alpha
            };

            return jObject;
        }

        private JObject WriteInk(Ink ink)
        {
            var jObject = new JObject
            {
                ["name"] = ink.Name,
                ["alternativeColor"] = SerializeColor(ink.AlternativeColor),
                ["solidity"] = ink.Solidity
            };

            return jObject;
        }
    }
}
