/*
 * Reads and writes mockup containers with the default contract. It removes itself from the
 * serializer's converters around each call to avoid recursion. After reading, containers tagged
 * "for preview" get a default name and one visualization flag set.
 */
using System;
using Dalrivex.DesignAtoms.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrivex.DesignAtoms.Serialization.Json
{
    internal class MockupContainerConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // without this converter
            serializer.Converters.Remove(this);
            try
            {
                var jObject = JObject.FromObject(value, serializer);
                jObject.WriteTo(writer);
            }
            finally { serializer.Converters.Add(this); }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var jObject = JObject.Load(reader);

            // without this converter
            serializer.Converters.Remove(this);
            MockupContainer instance;
            try
            {
                instance = jObject.ToObject<MockupContainer>(serializer);
            }
            finally{ serializer.Converters.Add(this); }

            // Only tagged containers are adjusted. An empty or null name is replaced by the
            // model's mockup container name constant. A tag value of boolean true sets NoShow;
            // false or any non-boolean value sets NoPrint instead.
            if (instance != null && instance.Tags.ContainsKey("for preview"))
            {
                if (string.IsNullOrEmpty(instance.Name))
                    instance.Name = Dalrivex.DesignAtoms.Model.Const.MockupContainerName;
                if (instance.Tags["for preview"] is bool && (bool)instance.Tags["for preview"])
                    instance.VisualizationPermissions.NoShow = true;
                else
                    instance.VisualizationPermissions.NoPrint = true;
            }
            return instance;
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(MockupContainer);
        }
    }
}
