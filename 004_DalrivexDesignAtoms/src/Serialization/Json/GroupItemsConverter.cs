/*
 * Serializes and deserializes group items, handling their child item lists separately. The group
 * itself goes through the serializer with this converter removed, so it is not re-entered.
 * Children are handled one at a time with the converter added back, so nested groups pass through
 * it again. Writing replaces the default items output with an array and sets "$type" from the
 * group's Type. Reading blanks "items", builds the group, then rebuilds the list from the saved
 * array by each child's "$type". Both paths toggle the shared Converters collection and restore it
 * in a finally block.
 */
using System;
using System.Collections.Generic;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.Model.Items;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq;
using NLog;

namespace Dalrivex.DesignAtoms.Serialization.Json
{
    public class GroupItemsConverter : JsonConverter
    {
        private static readonly NLog.ILogger _logger = NLog.LogManager.GetCurrentClassLogger();
        private const string _typePropertyName = "$type";
        private const string _namePropertyName = "name";
        private const string _itemsPropertyName = "items";

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var logMsg = $@"{nameof(GroupItemsConverter)}.{nameof(WriteJson)}";
            _logger.TraceExt($"{logMsg} start", methodName: nameof(WriteJson));
            // without this converter
            serializer.Converters.Remove(this);
            try
            {
                var groupItem = (GroupItem)value;
                JObject jObject = JObject.FromObject(groupItem, serializer);
                jObject[_typePropertyName] = groupItem.Type;
                // serialize group's items
                jObject[_itemsPropertyName] = SerializeItemsList(this, serializer, groupItem.Items);
                jObject.WriteTo(writer);
            }
            finally 
            { 
                serializer.Converters.Add(this);
                _logger.TraceExt($"{logMsg} end", methodName: nameof(WriteJson));
            }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;
            JObject jObject = JObject.Load(reader);
            if (jObject == null)
                return null;

            // without this converter
            serializer.Converters.Remove(this);
            GroupItem instance;
            try
            {
                var itemsArray = jObject[_itemsPropertyName] as JArray;
                // Nulling items before ToObject keeps the default deserializer from building the
                // children. The saved array is read afterwards with a type lookup per item.
                jObject[_itemsPropertyName] = null;
                instance = jObject.ToObject<GroupItem>(serializer);
                instance.Items = DeserializeItemsList(this, serializer, itemsArray, _logger);
            }
            finally
            {
                serializer.Converters.Add(this);
            }
            return instance;
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(GroupItem);
        }

        /// <summary>
        /// Skips array entries that are not JObjects and resolves each child's type from its
        /// "$type" string. Each child is deserialized with the converter present, so nested groups
        /// go through ReadJson. A result that is not an Item becomes null in the list. ToList
        /// builds every item before the finally runs.
        /// </summary>
        public static List<Item> DeserializeItemsList(JsonConverter converter, JsonSerializer serializer, JArray itemsArray, NLog.ILogger ccLogger)
        {
            string logMsg = $"{nameof(GroupItemsConverter)}.{nameof(SerializeItemsList)}";
            _logger.TraceExt($"{logMsg} start", methodName: nameof(DeserializeItemsList));
            try
            {
                return itemsArray.OfType<JObject>().Select(itemJObject => 
                    {
                        _logger.TraceExt($"{logMsg} deserialize item start", methodName: nameof(DeserializeItemsList));
                        JToken typeJToken;
                        if (!itemJObject.TryGetValue(_typePropertyName, out typeJToken))
                            ccLogger.Error("$type not found");

                        Type itemType = PlaceholderItemConverter.GetModelItemType(typeJToken.Value<string>());

                        // The caller removed the converter beforehand, so adding it for this one
                        // child and removing it again restores that removed state after every
                        // item.
                        serializer.Converters.Add(converter);
                        Item deserializedItem = itemJObject.ToObject(itemType, serializer) as Item;
                        serializer.Converters.Remove(converter);
                        _logger.TraceExt($"{logMsg} deserialize item [{deserializedItem?.Type}#{deserializedItem?.Id}#{deserializedItem?.Name}] end", methodName: nameof(DeserializeItemsList));
                        return deserializedItem;
                    }
                ).ToList();
            }
            finally { _logger.TraceExt($"{logMsg} end", methodName: nameof(DeserializeItemsList)); }

        }

        /// <summary>
        /// Each item is serialized with the converter added, so nested groups go through WriteJson.
        /// The converter is then removed, leaving the collection as the caller had it.
        /// </summary>
        public static JArray SerializeItemsList(JsonConverter converter, JsonSerializer serializer, IList<Item> items)
        {
            string logMsg = $"{nameof(GroupItemsConverter)}.{nameof(SerializeItemsList)}";
            _logger.TraceExt($"{logMsg} start", methodName: nameof(SerializeItemsList));

            try
            {
                return JArray.FromObject(items.Select(item =>
                      {
                          _logger.TraceExt($"{logMsg} serialize item [{item.Type}#{item.Id}#{item.Name}] start", methodName: nameof(SerializeItemsList));
                          serializer.Converters.Add(converter); // for writing without this converter

                          string initName = null;
                          var parentGroupItem = item.ParentGroupItem;
                          // for avoiding names existence
                          while (parentGroupItem != null && initName == null)
                          {
                              if (parentGroupItem.Name == item.Name)
                              {
                                  initName = item.Name;
                                  item.Name = item.Name + Guid.NewGuid().ToString("n");
                              }
                              parentGroupItem = parentGroupItem.ParentGroupItem;
                          }

                          JObject itemsJObject = JObject.FromObject(item, serializer);

                          // Puts the original name back in the emitted JSON and on the object, so
                          // the temporary suffix neither reaches the output nor outlives the call.
                          if (initName != null)
                          {
                              itemsJObject[_namePropertyName] = initName;
                              item.Name = initName;
                          }

                          serializer.Converters.Remove(converter); // without this converter

                          _logger.TraceExt($"{logMsg} serialize item [{item.Type}#{item.Id}#{item.Name}] end", methodName: nameof(SerializeItemsList));
                          return itemsJObject;
                      }
                    )
                    );
            }
            finally { _logger.TraceExt($"{logMsg} end", methodName: nameof(SerializeItemsList)); }
        }
    }
}
