/*
 * Reads a Unit from a JSON scalar. Text that parses as an int becomes that many points, so 12
 * gives Unit.Point(12); anything else goes through Unit.Parse. Writing is not supported.
 */
using System;
using Dalrivex.DesignAtoms.Convert.Unit;
using Newtonsoft.Json;

namespace Dalrivex.DesignAtoms.Serialization.Json
{
    public class UnitJsonConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotImplementedException();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
            JsonSerializer serializer)
        {
            var numberAsString = reader.Value.ToString();
            int i;
            return int.TryParse(numberAsString, out i) ? Unit.Point(i) : Unit.Parse(reader.Value.ToString());
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(Unit);
        }
    }
}
