/*
 * Writes and reads LayoutItem with Json.NET's default contract instead of a hand-written mapping.
 * It removes itself from the serializer's converter list for the nested call, so that call doesn't
 * loop back into this converter. For the same call it adds LayoutSettingsConverter if that
 * converter is absent. Child items go through GroupItemsConverter helpers, and "$type" is written
 * from the item's Type. Each change to the converter list is undone in a finally block, so the
 * serializer is restored even when a nested call throws.
 */
using System;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.Model.Items;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;

namespace Dalrivex.DesignAtoms.Serialization.Json.Product
{
    public class LayoutItemConverter : JsonConverter
    {
        /// <summary>
        /// Set from layoutItem.Type after default serialisation, replacing any value that pass
        /// produced.
        /// </summary>
        private const string _typePropertyName = "$type";
        private const string _itemsPropertyName = "items";

        private readonly LayoutSettingsConverter _layoutSettingsConverter;
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();
        public LayoutItemConverter()
        {
            _layoutSettingsConverter = new LayoutSettingsConverter();
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var layoutItem = (LayoutItem)value;

            JObject json;
            // Remove reports whether this converter was registered, so it is re-added only when
            // the caller had registered it.
            var hadThis = serializer.Converters.Remove(this);
            // Added only when absent, so the finally block never removes a settings converter the
            // caller registered.
            var addedSettings = !serializer.Converters.Contains(_layoutSettingsConverter);
            if (addedSettings)
                serializer.Converters.Add(_layoutSettingsConverter);
            try
            {
                json = JObject.FromObject(layoutItem, serializer);
            }
            finally
            {
                if (addedSettings)
                    serializer.Converters.Remove(_layoutSettingsConverter);
                if (hadThis)
                    serializer.Converters.Add(this);
            }

            json[_typePropertyName] = layoutItem.Type;

            // The converter is taken out again and handed to the item helper explicitly instead of
            // being found through the list.
            var hadThisForItems = serializer.Converters.Remove(this);
            try
            {
                json[_itemsPropertyName] = GroupItemsConverter.SerializeItemsList(this, serializer, layoutItem.Items);
            }
            finally
            {
                if (hadThisForItems)
                    serializer.Converters.Add(this);
            }
            json.WriteTo(writer);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            var json = JObject.Load(reader);
            if (json == null)
            {
                return null;
            }

            LayoutItem result;
            var hadThis = serializer.Converters.Remove(this);
            var addedSettings = !serializer.Converters.Contains(_layoutSettingsConverter);
            if (addedSettings)
                serializer.Converters.Add(_layoutSettingsConverter);
            try
            {
                // Children are detached and the key nulled so ToObject binds only the layout's own
                // fields. If "items" is not an array, null is passed to the helper.
                var items = json[_itemsPropertyName] as JArray;
                json[_itemsPropertyName] = null;
                // This runs without this converter registered, so binding the LayoutItem cannot
                // re-enter ReadJson.
                result = json.ToObject<LayoutItem>(serializer);
                result.Items = GroupItemsConverter.DeserializeItemsList(this, serializer, items, _logger);
            }
            finally
            {
                if (addedSettings)
                    serializer.Converters.Remove(_layoutSettingsConverter);
                if (hadThis)
                    serializer.Converters.Add(this);
            }

            return result;
        }

        public override bool CanConvert(Type objectType)
        {
            // Exact type match only; types derived from LayoutItem are not picked up.
            return objectType == typeof(LayoutItem);
        }
    }
}
