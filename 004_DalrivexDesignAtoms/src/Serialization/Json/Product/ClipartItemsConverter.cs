/*
 * Converts ClipartItem to and from JSON, handing its nested items list to GroupItemsConverter's
 * list helpers rather than to default serialization. In both directions this converter is taken
 * out of the serializer while the ClipartItem itself goes through default conversion, and a
 * finally block puts it back even if conversion throws. Writing adds a "$type" property taken from
 * the item's Type. Reading sets the raw items aside before default conversion, then assigns Items
 * and, when present, ColorGroups.
 */
using System;
using System.Collections.Generic;
using Dalrivex.DesignAtoms.Model.Items;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;

namespace Dalrivex.DesignAtoms.Serialization.Json.Product
{
    public class ClipartItemsConverter : JsonConverter
    {
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        private const string _typePropertyName = "$type";
        private const string _itemsPropertyName = "items";
        private const string _colorGroupsPropertyName = "colorGroups";

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Without this removal, JObject.FromObject would pick this converter again for the
            // same ClipartItem and call WriteJson without end.
            serializer.Converters.Remove(this);
            try
            {
                ClipartItem toSerialize = (ClipartItem)value;
                JObject jObject = JObject.FromObject(toSerialize, serializer);
                jObject[_typePropertyName] = toSerialize.Type;
                // Overwrites whatever default serialization produced for items with the helper's
                // output.
                jObject[_itemsPropertyName] = GroupItemsConverter.SerializeItemsList(this, serializer, toSerialize.Items);
                jObject.WriteTo(writer);
            }
            finally
            {
                serializer.Converters.Add(this);
            }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }
            JObject jObject = JObject.Load(reader);
            if (jObject == null)
            {
                return null;
            }
            serializer.Converters.Remove(this);
            ClipartItem toReturn;
            try
            {
                // The as cast yields null when items is missing or is not a JSON array.
                JArray itemsObject = jObject[_itemsPropertyName] as JArray;
                // Cleared so ToObject does not try to build the items list itself; the saved array
                // goes to the helper instead.
                jObject[_itemsPropertyName] = null;
                toReturn = jObject.ToObject<ClipartItem>(serializer);
                toReturn.Items = GroupItemsConverter.DeserializeItemsList(this, serializer, itemsObject, _logger);
                // A missing colorGroups key makes the indexer return null, so the groups are only read when present.
                JToken colorGroupsToken = jObject[_colorGroupsPropertyName];
                if (colorGroupsToken != null)
                {
                    toReturn.ColorGroups = colorGroupsToken.ToObject<List<ClipartItem.ColorGroup>>(serializer);
                }
            }
            finally
            {
                serializer.Converters.Add(this);
            }
            return toReturn;
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(ClipartItem);
        }
    }
}
