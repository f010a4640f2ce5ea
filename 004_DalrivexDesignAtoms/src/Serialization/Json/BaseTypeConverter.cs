/*
 * Writes objects of a base type and its subclasses with a type-name field in the JSON, and reads
 * that field back to restore the concrete class. Writing serializes the value normally and then
 * adds the field. Reading maps the field back to a class name and resolves that class in the base
 * type's namespace and assembly before deserializing into it. In both directions this converter is
 * taken out of the serializer's converter list and put back in a finally block. Child converters
 * are added only for the duration of a read.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using NLog;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Newtonsoft.Json.Linq;

namespace Dalrivex.DesignAtoms.Serialization.Json
{
    public class BaseTypeConverter<TBase>: JsonConverter
    {
        private readonly string _typeFieldName;
        private readonly Dictionary<string, string> _typeNameToTypeField;
        private readonly Dictionary<string, string> _typeFieldToTypeName;

        protected readonly IList<JsonConverter> _childConverters = new List<JsonConverter>();

        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();


        public BaseTypeConverter(string typeFieldName = "_type", Dictionary<string, string> typeMapping = null)
        {
            _typeFieldName = typeFieldName;
            _typeNameToTypeField = typeMapping ?? new Dictionary<string, string>();
            // The reverse map ignores case, so a stored "textitem" matches the mapping value
            // "TextItem". If two type names share one field value, the later entry wins.
            _typeFieldToTypeName = new Dictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);
            foreach (var pair in _typeNameToTypeField)
            {
                _typeFieldToTypeName[pair.Value] = pair.Key;
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            string typeName = value.GetType().Name;
            // An unmapped type writes its own short class name as the field value.
            string typeField = _typeNameToTypeField.ContainsKey(typeName) ? _typeNameToTypeField[typeName] : typeName;

            // The converter is removed because JObject.FromObject with this serializer would
            // otherwise choose it again for the same value and recurse.
            serializer.Converters.Remove(this);
            try
            {
                var jObject = JObject.FromObject(value, serializer);
                jObject[_typeFieldName] = typeField;
                jObject.WriteTo(writer);
            }
            finally
            {
                serializer.Converters.Add(this);
            }
        }

        protected object ReadFromJObject(JObject jObject, JsonSerializer serializer)
        {
            if (!jObject.TryGetValue(_typeFieldName,
                StringComparison.CurrentCultureIgnoreCase, out JToken jToken))
            {
                // A missing type field is logged and returns null instead of throwing.
                _logger.Error(_typeFieldName + " not found");
                return null;
            }

            var baseType = typeof(TBase);
            string sourceTypeField = jToken.Value<string>();
            string typeName = _typeFieldToTypeName.ContainsKey(sourceTypeField)
                ? _typeFieldToTypeName[sourceTypeField]
                : sourceTypeField;
            // The class must live in the same namespace and assembly as TBase. For example, a
            // field "Foo" with no mapping resolves Namespace.Foo in TBase's assembly.
            Type objectType = Type.GetType(string.Format("{0}.{1}, {2}", baseType.Namespace, typeName, baseType.Assembly));
            // Removed for the same recursion reason as in WriteJson, because the concrete type
            // also satisfies CanConvert.
            serializer.Converters.Remove(this);
            try
            {

                foreach (var jsonConverter in _childConverters)
                {
                    serializer.Converters.Add(jsonConverter);
                }

                return jObject.ToObject(objectType, serializer);
            }
            finally
            {
                serializer.Converters.Add(this);
                foreach (var jsonConverter in _childConverters)
                {
                    serializer.Converters.Remove(jsonConverter);
                }
            }
           
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var jObject = JObject.Load(reader);
            // The check avoids turning the whole object into a string when trace logging is off.
            if (_logger.IsTraceEnabled)
                _logger.TraceExt($"BaseTypeConverter.ReadJson:\n\r{jObject}");
            return ReadFromJObject(jObject, serializer);
        }

        public override bool CanConvert(Type objectType)
        {
            // Accepts TBase and every type assignable to it.
            return typeof(TBase).IsAssignableFrom(objectType);
        }
    }
}
