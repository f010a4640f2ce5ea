/*
 * Reads a ProofImageRendering config from JSON and renames the legacy "watermarkFontName" to
 * "watermarkFontPostScriptName". It asks the font service, resolved from the Autofac scope on each
 * call, for a suitable font and keeps its PostScript name. The converter then removes itself while
 * the JObject is deserialized normally. It is read-only: writing throws NotSupportedException.
 */
using Autofac;
using Dalrivex.DesignAtoms.Configuration.RenderingConfig;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace Dalrivex.DesignAtoms.Serialization.Json
{
    public class ProofImageRenderingConverter : JsonConverter
    {
        private readonly ILifetimeScope _scope;

        public ProofImageRenderingConverter(ILifetimeScope scope)
        {
            _scope = scope;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var jsonObject = serializer.Deserialize<JObject>(reader);
            if (jsonObject == null) return null;

            var fontNameToken = jsonObject["watermarkFontName"];
            if (fontNameToken != null)
            {
                jsonObject.Remove("watermarkFontName");

                // The stored font name goes to FindSuitableFont and only the PostScriptName of the
                // returned settings is kept; the old key is removed first, so the two keys never
                // coexist.
                var fontSettings = GetFontService().FindSuitableFont((string)fontNameToken);
                jsonObject["watermarkFontPostScriptName"] = fontSettings.PostScriptName;
            }


            serializer.Converters.Remove(this);
            try
            {
                return jsonObject.ToObject<RenderingConfig.ProofImageRendering>(serializer);
            }
            finally
            {
                serializer.Converters.Add(this);
            }
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(RenderingConfig.ProofImageRendering);
        }

        public override bool CanWrite => false;

        private IFontService GetFontService()
        {
            return _scope.Resolve<IFontService>();
        }
    }
}
