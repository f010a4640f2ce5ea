/*
 * Converts design color objects to and from JSON through Json.NET, storing each color as a JObject
 * whose "type" field names the color class and whose channel values sit under short lowercase
 * keys. On write, SerializeColor records the channels, a web preview and the id of any attached
 * color profile. The profile is saved to the file cache, registered with ColorManagement and, when
 * both storages are given, copied from the source storage to the destination storage. ReadJson
 * reverses this through DeserializeColor, which first upgrades objects with the legacy "__type"
 * layout and copies the referenced profile from the destination storage back to the source
 * storage. GetColorProfile resolves a profile id first from ColorManagement and then from the file
 * cache.
 */
using System;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.Storage;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Dalrivex.GraphicsMill;
using Dalrivex.DesignAtoms.Storage.FileCache;
using NLog;
using JsonSerializer = Newtonsoft.Json.JsonSerializer;
using IColorManagement = Dalrivex.DesignAtoms.ColorManagement.IColorManagement;

namespace Dalrivex.DesignAtoms.Serialization.Json
{
    public class ColorConverter : JsonConverter
    {
        /// <summary>
        /// Key used by the legacy layout; its presence makes DeserializeColor call
        /// UpgradeToVersion5 before reading.
        /// </summary>
        const string _obsoleteTypePropertyName = "__type";
        const string _typePropertyName = "type";
        /// <summary>
        /// Both storages are optional, and profiles are copied between them only when both are
        /// non-null and the profile id is non-empty.
        /// </summary>
        private readonly ISerializableStorage _srcStorage;
        private readonly ISerializableStorage _destStorage;
        /// <summary>
        /// Profiles are saved here during serialization and loaded from here by GetColorProfile
        /// when ColorManagement does not already hold them.
        /// </summary>
        private readonly IFileCache _fileCache;

        /// <summary>
        /// May be null: every member call on it goes through the null-conditional operator, but it
        /// is still passed as is to GetPreviewColor.
        /// </summary>
        internal IColorManagement ColorManagement { get; set; }

        public ColorConverter(
            IFileCache fileCache,
            IColorManagement colorManagement,
            ISerializableStorage srcStorage = null,
            ISerializableStorage destStorage = null)
        {
            _fileCache = fileCache;
            ColorManagement = colorManagement;
            _srcStorage = srcStorage;
            _destStorage = destStorage;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // The cast throws InvalidCastException for anything that is not a Color, so the
            // converter should only be attached where CanConvert holds.
            var jo = SerializeColor((Color)value);
            jo.WriteTo(writer);
        }

