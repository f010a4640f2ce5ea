/*
 * Reads and writes image effects as JSON objects tagged with a "__type" property that holds the
 * effect's class name. Writing serializes the effect normally and adds the tag. Reading resolves
 * the tag as a class in BaseImageEffect's namespace and assembly, builds FiltersEffect by hand so
 * it starts with the configured default sepia algorithm, and passes other effect types back to the
 * serializer. Around each nested call the converter takes itself out of the serializer's list, so
 * the inner call does not land here again.
 */
#region

using System;
using Dalrivex.DesignAtoms.Model.Effects;
using NLog;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

#endregion

namespace Dalrivex.DesignAtoms.Serialization.Json
{
    public class EffectConverter : JsonConverter
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        private readonly SepiaAlgorithm _defaultSepiaAlgorithm;
        private const string _typePropertyName = "__type";

        public EffectConverter(SepiaAlgorithm defaultSepiaAlgorithm)
        {
            _defaultSepiaAlgorithm = defaultSepiaAlgorithm;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Without this removal, FromObject would pick this converter for the same value and
            // recurse endlessly; the finally block puts it back, at the end of the list, even if
            // serialization throws.
            serializer.Converters.Remove(this);
            try
            {
                var jo = JObject.FromObject(value, serializer);
                jo[_typePropertyName] = value.GetType().Name;
                jo.WriteTo(writer);
            }
            finally
            {
                serializer.Converters.Add(this);
            }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.StartArray)
            {
                return serializer.Deserialize(reader, objectType);
            }
            var jo = JObject.Load(reader);
            if (!jo.TryGetValue(_typePropertyName, out var typeToken))
            {
                _logger.Error("EffectConverter: data object does not have typeProperty value (__type) ");
                return null;
            }
            // For example, "__type": "FiltersEffect" resolves to FiltersEffect in
            // BaseImageEffect's namespace, and a name outside that namespace is not found.
            var typeName = typeof(BaseImageEffect).Namespace + "." + typeToken.Value<string>();
            var type = typeof(BaseImageEffect).Assembly.GetType(typeName);
            if (type == typeof(FiltersEffect))
            {
                // The six lowercase keys are looked up case-sensitively and must be present. The
                // optional sepiaAlgorithm key replaces the constructor's default only when it is
                // neither null nor undefined.
                var result = new FiltersEffect(_defaultSepiaAlgorithm)
                {
                    Brightness = jo["brightness"].Value<int>(),
                    Contrast = jo["contrast"].Value<int>(),
                    Hue = jo["hue"].Value<int>(),
                    Saturation = jo["saturation"].Value<int>(),
                    Grayscale = jo["grayscale"].Value<bool>(),
                    Sepia = jo["sepia"].Value<bool>(),
                };
                if (jo.TryGetValue("sepiaAlgorithm", out var sepiaToken))
                {
                    if (sepiaToken.Type != JTokenType.Null && sepiaToken.Type != JTokenType.Undefined)
                    {
                        result.SepiaAlgorithm = sepiaToken.ToObject<SepiaAlgorithm>(serializer);
                    }
                }
                return result;
            }

            serializer.Converters.Remove(this);
            var result1 = jo.ToObject(type, serializer);
            serializer.Converters.Add(this);
            return result1;
        }

        public override bool CanConvert(Type objectType)
        {
            return typeof(BaseImageEffect).IsAssignableFrom(objectType);
        }
    }
}
