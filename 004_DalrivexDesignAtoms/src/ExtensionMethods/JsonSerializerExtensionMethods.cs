/*
 * Reads and writes JSON with Newtonsoft's JsonSerializer straight on a stream in a chosen text
 * encoding.
 */
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace Dalrivex.DesignAtoms.ExtensionMethods
{
    public static class JsonSerializerExtensionMethods
    {
        public static T Deserialize<T>(this JsonSerializer serializer, Stream stream, Encoding encoding)
        {
            // Disposing the StreamReader also closes the given stream, so the stream cannot be
            // read again after this call.
            using (var textReader = new StreamReader(stream, encoding))
            {
                using (var jsonReader = new JsonTextReader(textReader))
                {
                    return serializer.Deserialize<T>(jsonReader);
                }
            }
        }

        public static void Serialize(this JsonSerializer serializer, object value, Stream toStream, Encoding encoding)
        {
            // Disposing the writers flushes the JSON into the stream and then closes it. A
            // MemoryStream target can still hand back its bytes through ToArray.
            using (var streamWriter = new StreamWriter(toStream, encoding))
            {
                using (var jsonWriter = new JsonTextWriter(streamWriter))
                {
                    serializer.Serialize(jsonWriter, value);
                }
            }
        }
    }
}