        internal JObject SerializeColor(Color value)
        {
            // The short class name, for example "CmykColor", is exactly the string
            // DeserializeColor switches on, so renaming a color class breaks reading of stored
            // JSON.
            var jo = new JObject { [_typePropertyName] = value.GetType().Name };
            Color colorWithProfile;

            // Storing some color values (without the profile)
            switch (value)
            {
                case RgbColor rgb:
                    jo["r"] = rgb.R;
                    jo["g"] = rgb.G;
                    jo["b"] = rgb.B;
                    jo["a"] = rgb.A;
                    colorWithProfile = rgb;
                    break;

                case CmykColor cmyk:
                    jo["c"] = cmyk.C;
                    jo["m"] = cmyk.M;
                    jo["y"] = cmyk.Y;
                    jo["k"] = cmyk.K;
                    jo["a"] = cmyk.A;
                    colorWithProfile = cmyk;
                    break;

                case GrayscaleColor grayscale:
                    jo["l"] = grayscale.L;
                    jo["a"] = grayscale.A;
                    colorWithProfile = grayscale;
                    break;

                // For Lab, "a" and "b" hold the signed chroma channels rather than alpha and blue,
                // so alpha is stored under "alpha"; DeserializeColor reads "a" and "b" back as
                // sbyte.
                case LabColor lab:
                    jo["l"] = lab.L;
                    jo["a"] = lab.A;
                    jo["b"] = lab.B;
                    jo["alpha"] = lab.Alpha;
                    colorWithProfile = lab;
                    break;

                case SpotColor spotColor:
                    jo["inkName"] = spotColor.Ink.Name;
                    // The ink's alternative color is serialized recursively, so its own profile is
                    // also saved and copied between storages.
                    jo["inkColor"] = SerializeColor(spotColor.Ink.AlternativeColor);
                    jo["inkSolidity"] = spotColor.Ink.Solidity;
                    jo["alpha"] = spotColor.Alpha;
                    jo["tint"] = spotColor.Tint;
                    colorWithProfile = spotColor;
                    break;

                default:
                    throw new NotSupportedException(
                        value.GetType() + " is not supported.");
            }

            // A preview is written for every non-RGB color and for RGB only when it carries a
            // profile; for example an RgbColor without a profile gets no "preview" key, while a
            // CmykColor without a profile does.
            if (!(colorWithProfile is RgbColor) || colorWithProfile.Profile != null)
            {
                var previewColor = Common.ColorManagement.GetPreviewColor(ColorManagement, colorWithProfile);
                jo["preview"] = ColorUtils.ConvertToWebColor(previewColor);
            }

            // Storing ProfileId
            string profileId = null;
            if (colorWithProfile.Profile != null)
            {
                // The returned id is what "profileId" stores and what GetColorProfile later looks
                // up in the file cache.
                profileId = Common.ColorManagement.SaveColorProfile(colorWithProfile.Profile, _fileCache);
                ColorManagement?.AddColorProfile(profileId, colorWithProfile.Profile);

                // move a profile to destination storage
                if (_srcStorage != null && _destStorage != null && !string.IsNullOrEmpty(profileId))
                {
                    // A profile missing from the source storage aborts serialization with an
                    // exception rather than writing a dangling id.
                    if (!_srcStorage.FileExists(profileId))
                    {
                        throw new System.Exception($"ColorProfile with id {profileId} not found in storage {_srcStorage.GetType()}!");
                    }

                    // The copy is skipped when the destination already has a file with this id, so
                    // repeated serialization of the same profile copies it once.
                    if (!_destStorage.FileExists(profileId))
                    {
                        using (var stream = _srcStorage.GetReadStream(profileId))
                        {
                            _destStorage.AddFileWithId(profileId, stream);
                        }
                    }
                }
            }
            // Written even when there is no profile, giving an explicit JSON null that
            // DeserializeColor reads back as no profile.
            jo["profileId"] = profileId;

            return jo;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            // A bare string token is treated as a web color, so a color may also appear in JSON as
            // a plain string.
            if (reader.TokenType == JsonToken.String)
            {
                return Common.ColorUtils.ParseWebColor((string)reader.Value);
            }

            var jo = JObject.Load(reader);
            return DeserializeColor(jo);
        }

