/*
 * Holds rendering settings as a tree that Json.NET can read and write: default proof-image and
 * hi-res output settings, three nullable switches for splitting hi-res output into files, and
 * partial per-surface overrides keyed by surface name. Deserialize and Serialize both go through
 * Json.NET, and Serialize drops null members, so options left unset stay absent and read back as
 * null. GetDefault fills every top-level option and takes the proof and hi-res parts from their
 * own GetDefault methods. Each nested settings class folds its members into a hash by multiplying
 * by 397 and XORing, and most of them also define member-wise equality.
 */
using System;
using System.Collections.Generic;
using Dalrivex.DesignAtoms.Serialization.Json;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.Codecs;
using Dalrivex.GraphicsMill.Transforms;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Dalrivex.DesignAtoms.Configuration.RenderingConfig
{
    public class RenderingConfig
    {
        /// <summary>
        /// A bare constructor or deserialized JSON without this key leaves it null; only GetDefault
        /// fills both default renderings.
        /// </summary>
        public ProofImageRendering DefaultProofRendering;

        public HiResOutputRendering DefaultHiResOutputRendering;

        /// <summary>
        /// The getter always returns null, so Serialize never writes this name. A non-null value
        /// set here, including one read from JSON under this name, goes to
        /// DefaultHiResOutputRendering, and a null value changes nothing.
        /// </summary>
        [Obsolete]
        public HiResOutputRendering DefaultHiResOuputRendering
        {
            get => null;
            set
            {
                if (value != null)
                {
                    DefaultHiResOutputRendering = value;
                }
            }
        }

        /// <summary>
        /// These switches are nullable so that an unset switch differs from false and is left out
        /// by Serialize.
        /// </summary>
        public bool? HiResOutputToSeparateFiles;

        public bool? HiResOutputChannelContainersToSeparateFiles;

        public bool? HiResOutputChannelContainersRenderEmptyPage;
        
        /// <summary>
        /// Starts empty with a case-insensitive invariant-culture comparer, so keys such as "Front"
        /// and "front" reach the same entry.
        /// </summary>
        private Dictionary<string, SurfaceRendering> _perSurfacePartialConfigs = new Dictionary<string, SurfaceRendering>(StringComparer.InvariantCultureIgnoreCase);

        public Dictionary<string, SurfaceRendering> PerSurfacePartialConfigs
        {
            get => _perSurfacePartialConfigs;
            // A dictionary that already uses OrdinalIgnoreCase is kept as is, so later changes
            // through the caller's reference show here. Any other dictionary is copied into a new
            // OrdinalIgnoreCase one, and keys that differ only by case, such as "Back" and "back",
            // then collide and the copy throws ArgumentException.
            set => _perSurfacePartialConfigs = value.Comparer.Equals(_perSurfaceConfigsComparer)
                ? value
                : new Dictionary<string, SurfaceRendering>(value, _perSurfaceConfigsComparer);
        }

        private static readonly StringComparer _perSurfaceConfigsComparer = StringComparer.OrdinalIgnoreCase;

        /// <summary>
        /// Members missing from the JSON are not taken from GetDefault, so a document without
        /// DefaultProofRendering yields null there.
        /// </summary>
        public static RenderingConfig Deserialize(string serializedConfig)
        {
            return JsonConvert.DeserializeObject<RenderingConfig>(serializedConfig);
        }

        public string Serialize()
        {
            // Null members, such as unset switches and the obsolete alias, are left out of the
            // JSON text.
            return JsonConvert.SerializeObject(this, new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore
            });
        }

        /// <summary>
        /// HiResOutputChannelContainersRenderEmptyPage is the only switch set to true here.
        /// PerSurfacePartialConfigs keeps the empty dictionary from its initializer.
        /// </summary>
        public static RenderingConfig GetDefault()
        {
            return new RenderingConfig
            {
                HiResOutputToSeparateFiles = false,
                HiResOutputChannelContainersToSeparateFiles = false,
                HiResOutputChannelContainersRenderEmptyPage = true,
                DefaultHiResOutputRendering = HiResOutputRendering.GetDefault(),
                DefaultProofRendering = ProofImageRendering.GetDefault()
            };
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Starts from 53, and each step multiplies by 397 and XORs in the next part, using
                // 0 for a null part. For example, a null DefaultProofRendering gives 53*397 ^ 0 =
                // 21041 after the first step. The unchecked block lets the products wrap around
                // instead of throwing.
                int hashCode = 53;
                hashCode = (hashCode * 397) ^ (DefaultProofRendering != null ? DefaultProofRendering.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (DefaultHiResOutputRendering != null ? DefaultHiResOutputRendering.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (HiResOutputToSeparateFiles.HasValue ? HiResOutputToSeparateFiles.Value.GetHashCode() : 0);
                if (_perSurfacePartialConfigs != null)
                {
                    // Entries are folded in enumeration order, so the result depends on that order
                    // as well as on the keys and values.
                    foreach (var surfaceRendering in _perSurfacePartialConfigs)
                    {
                        hashCode = (hashCode * 397) ^ surfaceRendering.Key.GetHashCode();
                        hashCode = (hashCode * 397) ^ surfaceRendering.Value.GetHashCode();
                    }
                }

                return hashCode;
            }
        }

        /// <summary>
        /// Hi-res output settings, in which a null member means unset. StringEnumConverter writes
        /// enums by name, and FileFormatConverter handles the file format.
        /// </summary>
        public class HiResOutputRendering
        {
            [JsonConverter(typeof(FileFormatConverter))]
            public FileFormat? FileFormat;

            [JsonConverter(typeof(StringEnumConverter))]
            public ColorSpace? ColorSpace;

            [JsonConverter(typeof(StringEnumConverter))]
            public CompressionType? Compression;

            public Color BackgroundColor;

            [JsonConverter(typeof(StringEnumConverter))]
            public FlipType? FlipMode;

            [JsonConverter(typeof(StringEnumConverter))]
            public RotationType? RotateMode;

            public PdfMeta PdfMetadata;

            public bool? InStringPlaceholderHintsEnabled;

            public string RgbColorProfileName;
            public string GrayscaleColorProfileName;
            public string CmykColorProfileName;

            /// <summary>
            /// Names the profile of the target device; when set, hi-res output is converted to it
            /// instead of the profile picked by color space.
            /// </summary>
            public string DestinationColorProfileName;

            public PdfFormat PdfFormat;

            /// <summary>
            /// How text is written into PDF output; null leaves it to the application setting.
            /// </summary>
            public Model.Configuration.PdfTextOutputMode? PdfTextOutputMode;

            /// <summary>
            /// These initializers also run when Json.NET builds the object, so a JSON block without
            /// Dpi reads back as 300 and one without JpegCompressionQuality reads back as 90. An
            /// explicit null in the JSON still yields null.
            /// </summary>
            public float? Dpi = 300;

            public int? JpegCompressionQuality = 90;

            /// <summary>
            /// The == operator on nullable members counts two nulls as equal and a null against a
            /// value as unequal. BackgroundColor and PdfMetadata go through the static
            /// object.Equals, which handles nulls before it calls the instance Equals. PdfMetadata
            /// is compared only after every other member matches.
            /// </summary>
            protected bool Equals(HiResOutputRendering s)
            {
                var resultEquality =
                    Equals(BackgroundColor, s.BackgroundColor) &&
                    ColorSpace == s.ColorSpace &&
                    Compression == s.Compression &&
                    Dpi.Equals(s.Dpi) &&
                    FileFormat == s.FileFormat &&
                    FlipMode == s.FlipMode &&
                    RotateMode == s.RotateMode &&
                    JpegCompressionQuality == s.JpegCompressionQuality &&
                    InStringPlaceholderHintsEnabled == s.InStringPlaceholderHintsEnabled &&
                    RgbColorProfileName == s.RgbColorProfileName &&
                    CmykColorProfileName == s.CmykColorProfileName &&
                    GrayscaleColorProfileName == s.GrayscaleColorProfileName &&
                    DestinationColorProfileName == s.DestinationColorProfileName &&
                    PdfTextOutputMode == s.PdfTextOutputMode &&
                    PdfFormat == s.PdfFormat;

                if (resultEquality)
                {
                    resultEquality = Equals(PdfMetadata, s.PdfMetadata);
                }

                return resultEquality;
            }

            /// <summary>
            /// Dpi and JpegCompressionQuality are set again here to the same values as their
            /// initializers. The colour profile names, DestinationColorProfileName and
            /// PdfTextOutputMode stay null.
            /// </summary>
            public static HiResOutputRendering GetDefault()
            {
                return new HiResOutputRendering
                {
                    Dpi = 300,
                    FileFormat = GraphicsMill.Codecs.FileFormat.Tiff,
                    ColorSpace = GraphicsMill.ColorSpace.Rgb,
                    Compression = CompressionType.None,
                    JpegCompressionQuality = 90,
                    BackgroundColor = RgbColor.Transparent,
                    FlipMode = FlipType.None,
                    RotateMode = RotationType.None,
                    InStringPlaceholderHintsEnabled = true,
                    PdfMetadata = new PdfMeta(),
                    PdfFormat = DesignAtoms.Configuration.RenderingConfig.PdfFormat.Default
                };
            }

            public override int GetHashCode()
            {
                unchecked
                {
                    // Uses the same 397-and-XOR fold as the outer class, starting from 59.
                    // DestinationColorProfileName and PdfTextOutputMode are not hashed, which is
                    // allowed because objects that are equal still hash alike.
                    int hashCode = 59;
                    hashCode = (hashCode * 397) ^ (Dpi.HasValue ? Dpi.Value.GetHashCode() : 0);
                    hashCode = (hashCode * 397) ^ (FileFormat.HasValue ? FileFormat.Value.GetHashCode() : 0);
                    hashCode = (hashCode * 397) ^ (ColorSpace.HasValue ? ColorSpace.Value.GetHashCode() : 0);
                    hashCode = (hashCode * 397) ^ (Compression.HasValue ? Compression.Value.GetHashCode() : 0);
                    hashCode = (hashCode * 397) ^ (JpegCompressionQuality.HasValue ? JpegCompressionQuality.Value.GetHashCode() : 0);
                    hashCode = (hashCode * 397) ^ (BackgroundColor != null ? BackgroundColor.GetHashCode() : 0);
                    hashCode = (hashCode * 397) ^ (FlipMode.HasValue ? FlipMode.Value.GetHashCode() : 0);
                    hashCode = (hashCode * 397) ^ (RotateMode.HasValue ? RotateMode.Value.GetHashCode() : 0);
                    hashCode = (hashCode * 397) ^ (PdfMetadata != null ? PdfMetadata.GetHashCode() : 0);
                    hashCode = (hashCode * 397) ^ (InStringPlaceholderHintsEnabled.HasValue ? InStringPlaceholderHintsEnabled.GetHashCode() : 0);
                    hashCode = (hashCode * 397) ^ (RgbColorProfileName != null ? RgbColorProfileName.GetHashCode() : 0);
                    hashCode = (hashCode * 397) ^ (CmykColorProfileName != null ? CmykColorProfileName.GetHashCode() : 0);
                    hashCode = (hashCode * 397) ^ (GrayscaleColorProfileName != null ? GrayscaleColorProfileName.GetHashCode() : 0);
                    hashCode = (hashCode * 397) ^ PdfFormat.GetHashCode();
                    return hashCode;
                }
            }
        }

        /// <summary>
        /// Text fields for PDF document information; any of them may be null.
        /// </summary>
        public class PdfMeta
        {
            public string Author { get; set; }

            public string Creator { get; set; }

            public string Keywords { get; set; }

            public string Subject { get; set; }

            public string Title { get; set; }

            /// <summary>
            /// A shallow copy is enough here to make the copy independent, because every member is
            /// an immutable string.
            /// </summary>
            public PdfMeta Clone()
            {
                return (PdfMeta) MemberwiseClone();
            }

            protected bool Equals(PdfMeta other)
            {
                // string.Equals compares ordinally and case-sensitively and treats two nulls as
                // equal.
                return string.Equals(Author, other.Author) && string.Equals(Creator, other.Creator) && string.Equals(Keywords, other.Keywords) && string.Equals(Subject, other.Subject) && string.Equals(Title, other.Title);
            }

            public override bool Equals(object obj)
            {
                if (ReferenceEquals(null, obj))
                    return false;
                if (ReferenceEquals(this, obj))
                    return true;
                // Requires the exact runtime type, so an instance of a subclass never equals a
                // plain PdfMeta.
                if (obj.GetType() != GetType())
                    return false;
                return Equals((PdfMeta) obj);
            }

            public override int GetHashCode()
            {
                unchecked
                {
                    // Starts from Author's hash instead of a seed, so a PdfMeta with every member
                    // null hashes to 0.
                    var hashCode = (Author != null ? Author.GetHashCode() : 0);
                    hashCode = (hashCode * 397) ^ (Creator != null ? Creator.GetHashCode() : 0);
                    hashCode = (hashCode * 397) ^ (Keywords != null ? Keywords.GetHashCode() : 0);
                    hashCode = (hashCode * 397) ^ (Subject != null ? Subject.GetHashCode() : 0);
                    hashCode = (hashCode * 397) ^ (Title != null ? Title.GetHashCode() : 0);
                    return hashCode;
                }
            }
        }

        /// <summary>
        /// Proof image settings, in which a null member means unset. Enums are written to JSON by
        /// name.
        /// </summary>
        public class ProofImageRendering
        {
            [JsonConverter(typeof(FileFormatConverter))]
            public FileFormat? FileFormat;

            public bool? SafetyLinesEnabled;

            public string CropSafetyLineName;

            public bool? SpineAndFoldingLinesEnabled;

            public bool? MockupEnabled;

            public bool? ShowStubContent;

            [JsonConverter(typeof(StringEnumConverter))]
            public FlipType? FlipMode;

            [JsonConverter(typeof(StringEnumConverter))]
            public RotationType? RotateMode;

            [JsonConverter(typeof(StringEnumConverter))]
            public ResizeInterpolationMode? InterpolationMode;

            public bool? InStringPlaceholderHintsEnabled;

            public string RgbColorProfileFileName;

            /// <summary>
            /// CropSafetyLineName defaults to "bleed". InterpolationMode and
            /// RgbColorProfileFileName are left null.
            /// </summary>
            public static ProofImageRendering GetDefault()
            {
                return new ProofImageRendering
                {
                    FileFormat = GraphicsMill.Codecs.FileFormat.Jpeg,
                    SafetyLinesEnabled = false,
                    CropSafetyLineName = "bleed",
                    SpineAndFoldingLinesEnabled = true,
                    MockupEnabled = true,
                    FlipMode = FlipType.None,
                    RotateMode = RotationType.None,
                    ShowStubContent = false,
                    InStringPlaceholderHintsEnabled = true,
                };
            }

            /// <summary>
            /// Compares every member, with == on the nullable ones and ordinal equality on the
            /// strings.
            /// </summary>
            protected bool Equals(ProofImageRendering s)
            {
                return FileFormat == s.FileFormat && SafetyLinesEnabled == s.SafetyLinesEnabled &&
                       string.Equals(CropSafetyLineName, s.CropSafetyLineName) &&
                       SpineAndFoldingLinesEnabled == s.SpineAndFoldingLinesEnabled &&
                       MockupEnabled == s.MockupEnabled && FlipMode == s.FlipMode &&
                       RotateMode == s.RotateMode &&
                       ShowStubContent == s.ShowStubContent &&
                       InterpolationMode == s.InterpolationMode &&
                       InStringPlaceholderHintsEnabled == s.InStringPlaceholderHintsEnabled &&
                       RgbColorProfileFileName == s.RgbColorProfileFileName;
            }

            public override bool Equals(object obj)
            {
                if (ReferenceEquals(null, obj))
                    return false;
                if (ReferenceEquals(this, obj))
                    return true;
                // Requires the exact runtime type, as PdfMeta does.
                if (obj.GetType() != GetType())
                    return false;
                return Equals((ProofImageRendering) obj);
            }

            public override int GetHashCode()
            {
                unchecked
                {
                    // Nullable enums enter as their value cast to int, or 0 when null. A null
                    // bool? contributes 0 through Nullable.GetHashCode.
                    var hashCode = ((FileFormat.HasValue ? (int) FileFormat.Value : 0) * 397) ^ SafetyLinesEnabled.GetHashCode();
                    hashCode = (hashCode * 397) ^ (CropSafetyLineName != null ? CropSafetyLineName.GetHashCode() : 0);
                    hashCode = (hashCode * 397) ^ SpineAndFoldingLinesEnabled.GetHashCode();
                    hashCode = (hashCode * 397) ^ MockupEnabled.GetHashCode();
                    hashCode = (hashCode * 397) ^ (FlipMode.HasValue ? (int) FlipMode.Value : 0);
                    hashCode = (hashCode * 397) ^ (RotateMode.HasValue ? (int) RotateMode.Value : 0);
                    hashCode = (hashCode * 397) ^ ShowStubContent.GetHashCode();
                    hashCode = (hashCode * 397) ^ (InterpolationMode.HasValue ? (int) InterpolationMode.Value : 0);
                    hashCode = (hashCode * 397) ^ ShowStubContent.GetHashCode();
                    hashCode = (hashCode * 397) ^ (InStringPlaceholderHintsEnabled.HasValue ? InStringPlaceholderHintsEnabled.GetHashCode() : 0);
                    hashCode = (hashCode * 397) ^ (RgbColorProfileFileName != null ? RgbColorProfileFileName.GetHashCode() : 0);
                    return hashCode;
                }
            }
        }

        /// <summary>
        /// Partial settings for one surface: an optional split switch, a proof block whose members
        /// start as null, and hi-res blocks whose names are matched with the default case-sensitive
        /// comparer.
        /// </summary>
        public class SurfaceRendering
        {
            public bool? HiResOutputToSeparateFiles;

            public ProofImageRendering ProofImage = new ProofImageRendering();

            public Dictionary<string, HiResOutputRendering> HiResOutput = new Dictionary<string, HiResOutputRendering>();

            public override int GetHashCode()
            {
                unchecked
                {
                    // Starts from 61 and folds in the switch, then the proof block, then each
                    // hi-res entry in enumeration order.
                    var hashCode = 61;
                    hashCode = (hashCode * 397) ^ HiResOutputToSeparateFiles?.GetHashCode() ?? 0;
                    hashCode = (hashCode * 397) ^ (ProofImage != null ? ProofImage.GetHashCode() : 0);
                    if (HiResOutput != null)
                    {
                        foreach (var hiResOutput in HiResOutput)
                        {
                            hashCode = (hashCode * 397) ^ hiResOutput.Key.GetHashCode();
                            hashCode = (hashCode * 397) ^ hiResOutput.Value.GetHashCode();
                        }
                    }

                    return hashCode;
                }
            }
        }
    }
}
