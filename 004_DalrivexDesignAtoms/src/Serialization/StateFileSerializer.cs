/*
 * Writes a State as a tar archive of UTF-16 JSON entries for the product, rendering config and UI
 * config, plus a CustomData folder with an index, and reads such packages back into a State.
 * Reading first peeks at the stream: a leading '{' means the whole stream is bare product JSON,
 * otherwise it is opened as an archive. From there, whether renderingConfig.json exists and which
 * keys its text contains decide whether rendering and watermark settings come from product.json,
 * the rendering file or older key names. Loaded configs are merged over defaults, and custom data
 * is restored through its index. The stream to read must be seekable.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Configuration.RenderingConfig;
using Dalrivex.DesignAtoms.Exceptions;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Model.Color;
using Dalrivex.DesignAtoms.Model.CustomData;
using Dalrivex.DesignAtoms.Serialization.Json;
using Dalrivex.DesignAtoms.Serialization.Json.Product;
using Dalrivex.DesignAtoms.Services;
using Dalrivex.DesignAtoms.Storage;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using NLog;
using AutoMapper;
using FileFormat = Dalrivex.GraphicsMill.Codecs.FileFormat;
using ColorSpace = Dalrivex.GraphicsMill.ColorSpace;
using JsonSerializer = Newtonsoft.Json.JsonSerializer;

namespace Dalrivex.DesignAtoms.Serialization
{
	public class StateFileSerializer : IStateFileSerializer
	{
		public const string DataSchemaKey = "dataSchema";

		protected static readonly Logger _logger = LogManager.GetLogger(nameof(StateFileSerializer));

		/// <summary>
		/// Every JSON entry is written and read as UTF-16 little-endian, so both sides must change
		/// together or existing packages stop reading.
		/// </summary>
		private static readonly Encoding _textEncoding = Encoding.Unicode;

		private static readonly string _productFileName = "product.json";
		/// <summary>
		/// The mere presence of this entry separates the archive layout from the older one that
		/// kept rendering settings in product.json.
		/// </summary>
		private static readonly string _renderingFileName = "renderingConfig.json";
		private static readonly string _uiConfigFileName = "uiConfig.json";

		private readonly ProductJsonConverter.Factory _createProductConverter;

		/// <summary>
		/// Handles the model's own colours, while the field below handles the imaging library's
		/// colours in rendering backgrounds.
		/// </summary>
		private readonly JsonColorConverter _colorConverter;

		private readonly IMergeUtil _mergeUtil;

		/// <summary>
		/// The imaging library's colour converter, for the rendering settings' background colours.
		/// </summary>
		private readonly Json.ColorConverter _gmColorConverter;

		public StateFileSerializer(ProductJsonConverter.Factory productConverterFactory,
			JsonColorConverter colorConverter,
			IMergeUtil mergeUtil,
			IFileCache fileCache = null)
		{
			_createProductConverter = productConverterFactory;
			_colorConverter = colorConverter;
			_mergeUtil = mergeUtil;
			// The file cache may be null; the converter is built once and shared by every call.
			_gmColorConverter = new Json.ColorConverter(fileCache, null);
		}

		public void Serialize(State state, Stream outStream, ISerializableStorage resourceStorage = null, bool convertUrlSourcesToStorage = false)
		{
			try
			{
				// Non-seekable streams log -1 for both positions, so the logged length is then 0
				// and means nothing.
				var startPos = outStream.CanSeek ? outStream.Position : -1;
				_logger.TraceExt("begin ...");
				// The end position is read only after this block disposes the archive, so it
				// counts anything written on close.
				using (var stateStorage = new Storage.TarArchive.TarArchive(outStream, Storage.TarArchive.TarArchive.Mode.Create))
				{
					// Without a separate resource storage, product resources go into the same
					// archive as the JSON entries.
					resourceStorage = resourceStorage ?? stateStorage;

					_logger.TraceExt($"SerializeToStorage Product");
					SerializeToStorage(state.Product, _productFileName, stateStorage,
						_createProductConverter(resourceStorage, null, convertUrlSourcesToStorage));

					_logger.TraceExt($"SerializeToStorage RenderingConfig");
					SerializeToStorage(state.RenderingConfig, _renderingFileName, stateStorage, _colorConverter, _gmColorConverter);

					_logger.TraceExt($"SerializeToStorage UiConfig");
					SerializeToStorage(state.UiConfig, _uiConfigFileName, stateStorage);

					_logger.TraceExt($"SerializeCustomData");
					SerializeCustomData(state, stateStorage);
				}

				var endPos = outStream.CanSeek ? outStream.Position : -1;
				_logger.DebugExt($"Serialized state to stream. Position at start: {startPos}, at end: {endPos}, length: {endPos-startPos}");
			}
			catch (Exception ex)
			{
				_logger.ErrorExt(ex, "Serialization exception");
				// Every failure is logged and rethrown wrapped, keeping the original as the inner
				// exception.
				throw new StateSerializationException("Unable to serialize state. See inner exception", ex);
			}
			finally
			{
				_logger.TraceExt("end ");
			}
		}

		private void SerializeCustomData(State state, Storage.TarArchive.TarArchive stateStorage)
		{
			// A null or empty collection writes no index, which the reader treats as no custom
			// data.
			if (state.CustomData == null)
				return;

			if (state.CustomData.Count == 0)
				return;

			// The index covers every key, including those whose value is null and which get no
			// file below; the reader skips index entries whose file is absent.
			var index = StateCustomDataIndex.Build(state.CustomData);
			var indexJson = JsonConvert.SerializeObject(index);
			var indexJsonData = new StringStateData(indexJson);
			stateStorage.AddFileWithId("CustomData/.index", indexJsonData.GetDataStream());
			foreach (var item in state.CustomData)
			{
				if (item.Value == null)
					continue;

				using (var dataStream = item.Value.GetDataStream())
				{
					stateStorage.AddFileWithId($@"CustomData/{item.Key}", dataStream);
				}
			}
		}

		/// <summary>
		/// Encoding.GetBytes adds no byte-order mark, so entries hold bare UTF-16 text that the
		/// readers decode with the same encoding.
		/// </summary>
		private static void SerializeToStorage(object obj, string name, ISerializableStorage dataStorage, params JsonConverter[] converters)
		{
			var productContents = JsonConvert.SerializeObject(obj, converters);
			using (var productBytes = new MemoryStream(_textEncoding.GetBytes(productContents)))
			{
				dataStorage.AddFileWithId(name, productBytes);
			}
		}

		public virtual State Deserialize(Stream stateStream, ISerializableStorage resourceStorage = null, bool optimizedState = false)
		{
			return Deserialize<State, UiConfig>(stateStream, resourceStorage, optimizedState);
		}

		protected TState Deserialize<TState, TUiConfig>(Stream stateStream, ISerializableStorage resourceStorage = null, bool optimizedState = false, TUiConfig defaultUiConfig = null)
			where TState : State
			where TUiConfig : UiConfig
		{
			// Fails with ArgumentException on a non-seekable stream before anything else is read.
			if (IsOptimizedStatePrior410(stateStream))
			{
				return DeserializeOptimizedStatePrior420<TState>(stateStream, resourceStorage);
			}

			defaultUiConfig = defaultUiConfig ?? new UiConfig() as TUiConfig;

			using (var stateStorage = BaseArchive.CreateArchive(stateStream))
			{
				// Resources come from the caller's storage only when the caller marks the state
				// optimized and the archive root holds nothing but JSON and custom-data files;
				// otherwise the archive itself supplies them.
				var onlyJsonInRoot = OnlyJsonInRoot(stateStorage);

				var productJsonStorage = (optimizedState && onlyJsonInRoot)
					? resourceStorage
					: stateStorage;

				var createProductJsonConverter = _createProductConverter(productJsonStorage, null, false);

				// TState needs a parameterless constructor here, unlike the older bare-JSON path,
				// which passes the product to the constructor.
				var state = Activator.CreateInstance<TState>();
				state.Product = DeserializeFromStorage<Product>(_productFileName, stateStorage, createProductJsonConverter);

				// Without renderingConfig.json, rendering and watermark settings are read a second
				// time from product.json under the old shape, and no UI config is read in this
				// branch.
				if (IsStatePrior410(stateStorage))
				{
					var productRenderingSettings =
						DeserializeFromStorage<ProductRenderingSettings>(_productFileName, stateStorage, _colorConverter);

					state.RenderingConfig = productRenderingSettings.ToRenderConfig(state.Product);
#pragma warning disable 618
					state.Product.WatermarkConfig = productRenderingSettings.ToWatermarkConfig();
#pragma warning restore 618
				}
				else
				{
					state.RenderingConfig = DeserializeFromStorage<RenderingConfig>
						(_renderingFileName, stateStorage, _colorConverter, new FileFormatConverter(), _gmColorConverter);
					// A file with the misspelled key overrides the default high-resolution
					// rendering only when that old value is present.
					if (IsStatePrior519(stateStorage))
					{
						var obsoleteRenderingConfig =
							DeserializeFromStorage<ObsoleteRenderingConfig>(_renderingFileName, stateStorage, _colorConverter);
						if (obsoleteRenderingConfig.DefaultHiResOuputRendering != null)
						{
							state.RenderingConfig.DefaultHiResOutputRendering = obsoleteRenderingConfig.DefaultHiResOuputRendering;
						}
					}

					state.UiConfig = DeserializeFromStorage<TUiConfig>(_uiConfigFileName, stateStorage);
				}

				// Костыль для случая обновления пакета дизайнера до v4.20.3 при наличии state.json сделанного в диапазоне 4.19.0-4.19.8
				if (!IsStatePrior410(stateStorage) && IsStatePrior500(stateStorage))
				{
#pragma warning disable 618
					// The && above calls IsStatePrior500 only when renderingConfig.json exists,
					// since it opens that entry without checking.
					state.Product.WatermarkConfig = GetWatermarkConfigFromStatePrior500(stateStorage);
#pragma warning restore 618
				}

				// Loaded values are passed second, with the defaults first; the result replaces
				// what was read.
				state.RenderingConfig = _mergeUtil.Merge(RenderingConfig.GetDefault(), state.RenderingConfig);
				state.UiConfig = _mergeUtil.Merge(defaultUiConfig, (TUiConfig)state.UiConfig);
				state.CustomData = DeserializeCustomData(stateStorage);

				return state;
			}
		}

		/// <summary>
		/// Returns an empty collection, not null, when the package has no index.
		/// </summary>
		private StateCustomData DeserializeCustomData(BaseArchive stateStorage)
		{
			var result = new StateCustomData();
			var isIndexExists = stateStorage.FileExists("CustomData/.index");
			if (!isIndexExists)
				return result;

			// The index itself is read through the same path as a "string" entry and must come
			// back as StringStateData.
			var stateIndexFile = (StringStateData)ReadCustomStateFile(".index", "string", stateStorage);
			var indexJson = stateIndexFile.GetData();
			var index = JsonConvert.DeserializeObject<StateCustomDataIndex>(indexJson);

			foreach (var item in index)
			{
				if (!stateStorage.FileExists($@"CustomData/{item.Name}"))
					continue;
				var data = ReadCustomStateFile(item.Name, item.Type, stateStorage);
				result.Add(item.Name, data);
			}


			return result;
		}

		/// <summary>
		/// The stream is disposed as soon as Create returns, so Create must read all it needs
		/// before then.
		/// </summary>
		private BaseStateData ReadCustomStateFile(string customDataName, string customDataType, BaseArchive stateStorage)
		{
			using (var stream = stateStorage.GetReadStream($@"CustomData/{customDataName}"))
			{
				return BaseStateData.Create(customDataType, stream);
			}
		}

		private static bool IsStatePrior410(ISerializableStorage stateStorage)
		{
			return !stateStorage.FileExists(_renderingFileName);
		}

		private static bool IsStatePrior500(ISerializableStorage stateStorage)
		{
			using (var fileStream = stateStorage.GetReadStream(_renderingFileName))
			{
				string json;
				using (var reader = new StreamReader(fileStream, _textEncoding))
				{
					json = reader.ReadToEnd();
				}

				return json.Contains("watermarkEnabled");
			}
		}

		/// <summary>
		/// A plain substring search over the whole text, so the old key matches anywhere, even
		/// inside a string value.
		/// </summary>
		private static bool IsStatePrior519(ISerializableStorage stateStorage)
		{
			using (var fileStream = stateStorage.GetReadStream(_renderingFileName))
			{
				string json;
				using (var reader = new StreamReader(fileStream, _textEncoding))
				{
					json = reader.ReadToEnd();
				}

				return json.Contains("defaultHiResOuputRendering");
			}
		}

		// v4.17.x may contain /CustomData folders with non-json data
		// v4.17.2 was used such a design that all resources, product and state files were placed into the root of state package 
		private static bool OnlyJsonInRoot(BaseArchive stateStorage)
		{
			// Lowercasing both sides makes the folder prefix match case-insensitive.
			var customDataFolder = Model.Const.StateCustomDataFolderName.ToLowerInvariant();

			// An archive with no files yields true. A .json file passes wherever it sits; any
			// other file passes only inside the custom-data folder, so a non-JSON file at the root
			// has an empty parent and yields false.
			return stateStorage.GetFileList()
				.All(f =>
				{
					if (PathUtils.HasExtension(f, "json"))
						return true;
					// Leading separators are trimmed so a path written with a leading slash yields
					// the same parent folder as one written without.
					var parentFolder = Path.GetDirectoryName(f
						.TrimStart(Path.DirectorySeparatorChar)
						.TrimStart(Path.AltDirectorySeparatorChar));
					return !string.IsNullOrEmpty(parentFolder) && parentFolder.ToLowerInvariant().StartsWith(customDataFolder);
				});
		}

		/// <summary>
		/// Uses only the watermark fields of the old default proof-rendering section.
		/// </summary>
		private WatermarkConfig GetWatermarkConfigFromStatePrior500(ISerializableStorage stateStorage)
		{
			var obsoleteState = DeserializeFromStorage<ObsoleteRenderingConfig>(_renderingFileName, stateStorage, _colorConverter);

			return obsoleteState.ToWatermarkConfig();
		}

		/// <summary>
		/// Shape of the rendering settings embedded in product.json before they had their own
		/// entry; field initializers act as defaults for keys the JSON omits.
		/// </summary>
		private class ProductRenderingSettings
		{
			private static IMapper Mapper;

			public bool HiResOutputToSeparateFiles;

			public List<SurfaceRenderingSettings> Surfaces = new List<SurfaceRenderingSettings>();

			/// <summary>
			/// Built once per process; AutoMapper copies members whose names match between the old
			/// settings and the new rendering types.
			/// </summary>
			static ProductRenderingSettings()
			{
				Mapper = new MapperConfiguration(cfg =>
				{
					cfg.CreateMap<SurfaceRenderingSettings.ProofImageSettings, RenderingConfig.ProofImageRendering>();
					cfg.CreateMap<PrintAreaRenderingSettings.HiResOutputSettings, RenderingConfig.HiResOutputRendering>();
				}).CreateMapper();
			}

			/// <summary>
			/// Pairs settings with product surfaces and print areas by index and keys the results
			/// by name, so Surfaces and each PrintAreas list need at least as many entries as the
			/// product or indexing throws.
			/// </summary>
			public RenderingConfig ToRenderConfig(Product product)
			{
				var config = new RenderingConfig
				{
					HiResOutputToSeparateFiles = HiResOutputToSeparateFiles
				};

				for (var surfaceIndex = 0; surfaceIndex < product.Surfaces.Count; surfaceIndex++)
				{
					var surface = product.Surfaces[surfaceIndex];
					var surfaceSettings = Surfaces[surfaceIndex];

					var surfaceRendering = new RenderingConfig.SurfaceRendering();
					config.PerSurfacePartialConfigs[surface.Name] = surfaceRendering;

					surfaceRendering.HiResOutputToSeparateFiles = surfaceSettings.HiResOutputToSeparateFiles;
					surfaceRendering.ProofImage = Mapper.Map<SurfaceRenderingSettings.ProofImageSettings, RenderingConfig.ProofImageRendering>(surfaceSettings.ProofImage);

					for (var printAreaIndex = 0; printAreaIndex < surface.PrintAreas.Count; printAreaIndex++)
					{
						var hiResSettings = surfaceSettings.PrintAreas[printAreaIndex].HiResOutput;
						var printArea = surface.PrintAreas[printAreaIndex];
						surfaceRendering.HiResOutput[printArea.Name] = Mapper.Map<PrintAreaRenderingSettings.HiResOutputSettings, RenderingConfig.HiResOutputRendering>(hiResSettings);
					}
				}

				return config;
			}

			/// <summary>
			/// Only the first surface's proof settings count; with no surfaces there is no
			/// watermark config at all.
			/// </summary>
			public WatermarkConfig ToWatermarkConfig()
			{
				if (Surfaces.Count <= 0)
					return null;

				var proofImage = Surfaces[0].ProofImage;
				if (!proofImage.WatermarkEnabled)
				{
					return new WatermarkConfig()
					{
						Visibility = { Proof = false }
					};
				}

				// Text and font name override the old defaults only when present, but the size
				// always does: a missing key leaves the initializer's 35, which then replaces the
				// default size.
				var result = WatermarkConfig.GetObsoleteDefaultConfig();
#pragma warning disable 618
				result.Text.Text = proofImage.WatermarkText ?? result.Text.Text;
				result.Text.FontSettings.PostScriptName = proofImage.WatermarkFontPostScriptName ?? result.Text.FontSettings.PostScriptName;
				result.Text.FontSettings.Size = proofImage.WatermarkFontSize;
#pragma warning restore 618
				return result;
			}

			public class SurfaceRenderingSettings
			{
				public bool HiResOutputToSeparateFiles;

				public ProofImageSettings ProofImage = new ProofImageSettings();

				public List<PrintAreaRenderingSettings> PrintAreas = new List<PrintAreaRenderingSettings>();

				public class ProofImageSettings
				{
					public bool SafetyLinesEnabled;

					[JsonConverter(typeof(FileFormatConverter))]
					public FileFormat FileFormat = FileFormat.Png;

					public string CropSafetyLineName = "bleed";

					/// <summary>
					/// A missing key leaves this true, so packages that never mention watermarks
					/// get one.
					/// </summary>
					public bool WatermarkEnabled = true;

					public string WatermarkFontPostScriptName;

					public float WatermarkFontSize = 35;

					public string WatermarkText = "watermark";

					public bool SpineAndFoldingLinesEnabled = true;

					public bool MockupEnabled = true;
				}
			}

			public class PrintAreaRenderingSettings
			{
				public HiResOutputSettings HiResOutput = new HiResOutputSettings();

				/// <summary>
				/// Initializers give the old defaults for absent keys: 300 dpi, TIFF, CMYK, LZW,
				/// JPEG quality 90.
				/// </summary>
				public class HiResOutputSettings
				{
					public float Dpi = 300f;

					[JsonConverter(typeof(FileFormatConverter))]
					public FileFormat FileFormat = FileFormat.Tiff;

					[JsonConverter(typeof(StringEnumConverter))]
					public ColorSpace ColorSpace = ColorSpace.Cmyk;

					[JsonConverter(typeof(StringEnumConverter))]
					public CompressionType Compression = CompressionType.Lzw;

					public int JpegCompressionQuality = 90;

					[JsonConverter(typeof(StringEnumConverter))]

					public FlipType FlipMode;

					public Color BackgroundColor = RgbColors.Transparent;

					public RenderingConfig.PdfMeta PdfMetadata = new RenderingConfig.PdfMeta();
				}
			}
		}

		/// <summary>
		/// Adds the old proof-rendering shape with watermark fields on top of the current config,
		/// so one read of renderingConfig.json can expose both.
		/// </summary>
		private class ObsoleteRenderingConfig : RenderingConfig
		{
			public ObsoleteProofImageRendering DefaultProofRendering;

			public class ObsoleteProofImageRendering : ProofImageRendering
			{
				/// <summary>
				/// Nullable so an absent key can be told apart from an explicit value.
				/// </summary>
				public bool? WatermarkEnabled;
				public string WatermarkFontPostScriptName;
				public float? WatermarkFontSize;
				public string WatermarkText;
			}

			public WatermarkConfig ToWatermarkConfig()
			{
				var rendering = DefaultProofRendering;
				// Only an explicit false turns the watermark off; null, meaning the key was
				// absent, falls through to the defaults.
				if (rendering.WatermarkEnabled == false)
				{
					return new WatermarkConfig()
					{
						Visibility = { Proof = false }
					};
				}

				var result = WatermarkConfig.GetObsoleteDefaultConfig();
#pragma warning disable 618
				result.Text.Text = rendering.WatermarkText ?? result.Text.Text;
				result.Text.FontSettings.PostScriptName = rendering.WatermarkFontPostScriptName ?? result.Text.FontSettings.PostScriptName;
				// Unlike the embedded settings, size here overrides the default only when present.
				result.Text.FontSettings.Size = rendering.WatermarkFontSize ?? result.Text.FontSettings.Size;
#pragma warning restore 618
				return result;
			}
		}

		/// <summary>
		/// Handles the bare-JSON format: the stream holds only the product, read as UTF-16, so no
		/// rendering config, UI config or custom data is restored, and TState is built through its
		/// constructor that takes the product.
		/// </summary>
		private TState DeserializeOptimizedStatePrior420<TState>(Stream stateStream, ISerializableStorage resourceStorage)
			where TState : State
		{
			var stateJson = JsonSerializer.CreateDefault();
			stateJson.Converters.Add(_createProductConverter(resourceStorage, null, false));
			var product = stateJson.Deserialize<Product>(stateStream, _textEncoding);
			return (TState)Activator.CreateInstance(typeof(TState), product);
		}

		private static bool IsOptimizedStatePrior410(Stream stateStream)
		{
			if (!stateStream.CanSeek)
				throw new ArgumentException("stateStream is not seekable!");

			var startPosition = stateStream.Position;
			try
			{
				// leaveOpen keeps the caller's stream open, and byte-order-mark detection may
				// switch the decoding. Because the reader buffers up to 1024 bytes, the finally
				// block restores the position. Plain UTF-16 LE product JSON starts with bytes 0x7B
				// 0x00, which decode to '{'.
				using (var reader = new StreamReader(stateStream, Encoding.Unicode, true, 1024, true))
				{
					// On an empty stream Read returns -1, which casts to 0xFFFF and so never
					// equals '{'.
					var firstCharacter = (ushort)reader.Read();
					return firstCharacter == '{';
				}
			}
			finally
			{
				stateStream.Position = startPosition;
			}
		}

		private static T DeserializeFromStorage<T>(string fileName, ISerializableStorage stateStorage,
			params JsonConverter[] converters)
		{
			return (T)DeserializeFromStorage(typeof(T), fileName, stateStorage, converters);
		}

		/// <summary>
		/// The whole entry is decoded as UTF-16 text first, then parsed with Json.NET's default
		/// settings plus only the given converters.
		/// </summary>
		private static object DeserializeFromStorage(Type type, string fileName, ISerializableStorage stateStorage,
			params JsonConverter[] converters)
		{
			using (var fileStream = stateStorage.GetReadStream(fileName))
			{
				string json;
				using (var reader = new StreamReader(fileStream, _textEncoding))
				{
					json = reader.ReadToEnd();
				}

				return JsonConvert.DeserializeObject(json, type, converters);
			}
		}
	}
}
