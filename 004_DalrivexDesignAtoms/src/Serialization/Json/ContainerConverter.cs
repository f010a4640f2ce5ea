/*
 * Reads containers through its base class's type-field logic. Before that, it rewrites the "type"
 * discriminator to "SurfaceContainer" when the discriminator is absent or equals "Block" or
 * "Clip", so such objects deserialize as SurfaceContainer.
 */
using System;
using Dalrivex.DesignAtoms.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrivex.DesignAtoms.Serialization.Json
{
    public class ContainerConverter : BaseTypeConverter<Container>
    {
        private const string _typeFieldName = "type";

        public ContainerConverter() : base(_typeFieldName)
        { }


        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var source = JObject.Load(reader);
            if (!source.TryGetValue(_typeFieldName, out var type) || type.ToString() == "Block" ||
                type.ToString() == "Clip")
            {
                source[_typeFieldName] = nameof(SurfaceContainer);
            }
            // The edited JObject is re-read through a new reader because Load has already consumed
            // the original reader.
            return base.ReadJson(source.CreateReader(), objectType, existingValue, serializer);
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(SurfaceContainer) || objectType.IsSubclassOf(typeof(SurfaceContainer));
        }
    }
}
