/*
 * Merges several objects of one type by serializing each to a JSON object, merging the later ones
 * over the earlier ones, and deserializing the result. Later non-null values win, null properties
 * leave earlier values alone, and arrays are replaced whole.
 */
using System.Linq;
using Dalrivex.DesignAtoms.Serialization.Json;
using Dalrivex.DesignAtoms.Serialization.Json.Product;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace Dalrivex.DesignAtoms.Services
{
    public class MergeUtil : IMergeUtil
    {
        private readonly JsonSerializer _mergeSerializer;

        public MergeUtil(JsonColorConverter colorConverter, IFileCache fileCache = null)
        {
            // NullValueHandling.Ignore leaves null properties out of the JSON, so they can't
            // overwrite earlier values. TypeNameHandling.Auto writes type names where the declared
            // type differs, so polymorphic members come back as their concrete types.
            _mergeSerializer = new JsonSerializer
            {
                NullValueHandling = NullValueHandling.Ignore,
                ContractResolver = new WritablePropertiesOnlyResolver(),
                TypeNameHandling = TypeNameHandling.Auto
            };
            _mergeSerializer.Converters.Add(colorConverter);
            // The imaging library's colours (the rendering settings' background colours), which
            // the reflection contract would write without their channels.
            _mergeSerializer.Converters.Add(new Serialization.Json.ColorConverter(fileCache, null));
        }

        /// <summary>
        /// The cast makes the call go to the IEnumerable overload instead of back into this params
        /// method.
        /// </summary>
        public T Merge<T>(params T[] objects) where T : class => Merge<T>((System.Collections.Generic.IEnumerable<T>)objects);

        public T Merge<T>(System.Collections.Generic.IEnumerable<T> objects) where T : class
        {
            // Null inputs are dropped. An empty or all-null input returns null.
            objects = objects.Where(o => o != null).ToArray();

            if (!objects.Any())
            {
                return null;
            }

            // Aggregate merges into the first freshly built JObject, so the input objects are not
            // changed. Example: A {X:1, Y:[1,2]} merged with B {Y:[3]} gives {X:1, Y:[3]}.
            return objects
                .Select(o => JObject.FromObject(o, _mergeSerializer))
                .Aggregate((acc, current) =>
                {
                    acc.Merge(current, new JsonMergeSettings
                    {
                        MergeArrayHandling = MergeArrayHandling.Replace,
                        MergeNullValueHandling = MergeNullValueHandling.Ignore
                    });

                    return acc;
                })
                .ToObject<T>(_mergeSerializer);
        }
    }
}
