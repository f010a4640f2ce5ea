using System;
using Dalrivex.DesignAtoms.ColorManagement;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Serialization;
using Dalrivex.DesignAtoms.Serialization.Json;
using Dalrivex.DesignAtoms.Serialization.Json.Product;
using Dalrivex.DesignAtoms.Services.Logger;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Newtonsoft.Json;

namespace Dalrivex.DesignAtoms.Storage
{
    /// <summary>
    /// JSON of canvas state, item handler data and colour data: the default settings plus the
    /// geometry converters and the colour converter that keeps profiles in the file cache.
    /// </summary>
    public class JsonSerializer
    {
        private readonly JsonSerializerSettings _settings;
        private readonly ILogger _ccLogger;

        public JsonSerializer(IConfiguration configuration, IFileCache fileCache, ILogger ccLogger, IColorManagement colorManagement)
        {
            _ccLogger = ccLogger;
            _settings = DefaultJsonSettings.Get(configuration);
            _settings.Converters.Add(new PointFConverter());
            _settings.Converters.Add(new RectangleFConverter());
            _settings.Converters.Add(new PathConverter());
            _settings.Converters.Add(new JsonColorConverter(new ColorSerializer(), new GmColorSerializer(fileCache, colorManagement)));
        }

        public string Serialize(object value)
        {
            return JsonConvert.SerializeObject(value, _settings);
        }

        public T Deserialize<T>(string json)
        {
            return (T)Deserialize(json, typeof(T));
        }

        /// <summary>
        /// A failure is logged and thrown on.
        /// </summary>
        public object Deserialize(string json, Type type)
        {
            try
            {
                return JsonConvert.DeserializeObject(json, type, _settings);
            }
            catch (JsonException ex)
            {
                _ccLogger?.Error("Can not read " + type.Name + " from JSON.", ex);
                throw;
            }
        }
    }
}
