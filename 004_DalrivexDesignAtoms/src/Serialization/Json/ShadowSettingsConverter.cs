/*
 * Writes shadow settings as a flat object of Color, Angle, Distance and Size, and reads such an
 * object back into a new ShadowSettings. Colors are written with the injected color converter. On
 * reading they come back as a GraphicsMill color, which the injected GM color converter turns into
 * a model color, so both converters must agree on the color JSON shape.
 */
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Model.Color;
using Dalrivex.DesignAtoms.Model.Items;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace Dalrivex.DesignAtoms.Serialization.Json
{
    using ShadowSettings = Dalrivex.DesignAtoms.Model.Items.ShadowSettings;
    public class ShadowSettingsConverter : JsonConverter
    {
        private readonly JsonConverter _colorConverter;
        private readonly DesignAtoms.ColorManagement.IGmColorConverter _gmColorConverter;

        public ShadowSettingsConverter(JsonConverter colorConverter, DesignAtoms.ColorManagement.IGmColorConverter gmColorConverter)
        {
            _colorConverter = colorConverter;
            _gmColorConverter = gmColorConverter;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var shadowSettings = (ShadowSettings)value;
            // A fresh serializer holding only the color converter is used, so the outer
            // serializer's settings and other converters do not apply. Property names come from
            // the anonymous type exactly as written.
            var strokeSetingsSerializer = new JsonSerializer();
            strokeSetingsSerializer.Converters.Add(_colorConverter);
            strokeSetingsSerializer.Serialize(writer, new
            {
                shadowSettings.Color,
                shadowSettings.Angle,
                shadowSettings.Distance,
                shadowSettings.Size
            });
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;

            var strokeSettings = new ShadowSettings();

            // Deserialize without a type yields a JObject for an object token. Keys match
            // case-sensitively, unknown keys are ignored, and absent keys keep the ShadowSettings
            // defaults.
            foreach (var jProperty in (JObject)serializer.Deserialize(reader))
            {
                switch (jProperty.Key)
                {
                    case "Color":
                        // The color token is read with the outer serializer, so its converters
                        // decide how GraphicsMill.Color is parsed before FromGmColor maps it.
                        strokeSettings.Color = _gmColorConverter.FromGmColor(jProperty.Value.ToObject<GraphicsMill.Color>(serializer));
                        break;
                    case "Angle":
                        strokeSettings.Angle = jProperty.Value.Value<float>();
                        break;
                    case "Distance":
                        strokeSettings.Distance = jProperty.Value.Value<float>();
                        break;
                    case "Size":
                        strokeSettings.Size = jProperty.Value.Value<float>();
                        break;
                }
            }

            return strokeSettings;
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(ShadowSettings);
        }
    }
}
