/*
 * Turns JSON colour objects into model colours and can load colour profiles from storage.
 * DeserializeGmColor rejects null, then upgrades an object that still carries the 4.x "__type" key
 * by copying its capitalised fields to lowercase keys on a copy. It then requires a "type" key and
 * dispatches through the name-to-reader table built in the constructor. Each reader pulls typed
 * channel values straight from fixed keys. The spot colour reader calls back into
 * DeserializeGmColor for its ink colour, so inks may be any supported type, including the older
 * layout. GetColorProfile reads a profile from the destination storage and passes it to colour
 * management before returning it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrivex.DesignAtoms.ColorManagement;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.Model.Color;
using Dalrivex.DesignAtoms.Storage;
using NLog;
using ColorProfile = Dalrivex.GraphicsMill.ColorProfile;
using Color = Dalrivex.DesignAtoms.Model.Color.Color;
using Newtonsoft.Json.Linq;
using Dalrivex.DesignAtoms.Storage.FileCache;

namespace Dalrivex.DesignAtoms.Serialization.Json.Product
{
    public partial class GmColorSerializer : IGmColorSerializer
    {
        /// <summary>
        /// Presence of this key marks 4.x JSON and triggers UpgradeColorToVersion5.
        /// </summary>
        private const string ObsoleteTypePropertyName = "__type";
        private const string TypePropertyName = "type";

        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();
        private readonly IFileCache _fileCache;
        private readonly IColorManagement _colorManagement;
        private readonly ISerializableStorage _sourceStorage;
        private readonly ISerializableStorage _destinationStorage;
        /// <summary>
        /// Keys are the exact "type" strings accepted; the default string comparer is
        /// case-sensitive, so "rgbcolor" is rejected.
        /// </summary>
        private readonly IReadOnlyDictionary<string, Func<JObject, Color>> _mappedDeserializers;

        public GmColorSerializer(
            IFileCache fileCache,
            IColorManagement colorManagement,
            ISerializableStorage sourceStorage = null,
            ISerializableStorage destinationStorage = null)
        {
            _fileCache = fileCache;
            _colorManagement = colorManagement;
            _sourceStorage = sourceStorage;
            _destinationStorage = destinationStorage;
            _mappedDeserializers = new Dictionary<string, Func<JObject, Color>>()
            {
                {"RgbColor", ReadGmRgbColor},
                {"CmykColor", ReadGmCmykColor},
                {"GrayscaleColor", ReadGmGrayscaleColor},
                {"LabColor", ReadGmLabColor},
                {"SpotColor", ReadGmSpotColor}
            };
        }

        public Color DeserializeGmColor(JObject gmColor)
        {
            if (gmColor == null) throw new ArgumentNullException();

            // Upgrading from 4.x JSON
            if (gmColor.TryGetValue(ObsoleteTypePropertyName, out _))
            {
                // The upgrade works on a copy, so the caller's JObject keeps its 4.x shape.
                gmColor = UpgradeColorToVersion5(gmColor);
            }

            // After an upgrade this key always exists, because the copy's "type" is overwritten
            // with whatever "__type" held.
            if (!gmColor.TryGetValue(TypePropertyName, out var type))
            {
                const string message = "Could not find type property in the received color object.";
                _logger.ErrorExt(message);
                throw new ArgumentException(message);
            }

            return ReadGmColor(gmColor, type);
        }

        /// <summary>
        /// True when either key is present; the type name is not checked, so DeserializeGmColor can
        /// still throw for an unsupported name.
        /// </summary>
        public bool CanDeserializeGmColor(JObject gmColor)
        {
            return gmColor.TryGetValue(ObsoleteTypePropertyName, out _) 
                   || gmColor.TryGetValue(TypePropertyName, out _);
        }

        private ColorProfile GetColorProfile(string profileId)
        {
            // Returns null when there is no destination storage or the id is null or empty; a
            // non-empty id missing from storage throws instead.
            if (_destinationStorage != null && !string.IsNullOrEmpty(profileId))
            {
                if (!_destinationStorage.FileExists(profileId))
                    throw new Exception($"ColorProfile with id {profileId} not found in storage {_destinationStorage.GetType()}!");

                using (var stream = _destinationStorage.GetReadStream(profileId, false))
                {
                    var colorProfile = new ColorProfile(stream);
                    // The profile is handed to colour management before the read stream is
                    // disposed and the profile returned.
                    _colorManagement.SaveColorProfileAsync(colorProfile);
                    return colorProfile;
                }
            }
            return null;
        }

        private JObject UpgradeColorToVersion5(JObject gmColor)
        {
            // The copy constructor clones the object, so the key writes below never touch the
            // input.
            var copy = new JObject(gmColor);
            // Every legacy field is mapped whatever the colour kind; the capitalised originals
            // stay alongside the lowercase keys.
            copy[TypePropertyName] = copy[ObsoleteTypePropertyName];
            copy["profileId"] = copy["ProfileId"];
            copy["a"] = copy["A"];
            copy["r"] = copy["R"];
            copy["g"] = copy["G"];
            copy["b"] = copy["B"];
            copy["c"] = copy["C"];
            copy["m"] = copy["M"];
            copy["y"] = copy["Y"];
            copy["k"] = copy["K"];
            copy["l"] = copy["L"];
            return copy;
        }

        /// <summary>
        /// Picks the reader by the colour's type name; an unknown name fails with ArgumentException.
        /// </summary>
        private Color ReadGmColor(JObject gmColor, JToken type)
        {
            // For example, "type": "CmykColor" selects ReadGmCmykColor; any name outside the table
            // throws here.
            if (!_mappedDeserializers.TryGetValue((string)type, out var read))
                throw new ArgumentException($"Color type {type} is not supported.");

            return read(gmColor);
        }

        private RgbColor ReadGmRgbColor(JObject gmRgbColor)
        {
            // Channels are read as bytes, so each of the four keys must be present and hold a
            // value a byte can take.
            var red = gmRgbColor["r"].Value<byte>();
            var green = gmRgbColor["g"].Value<byte>();
            var blue = gmRgbColor["b"].Value<byte>();
            var alpha = gmRgbColor["a"].Value<byte>();

            return new RgbColor(red, green, blue, alpha);
        }

        private CmykColor ReadGmCmykColor(JObject gmCmykColor)
        {
            var cyan = gmCmykColor["c"].Value<byte>();
            var magenta = gmCmykColor["m"].Value<byte>();
            var yellow = gmCmykColor["y"].Value<byte>();
            var black = gmCmykColor["k"].Value<byte>();
            var alpha = gmCmykColor["a"].Value<byte>();

            return new CmykColor(cyan, magenta, yellow, black, alpha);
        }

        private GrayscaleColor ReadGmGrayscaleColor(JObject gmGrayscaleColor)
        {
            var lightness = gmGrayscaleColor["l"].Value<byte>();
            var alpha = gmGrayscaleColor["a"].Value<byte>();

            return new GrayscaleColor(lightness, alpha);
        }

        private LabColor ReadGmLabColor(JObject gmLabColor)
        {
            var lightness = gmLabColor["l"].Value<byte>();
            // Lab chroma axes are signed bytes, which is why alpha is read from "alpha" instead of
            // "a" here.
            var a = gmLabColor["a"].Value<sbyte>();
            var b = gmLabColor["b"].Value<sbyte>();
            var alpha = gmLabColor["alpha"].Value<byte>();

            return new LabColor(lightness, a, b, alpha);
        }

        private SpotColor ReadGmSpotColor(JObject gmSpotColor)
        {
            var inkName = gmSpotColor["inkName"].Value<string>();
            // Recursive call: the ink colour goes through the same upgrade and type dispatch as a
            // top-level colour.
            var inkColor = DeserializeGmColor(gmSpotColor["inkColor"].Value<JObject>());
            // Solidity is the only fractional field; tint and alpha below are bytes.
            var solidity = gmSpotColor["inkSolidity"].Value<float>();
            var alpha = gmSpotColor["alpha"].Value<byte>();
            var tint = gmSpotColor["tint"].Value<byte>();

            var ink = new Ink(inkName, inkColor, solidity);

            return new SpotColor(ink, tint, alpha);
        }
    }
}
