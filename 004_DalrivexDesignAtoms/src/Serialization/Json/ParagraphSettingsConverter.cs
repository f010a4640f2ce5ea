/*
 * Writes paragraph settings as a flat object of eight named values and reads them back key by key.
 * Reading starts from a new ParagraphSettings, so absent keys keep its defaults, and a JSON null
 * yields that default object rather than null. "SpaceAfterParagraph" and "SpaceBeforeParagraph"
 * are accepted as other names for SpaceAfter and SpaceBefore.
 */
using System;
using Dalrivex.DesignAtoms.Model.Items;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrivex.DesignAtoms.Serialization.Json
{
    public class ParagraphSettingsConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // A fresh JsonSerializer is used, so none of the caller's settings or converters apply
            // to this object; Direction is written under the name ParagraphDirection, which
            // ReadJson expects.
            var converter = new JsonSerializer();
            var paragraphSettings = (ParagraphSettings)value;

            converter.Serialize(writer, new
            {
                FirstLineIndent = paragraphSettings.FirstLineIndent,
                SpaceAfter = paragraphSettings.SpaceAfter,
                SpaceBefore = paragraphSettings.SpaceBefore,
                LeftIndent = paragraphSettings.LeftIndent,
                RightIndent = paragraphSettings.RightIndent,
                ParagraphDirection = paragraphSettings.Direction,
                Justification = paragraphSettings.Justification,
                DesiredWordSpacing = paragraphSettings.DesiredWordSpacing
            });
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var result = new ParagraphSettings();
            if (reader.TokenType != JsonToken.Null)
            {
                // Keys match case-sensitively and unknown ones are skipped. When two names map to
                // the same property, the later one in the document wins, so
                // {"SpaceAfter":2,"SpaceAfterParagraph":4} sets SpaceAfter to 4.
                foreach (var field in (JObject)serializer.Deserialize(reader))
                {
                    switch (field.Key)
                    {
                        case "FirstLineIndent":
                            // Numeric fields are read as float whatever their JSON number type, so
                            // an integer 12 becomes 12f.
                            result.FirstLineIndent = field.Value.Value<float>();
                            break;
                        case "SpaceAfter":
                        case "SpaceAfterParagraph":
                            result.SpaceAfter = field.Value.Value<float>();
                            break;
                        case "SpaceBefore":
                        case "SpaceBeforeParagraph":
                            result.SpaceBefore = field.Value.Value<float>();
                            break;
                        case "LeftIndent":
                            result.LeftIndent = field.Value.Value<float>();
                            break;
                        case "RightIndent":
                            result.RightIndent = field.Value.Value<float>();
                            break;
                        case "ParagraphDirection":
                            result.Direction = EnumParser.TryParse<ParagraphDirection>(field.Value.Value<string>());
                            break;
                        case "Justification":
                            result.Justification = EnumParser.TryParse<TextAlignment>(field.Value.Value<string>());
                            break;
                        case "DesiredWordSpacing":
                            result.DesiredWordSpacing = field.Value.Value<float>();
                            break;
                        default:
                            break;
                    }
                }
            }

            return result;
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(ParagraphSettings);
        }
    }
}
