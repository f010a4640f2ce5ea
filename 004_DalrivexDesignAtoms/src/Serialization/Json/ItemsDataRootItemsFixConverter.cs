/*
 * Before deserializing ItemsData, lifts the properties of a nested "rootItems" or "RootItems"
 * object up to the top level and drops the nested object. Keys already present at the top level
 * keep their top-level value, so {"rootItems":{"a":1,"b":2},"b":3} becomes {"b":3,"a":1}. The
 * converter only reads, since CanWrite is false.
 */
#region

using System;
using System.Collections.Generic;
using Dalrivex.DesignAtoms.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

#endregion

namespace Dalrivex.DesignAtoms.Serialization.Json
{
    public class ItemsDataRootItemsFixConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
            JsonSerializer serializer)
        {
            var jo = JObject.Load(reader);
            // Removing itself lets ToObject deserialize ItemsData normally without re-entering
            // this converter, and the finally block restores it even when deserialization throws.
            serializer.Converters.Remove(this);
            try
            {
                FixRootItems(jo, "rootItems");
                FixRootItems(jo, "RootItems");
                return jo.ToObject(objectType, serializer);
            }
            finally
            {
                serializer.Converters.Add(this);
            }
        }

        private void FixRootItems(JObject jObject, string property)
        {
            var jToken = jObject[property];
            if (jToken == null || !(jToken is JObject))
            {
                return;
            }

            try
            {
                var rootItems = (JObject)jObject[property];
                var itemsToMove = new List<string>();
                // Keys are collected first and removed after the loop, because changing rootItems
                // while enumerating it would throw.
                foreach (var rootItem in rootItems)
                {
                    if (!jObject.ContainsKey(rootItem.Key))
                    {
                        jObject[rootItem.Key] = rootItem.Value;
                        itemsToMove.Add(rootItem.Key);
                    }
                }

                foreach (var key in itemsToMove)
                {
                    rootItems.Remove(key);
                }
            }
            finally
            {
                // This runs even if copying fails, so the nested property never reaches ItemsData
                // deserialization.
                jObject.Remove(property);
            }
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(ItemsData);
        }

        public override bool CanRead => true;

        public override bool CanWrite => false;
    }
}
