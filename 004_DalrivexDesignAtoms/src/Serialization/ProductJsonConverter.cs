/*
 * Converts model components by handing them to a separate inner JsonSerializer that carries a set
 * of specialized converters built from the constructor's services. Every read or write builds that
 * serializer anew through CreateSerializer, which lays the list from GetConverters over the base
 * settings. Reading always produces a Product from the loaded JSON object, and writing serializes
 * the value with the inner serializer, so the outer serializer's settings and converters play no
 * part in either.
 */
using System.Collections.Generic;
using System.Linq;
using Autofac;
using Dalrivex.DesignAtoms.Canvas;
using Dalrivex.DesignAtoms.ColorManagement;
using Dalrivex.DesignAtoms.Common.Interfaces;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Serialization.Json;
using Dalrivex.DesignAtoms.Serialization.Json.Product;
using Dalrivex.DesignAtoms.Services;
using Dalrivex.DesignAtoms.Storage;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ColorSerializer = Dalrivex.DesignAtoms.Serialization.Json.Product.ColorSerializer;
using GmColorSerializer = Dalrivex.DesignAtoms.Serialization.Json.Product.GmColorSerializer;
using JsonSerializer = Newtonsoft.Json.JsonSerializer;

namespace Dalrivex.DesignAtoms.Serialization
{
    public class ProductJsonConverter : JsonConverter
    {
        /// <summary>
        /// Lets a dependency container create instances where callers supply only the storages and
        /// the URL-conversion flag, with the other services resolved for them.
        /// </summary>
        public delegate ProductJsonConverter Factory(ISerializableStorage serializationStorage = null,
            ISerializableStorage runTimeStorage = null, bool convertUrlSourcesToStorage = false);

        private readonly bool _convertUrlSourcesToStorage;
        protected readonly ISerializableStorage _serializationStorage;
        protected readonly ISerializableStorage _runTimeStorage;
        protected readonly IConfiguration _configuration;
        protected readonly IFileCache _fileCache;
        protected readonly JsonSerializerSettings _jsonSerializerSettings;
        protected readonly IFontService _fontService;
        protected readonly IImageLoader _imageLoader;
        protected readonly IColorManagement _colorManagement;
        protected readonly ILifetimeScope _scope;
        protected readonly ISvgReaderFactory _svgReaderFactory;

        public ProductJsonConverter(IConfiguration configuration, IFontService fontService, IFileCache fileCache,
            IImageLoader imageLoader, IColorManagement colorManagement, ILifetimeScope scope,
            ISvgReaderFactory svgReaderFactory, ISerializableStorage serializationStorage = null,
            ISerializableStorage runTimeStorage = null, bool convertUrlSourcesToStorage = false,
            JsonSerializerSettings jsonSerializerSettings = null)
        {
            _jsonSerializerSettings = jsonSerializerSettings;
            _configuration = configuration;
            _fileCache = fileCache;
            _fontService = fontService;
            _imageLoader = imageLoader;
            _colorManagement = colorManagement;
            _scope = scope;
            _svgReaderFactory = svgReaderFactory;
            // With no runtime storage given, the file cache serves as it; the serialization
            // storage may stay null.
            if (runTimeStorage == null)
            {
                runTimeStorage = fileCache;
            }

            _serializationStorage = serializationStorage;
            _runTimeStorage = runTimeStorage;
            _convertUrlSourcesToStorage = convertUrlSourcesToStorage;
        }

        /// <summary>
        /// Each access builds a new color converter over the same file cache, color management and
        /// storages.
        /// </summary>
        protected virtual JsonConverter ColorConverter =>
            new JsonColorConverter(new ColorSerializer(), new GmColorSerializer(_fileCache, _colorManagement,
                _runTimeStorage, _serializationStorage));

