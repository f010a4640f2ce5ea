/*
 * Describes the public API settings that arrive as JSON and turns their rendering part into the
 * library's RenderingConfig. Deserialize reads the whole object with Json.NET, while GetDefault
 * builds a filled-in instance; the two do not merge, so JSON without a Rendering member yields a
 * null Rendering. The nested RenderingProperty keeps each rendering option as a flat field
 * prefixed HiResOutput or ProofImage. ToRenderingConfig sorts those fields into a hi-res part and
 * a proof part. Enum-typed options are written as their names rather than numbers.
 */
using Dalrivex.DesignAtoms;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Configuration.RenderingConfig;
using Dalrivex.DesignAtoms.Serialization.Json;
using Dalrivex.DesignEditor.Code.Configuration.UiConfig;
using Dalrivex.GraphicsMill.Codecs;
using CompressionType = Dalrivex.DesignAtoms.Configuration.RenderingConfig.CompressionType;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Dalrivex.DesignEditor.Code.Configuration
{
    public class PublicApiConfig : SpUiConfig
    {
        /// <summary>
        /// Flat set of rendering options as they appear in the JSON. Every field except
        /// HiResOutputPdfFormat can hold null, and ToRenderingConfig copies null through as is, so
        /// an option left out of the JSON stays null in the built RenderingConfig.
        /// </summary>
        public class RenderingProperty
        {
            public float? HiResOutputDpi;

            [JsonConverter(typeof (FileFormatConverter))]
            public FileFormat? HiResOutputFileFormat;

            [JsonConverter(typeof (StringEnumConverter))]
            public GraphicsMill.ColorSpace? HiResOutputColorSpace;

            /// <summary>
            /// These three flags go to the top level of RenderingConfig, not into the nested hi-res
            /// part built by CreateHiResOutputConfig.
            /// </summary>
            public bool? HiResOutputToSeparateFiles;
            public bool? HiResOutputChannelContainersToSeparateFiles;
            public bool? HiResOutputChannelContainersRenderEmptyPage;
            /// <summary>
            /// Kept as a web color string such as the default "rgba(255,255,255,0)"; it becomes a
            /// color object only when CreateHiResOutputConfig parses it.
            /// </summary>
            public string HiResOutputBackgroundColor;

            [JsonConverter(typeof (StringEnumConverter))]
            public CompressionType? HiResOutputCompression;

            public int? HiResOutputJpegCompressionQuality;

            [JsonConverter(typeof (StringEnumConverter))]
            public FlipType? HiResOutputFlipMode;

            [JsonConverter(typeof (StringEnumConverter))]
            public RotationType? HiResOutputRotateMode;

            public RenderingConfig.PdfMeta HiResOutputPdfMetadata;

            [JsonConverter(typeof (FileFormatConverter))]
            public FileFormat? ProofImageFileFormat;

            public bool? ProofImageSafetyLinesEnabled;
            public string ProofImageCropSafetyLine;
            public bool? ProofImageSpineAndFoldingLinesEnabled;
            public bool? ProofImageMockupEnabled;
            public bool? ProofImageShowStubContent;

            [JsonConverter(typeof (StringEnumConverter))]
            public FlipType? ProofImageFlipMode;

            [JsonConverter(typeof (StringEnumConverter))]
            public RotationType? ProofImageRotateMode;

            [JsonConverter(typeof (StringEnumConverter))]
            public ResizeInterpolationMode? ProofImageInterpolationMode;

            public bool? ProofImageInStringPlaceholderHintsEnabled;
            public bool? HiResOutputInStringPlaceholderHintsEnabled;

            public string HiResOutputRgbColorProfileName;
            public string HiResOutputGrayscaleColorProfileName;
            public string HiResOutputCmykColorProfileName;

            public string ProofImageRgbColorProfileName;

            /// <summary>
            /// This field is not nullable, so when the JSON omits it, it holds the enum's zero
            /// value instead of null.
            /// </summary>
            public PdfFormat HiResOutputPdfFormat;

            /// <summary>
            /// Fills only some of the options. The channel-container flags, PDF metadata,
            /// interpolation mode, all color profile names and
            /// HiResOutputInStringPlaceholderHintsEnabled stay null.
            /// </summary>
            public static RenderingProperty GetDefault() => new RenderingProperty
            {
                HiResOutputDpi = 300,
                HiResOutputFileFormat = FileFormat.Pdf,
                HiResOutputColorSpace = GraphicsMill.ColorSpace.Rgb,
                HiResOutputToSeparateFiles = false,
                HiResOutputBackgroundColor = "rgba(255,255,255,0)",
                HiResOutputCompression = CompressionType.Jpeg,
                HiResOutputJpegCompressionQuality = 90,
                HiResOutputFlipMode = FlipType.None,
                HiResOutputRotateMode = RotationType.None,
                HiResOutputPdfFormat = PdfFormat.Default,


                ProofImageFileFormat = FileFormat.Jpeg,
                ProofImageSafetyLinesEnabled = false,
                ProofImageCropSafetyLine = "bleed",
                ProofImageSpineAndFoldingLinesEnabled = true,
                ProofImageMockupEnabled = true,
                ProofImageShowStubContent = false,
                ProofImageFlipMode = FlipType.None,
                ProofImageRotateMode = RotationType.None,
                ProofImageInStringPlaceholderHintsEnabled = true
            };

            /// <summary>
            /// Builds a new RenderingConfig on each call, placing the separate-file flags at the
            /// top and handing the two nested parts to the helpers below.
            /// </summary>
            public RenderingConfig ToRenderingConfig()
            {
                return new RenderingConfig
                {
                    HiResOutputToSeparateFiles = HiResOutputToSeparateFiles,
                    HiResOutputChannelContainersToSeparateFiles = HiResOutputChannelContainersToSeparateFiles,
                    HiResOutputChannelContainersRenderEmptyPage = HiResOutputChannelContainersRenderEmptyPage,
                    DefaultHiResOutputRendering = CreateHiResOutputConfig(),
                    DefaultProofRendering = CreateProofImageConfig()
                };
            }

            /// <summary>
            /// Maps each ProofImage field one to one onto the proof part. Some target names differ,
            /// such as ProofImageCropSafetyLine to CropSafetyLineName and
            /// ProofImageRgbColorProfileName to RgbColorProfileFileName.
            /// </summary>
            private RenderingConfig.ProofImageRendering CreateProofImageConfig()
            {
                return new RenderingConfig.ProofImageRendering
                {
                    FileFormat = ProofImageFileFormat,
                    SafetyLinesEnabled = ProofImageSafetyLinesEnabled,
                    CropSafetyLineName = ProofImageCropSafetyLine,
                    FlipMode = ProofImageFlipMode,
                    RotateMode = ProofImageRotateMode,
                    SpineAndFoldingLinesEnabled = ProofImageSpineAndFoldingLinesEnabled,
                    MockupEnabled = ProofImageMockupEnabled,
                    ShowStubContent = ProofImageShowStubContent,
                    InterpolationMode = ProofImageInterpolationMode,
                    InStringPlaceholderHintsEnabled = ProofImageInStringPlaceholderHintsEnabled,
                    RgbColorProfileFileName = ProofImageRgbColorProfileName
                };
            }

            private RenderingConfig.HiResOutputRendering CreateHiResOutputConfig()
            {
                // Same one-to-one mapping for hi-res output, except BackgroundColor. A null string
                // stays null, and any other value goes through ColorUtils.ParseWebColor, so the
                // default "rgba(255,255,255,0)" is parsed rather than copied as text.
                return new RenderingConfig.HiResOutputRendering
                {
                    Dpi = HiResOutputDpi,
                    FileFormat = HiResOutputFileFormat,
                    ColorSpace = HiResOutputColorSpace,
                    BackgroundColor = HiResOutputBackgroundColor != null ? DesignAtoms.Common.ColorUtils.ParseWebColor(HiResOutputBackgroundColor) : null,
                    Compression = HiResOutputCompression,
                    JpegCompressionQuality = HiResOutputJpegCompressionQuality,
                    FlipMode = HiResOutputFlipMode,
                    RotateMode = HiResOutputRotateMode,
                    PdfMetadata = HiResOutputPdfMetadata,
                    InStringPlaceholderHintsEnabled = HiResOutputInStringPlaceholderHintsEnabled,
                    RgbColorProfileName = HiResOutputRgbColorProfileName,
                    CmykColorProfileName = HiResOutputCmykColorProfileName,
                    GrayscaleColorProfileName = HiResOutputGrayscaleColorProfileName,
                    PdfFormat = HiResOutputPdfFormat
                };
            }
        }

        public RenderingProperty Rendering;

        /// <summary>
        /// A null string yields null. Otherwise the JSON is read into a fresh object without
        /// applying GetDefault, so members the JSON leaves out stay unset.
        /// </summary>
        public static PublicApiConfig Deserialize(string data)
        {
            if (data == null)
            {
                return null;
            }

            // AllowNonPublicDefaultConstructor lets Json.NET create types whose parameterless
            // constructor is not public.
            return JsonConvert.DeserializeObject<PublicApiConfig>(data, new JsonSerializerSettings
            {
                ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor
            });
        }

        public static PublicApiConfig GetDefault()
        {
            // The inherited GetDefault is handed a factory for this type and returns the instance
            // used below. Rendering and Watermark are filled in afterwards, overwriting anything
            // the helper set on them.
            var result = GetDefault(() => new PublicApiConfig());
            result.Rendering = RenderingProperty.GetDefault();
            result.Watermark = new WatermarkConfig();
            return result;
        }
    }
}