        private Color DeserializeColor(JObject colorJObject)
        {
            // Legacy objects are rewritten in place before the "type" lookup, because the legacy
            // layout keeps its type only under "__type".
            if (colorJObject.TryGetValue(_obsoleteTypePropertyName, out var typeToken))
            {
                UpgradeToVersion5(colorJObject);
            }

            // Without a type, the error is logged and null is returned instead of throwing, so the
            // owning property ends up null.
            if (!colorJObject.TryGetValue(_typePropertyName, out typeToken))
            {
                _logger.Error("type not found");
                return null;
            }

            var colorType = ((JValue)typeToken).Value.ToString();
            string profileId = colorJObject["profileId"]?.Value<string>();
            // The profile is resolved before the storage copy below, so resolution depends only on
            // ColorManagement and the file cache.
            var profile = profileId != null ? GetColorProfile(profileId) : null;

            // move a profile to source storage
            if (_srcStorage != null && _destStorage != null && !string.IsNullOrEmpty(profileId))
            {
                // Unlike the write path, this copies from destination to source and does not check
                // whether the source already has the file.
                if (!_destStorage.FileExists(profileId))
                {
                    throw new System.Exception($"ColorProfile with id {profileId} not found in storage {_destStorage.GetType()}!");
                }

                using (var stream = _destStorage.GetReadStream(profileId))
                {
                    _srcStorage.AddFileWithId(profileId, stream);
                }
            }

            switch (colorType)
            {
                case "RgbColor":
                    var r = colorJObject["r"].Value<byte>();
                    var g = colorJObject["g"].Value<byte>();
                    var b = colorJObject["b"].Value<byte>();
                    var a = colorJObject["a"].Value<byte>();
                    return new RgbColor(r, g, b, a) { Profile = profile };

                case "CmykColor":
                    var c = colorJObject["c"].Value<byte>();
                    var m = colorJObject["m"].Value<byte>();
                    var y = colorJObject["y"].Value<byte>();
                    var k = colorJObject["k"].Value<byte>();
                    a = colorJObject["a"].Value<byte>();
                    return new CmykColor(c, m, y, k, a) { Profile = profile };

                case "GrayscaleColor":
                    var l = colorJObject["l"].Value<byte>();
                    a = colorJObject["a"].Value<byte>();
                    return new GrayscaleColor(l, a) { Profile = profile };

                case "LabColor":
                    l = colorJObject["l"].Value<byte>();
                    var sa = colorJObject["a"].Value<sbyte>();
                    var sb = colorJObject["b"].Value<sbyte>();
                    var alpha = colorJObject["alpha"].Value<byte>();
                    return new LabColor(l, sa, sb, alpha) { Profile = profile };

                case "SpotColor":
                    var inkName = colorJObject["inkName"].Value<string>();
                    // The alternative color is read recursively, so it may itself be any supported
                    // type, including a legacy object.
                    var altColor = DeserializeColor(colorJObject["inkColor"].Value<JObject>());
                    var solidity = colorJObject["inkSolidity"].Value<float>();
                    alpha = colorJObject["alpha"].Value<byte>();
                    var tint = colorJObject["tint"].Value<byte>();
                    return new SpotColor(new Ink(inkName, altColor) {Solidity = solidity}, tint, alpha);

                default:
                    throw new NotSupportedException(colorType + " is not supported.");
            }
        }

        private ColorProfile GetColorProfile(string profileId)
        {
            // Profiles already registered with ColorManagement are reused, which avoids reading
            // and parsing the file again.
            var colorProfile = ColorManagement?.GetColorProfile(profileId);
            if (colorProfile != null)
            {
                // color profile already exist
                return colorProfile;
            }

            // load color profile from the file cache
            if (!_fileCache.FileExists(profileId))
            {
                _logger.Warn($"Color profile with id {profileId} not found ");
                return null;
            }

            using (var profileStream = _fileCache.GetReadStream(profileId))
            {
                colorProfile = new ColorProfile(profileStream);
                // Registering the loaded profile lets later lookups of the same id return it from
                // ColorManagement.
                ColorManagement?.AddColorProfile(profileId, colorProfile);
            }

            return colorProfile;
        }

        /// <summary>
        /// Copies each capitalized legacy key onto its lowercase counterpart and leaves the
        /// original keys in place; "a" is taken from "A" for every color type.
        /// </summary>
        static JObject UpgradeToVersion5(JObject colorJObject)
        {
            colorJObject[_typePropertyName] = colorJObject[_obsoleteTypePropertyName];
            colorJObject["profileId"] = colorJObject["ProfileId"];

            colorJObject["a"] = colorJObject["A"];
            colorJObject["r"] = colorJObject["R"];
            colorJObject["g"] = colorJObject["G"];
            colorJObject["b"] = colorJObject["B"];

            colorJObject["c"] = colorJObject["C"];
            colorJObject["m"] = colorJObject["M"];
            colorJObject["y"] = colorJObject["Y"];
            colorJObject["k"] = colorJObject["K"];

            colorJObject["l"] = colorJObject["L"];
            return colorJObject;
        }

        public override bool CanConvert(Type objectType)
        {
            return typeof(Color).IsAssignableFrom(objectType);
        }

        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();
    }
}
