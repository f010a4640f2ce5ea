/*
 * Writes a State as JSON to a stream or a string and reads it back by first loading the whole text
 * into a JObject, then converting it with the configured serializer, so the registered converters
 * apply on every path. Both stream overloads use _encoding, UTF-16 little-endian, so a stream
 * written here is read back with the matching encoding. The string overloads involve no byte
 * encoding at all.
 */
using System.IO;
using System.Text;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Serialization.Json.Product;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrivex.DesignAtoms.Serialization.Json
{
    /// <summary>
    /// Reads and writes a whole State through one serializer that carries the product, colour and
    /// base state data converters, and the imaging library's colour converter for the rendering
    /// settings' background colours.
    /// </summary>
    public class StateSerializer
    {
        private readonly JsonSerializer _jsonSerializer;
        private readonly Encoding _encoding = Encoding.Unicode;

        public StateSerializer(ProductJsonConverter productConverter, JsonColorConverter colorConverter, BaseStateDataConverter baseStateDataConverter, IFileCache fileCache = null)
        {
            _jsonSerializer = JsonSerializer.CreateDefault();
            _jsonSerializer.Converters.Add(productConverter);
            _jsonSerializer.Converters.Add(colorConverter);
            _jsonSerializer.Converters.Add(baseStateDataConverter);
            _jsonSerializer.Converters.Add(new ColorConverter(fileCache, null));
        }

        public void Serialize(State state, Stream toStream)
        {
            // leaveOpen keeps the caller's stream usable after the writer is disposed and its
            // 1024-char buffer is flushed.
            using (var writer = new StreamWriter(toStream, _encoding, 1024, leaveOpen: true))
            {
                _jsonSerializer.Serialize(writer, state);
            }
        }

        public string Serialize(State state)
        {
            using (var writer = new StringWriter())
            {
                _jsonSerializer.Serialize(writer, state);
                return writer.ToString();
            }
        }

        public TState Deserialize<TState>(string data) where TState : State
        {
            using (var stringReader = new StringReader(data))
            {
                return Deserialize<TState>(stringReader);
            }
        }

        public TState Deserialize<TState>(Stream data) where TState : State
        {
            // Unlike the writing overload, this reader is created without leaveOpen, so disposing
            // it also closes data.
            using (var streamReader = new StreamReader(data, _encoding))
            {
                return Deserialize<TState>(streamReader);
            }
        }

        private TState Deserialize<TState>(TextReader reader) where TState : State
        {
            using (var jsonReader = new JsonTextReader(reader))
            {
                JObject stateJObject = JObject.Load(jsonReader);
                // Passing _jsonSerializer instead of a default serializer is what lets the
                // product, colour and base state data converters handle their types.
                return stateJObject.ToObject<TState>(_jsonSerializer);
            }
        }
    }
}
