/*
 * Converts permission sets to and from JSON objects. Reading fills either an existing instance or
 * a new one of the requested type. Writing emits the properties that the serializer's contract
 * resolver reports for the runtime type.
 */
using System;
using Dalrivex.DesignAtoms.Model.Items;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Dalrivex.DesignAtoms.Serialization.Json
{
    public class BasePermissionsConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return typeof(BasePermissions).IsAssignableFrom(objectType);
        }

        /// <summary>
        /// Fills the existing permission set when there is one, so handlers attached to it stay.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;

            // Activator.CreateInstance needs a public parameterless constructor on objectType.
            // When the caller supplies an existing value, that object is filled in place and
            // returned.
            var permissions = existingValue ?? Activator.CreateInstance(objectType);
            serializer.Populate(reader, permissions);
            return permissions;
        }

        /// <summary>
        /// Writes the readable properties of the permission set's contract.
        /// </summary>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // The cast assumes an object contract. Each readable property that is not ignored is
            // written under its resolved JSON name, null values included. Values go back through
            // the serializer, so their own converters apply.
            var contract = (JsonObjectContract)serializer.ContractResolver.ResolveContract(value.GetType());
            writer.WriteStartObject();
            foreach (var property in contract.Properties)
            {
                if (property.Ignored || !property.Readable)
                    continue;

                writer.WritePropertyName(property.PropertyName);
                serializer.Serialize(writer, property.ValueProvider.GetValue(value));
            }
            writer.WriteEndObject();
        }
    }
}