        protected virtual IEnumerable<JsonConverter> GetConverters(IConfiguration configuration, IFileCache fileCache,
            ISerializableStorage serializationStorage, ISerializableStorage runTimeStorage, IImageLoader imageLoader,
            IColorManagement colorManagement, IFontService fontService, ILifetimeScope scope,
            ISvgReaderFactory svgReaderFactory, bool convertUrlSourcesToStorage)
        {
            // Each call builds a new list of new converter instances. Json.NET uses the first
            // converter in its list whose CanConvert accepts a type, so where two of these accept
            // the same type the earlier one wins, and reordering can change which one runs.
            return new List<JsonConverter>
            {
                new EdgeSizeConverter(),
                new EffectConverter(configuration.SepiaAlgorithm),
                new RectangleFConverter(),
                new PathConverter(),
                new MatrixConverter(),
                new BasePermissionsConverter(),
                new ImageSourceConverter(fileCache, imageLoader, fontService, svgReaderFactory, runTimeStorage,
                    serializationStorage, convertUrlSourcesToStorage),
                new PlaceholderItemConverter(),
                new ShapeItemConverter(scope, runTimeStorage, serializationStorage),
                new ItemConverter(scope),
                new PrintAreaUpgradeConverter(),
                new SurfaceConverter(),
                new MockupContainerConverter(),
                new SurfaceMockupUpgradeConverter(),
                new ProofImageRenderingConverter(scope),
                new JsonColorConverter(new ColorSerializer(), new GmColorSerializer(fileCache, colorManagement,
                    runTimeStorage, serializationStorage)),
                new ContainerConverter(),
                new MarginConverter(),
                new SafetyLineUpgradeConverter(),
                new GroupItemsConverter(),
                new ClipartItemsConverter(),
                new LayoutItemConverter(),
                new ViolationSettingsConverter(),
                new ParagraphSettingsConverter(),
                new OpenTypeFeatureConverter(),
            };
        }

        /// <summary>
        /// Returns the same converters used for serialization, except that URL sources are never
        /// converted to storage, whatever this instance was created with.
        /// </summary>
        public IEnumerable<JsonConverter> GetInternalConverters()
        {
            return GetConverters(_configuration, _fileCache, _serializationStorage, _runTimeStorage, _imageLoader,
                _colorManagement, _fontService, _scope, _svgReaderFactory, false);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var jsonSerializer = CreateSerializer();
            jsonSerializer.Serialize(writer, value);
        }

        public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue, 
            JsonSerializer topSerializer)
        {
            var data = JObject.Load(reader);
            // The result is always a Product, whatever objectType is requested, and the inner
            // serializer reads from the loaded JObject rather than from the original reader.
            return data.ToObject<Product>(CreateSerializer());
        }

        public override bool CanConvert(System.Type objectType)
        {
            return typeof(ModelComponent).IsAssignableFrom(objectType);
        }

        private JsonSerializer CreateSerializer()
        {
            // Explicit settings, when given, are applied over the global JsonConvert defaults;
            // otherwise only the global defaults apply.
            var jsonSerializer = JsonSerializer.CreateDefault(_jsonSerializerSettings ?? JsonConvert.DefaultSettings?.Invoke());
            // These two are set after the settings are applied, so they override them. Type names
            // are written only where the runtime type differs from the declared type, and null
            // members are left out.
            jsonSerializer.TypeNameHandling = TypeNameHandling.Auto;
            jsonSerializer.NullValueHandling = NullValueHandling.Ignore;
            foreach (var converter in GetConverters(_configuration, _fileCache, _serializationStorage,
                _runTimeStorage, _imageLoader, _colorManagement, _fontService, _scope, _svgReaderFactory,
                _convertUrlSourcesToStorage))
            {
                // A converter of the same class already present from the settings is replaced, so
                // a ContainerConverter from the settings gives way to the one built here, and the
                // new one goes after the remaining ones.
                var existingConverter = jsonSerializer.Converters.FirstOrDefault(x => x.GetType() == converter.GetType());
                if (existingConverter != null)
                {
                    jsonSerializer.Converters.Remove(existingConverter);
                }

                // Because fresh converters are added on every call, a change such as
                // EffectConverter removing and re-adding itself stays within this serializer.
                jsonSerializer.Converters.Add(converter);
            }

            return jsonSerializer;
        }
    }
}
