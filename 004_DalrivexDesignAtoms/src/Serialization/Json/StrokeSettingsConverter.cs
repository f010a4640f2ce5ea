/*
 * Writes stroke settings as an object of Color, Size and LineJoin, with the join stored by its
 * enum name, and reads such an object into a new StrokeSettings. Colors go out through the
 * injected color converter. They come back as a GraphicsMill color, which the GM color converter
 * turns into a model color. An unreadable line join is logged and replaced instead of failing the
 * read.
 */
using System;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Model.Color;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Services.Logger;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrivex.DesignAtoms.Serialization.Json
{
    using StrokeSettings = Dalrivex.DesignAtoms.Model.Items.StrokeSettings;
    public class StrokeSettingsConverter : JsonConverter
    {
        private readonly JsonConverter _colorConverter;
        private readonly ILogger _ccLogger;
        private readonly DesignAtoms.ColorManagement.IGmColorConverter _gmColorConverter;

        public StrokeSettingsConverter(ILogger ccLogger, JsonConverter colorConverter, DesignAtoms.ColorManagement.IGmColorConverter gmColorConverter)
        {
            _ccLogger = ccLogger;
            _colorConverter = colorConverter;
            _gmColorConverter = gmColorConverter;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var strokeSettings = (StrokeSettings)value;
            // A separate serializer holding only the color converter is used, so the outer
            // serializer's settings change neither names nor values here.
            var strokeSetingsSerializer = new JsonSerializer();
            strokeSetingsSerializer.Converters.Add(_colorConverter);
            strokeSetingsSerializer.Serialize(writer, new
            {
                strokeSettings.Color,
                strokeSettings.Size,
                LineJoin = strokeSettings.LineJoin.ToString(),
            });
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;

            var strokeSettings = new StrokeSettings();

            foreach (var jProperty in (JObject)serializer.Deserialize(reader))
            {
                // Keys are lowercased first, so "LineJoin", "lineJoin" and "linejoin" all match.
                // Unknown keys are ignored and absent ones keep their defaults.
                switch (jProperty.Key.ToLower())
                {
                    case "color":
                        strokeSettings.Color = _gmColorConverter.FromGmColor(jProperty.Value.ToObject<GraphicsMill.Color>(serializer));
                        break;
                    case "size":
                        strokeSettings.Size = jProperty.Value.Value<float>();
                        break;
                    case "linejoin":
                        string strValue = jProperty.Value.Value<string>();

                        // Enum.Parse throws on a null, empty or unknown name. The error goes to
                        // the injected logger and the join falls back to Round, so the rest of the
                        // object still loads.
                        try
                        {
                            strokeSettings.LineJoin = (LineJoin)Enum.Parse(typeof(GraphicsMill.AdvancedDrawing.LineJoin), strValue);
                        }
                        catch (Exception ex)
                        {
                            _ccLogger.Error("Stroke's LineJoin parse error", ex);
                            strokeSettings.LineJoin = LineJoin.Round;
                        }

                        break;
                }
            }

            return strokeSettings;
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(StrokeSettings);
        }
    }
}
