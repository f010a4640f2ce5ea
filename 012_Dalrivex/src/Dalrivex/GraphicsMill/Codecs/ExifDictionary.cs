/*
 * Supplies named long keys for Exif, GPS, thumbnail, TIFF, DNG and vendor entries kept in the
 * inherited MetadataDictionary, plus a Clone method. The keys fall into two separate ranges: large
 * values from 4026532096 to 4027576335, where related entries share a narrow band, and plain
 * values from 2 to 65112. Several names look alike but belong to different keys in different
 * ranges, so check the value before reusing a constant. DefaultMember("Item") marks Item as the
 * default member, so callers can index the dictionary directly with these keys.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
namespace Dalrivex.GraphicsMill.Codecs
{
	[DefaultMember("Item")]
	public sealed partial class ExifDictionary : MetadataDictionary, ICloneable
	{
		/// <summary>
		/// Keys from here through Artist lie between 4026532096 (ImageWidth) and 4026532372
		/// (ReferenceBlackWhite). Values above int.MaxValue (2147483647) cannot be held in int, so
		/// every key is declared long. Declaration order does not follow value: XResolution
		/// (4026532122) is declared after YCbCrPositioning (4026532371).
		/// </summary>
		public const long ImageWidth = 4026532096L;

		public const long ImageLength = 4026532097L;

		public const long BitsPerSample = 4026532098L;

		public const long Compression = 4026532099L;

		public const long PhotometricInterpretation = 4026532102L;

		public const long Orientation = 4026532114L;

		public const long SamplesPerPixel = 4026532117L;

		public const long PlanarConfiguration = 4026532124L;

		public const long YCbCrSubSampling = 4026532370L;

		public const long YCbCrPositioning = 4026532371L;

		public const long XResolution = 4026532122L;

		public const long YResolution = 4026532123L;

		public const long ResolutionUnit = 4026532136L;

		public const long StripOffsets = 4026532113L;

		public const long RowsPerStrip = 4026532118L;

		public const long StripByteCounts = 4026532119L;

		public const long TransferFunction = 4026532141L;

		public const long WhitePoint = 4026532158L;

		public const long PrimaryChromaticities = 4026532159L;

		/// <summary>
		/// YCbCrCoefficients and ReferenceBlackWhite bracket YCbCrSubSampling and YCbCrPositioning:
		/// the four keys run 4026532369 to 4026532372 although they are declared apart.
		/// </summary>
		public const long YCbCrCoefficients = 4026532369L;

		public const long ReferenceBlackWhite = 4026532372L;

		public const long DateTime = 4026532146L;

		public const long ImageDescription = 4026532110L;

		public const long Make = 4026532111L;

		/// <summary>
		/// Model (4026532112) and Model2 (33405) are distinct keys in different ranges.
		/// </summary>
		public const long Model = 4026532112L;

		public const long Software = 4026532145L;

		public const long Artist = 4026532155L;

		public const long Copyright = 4026565272L;

		/// <summary>
		/// InteroperabilityIndex (4026793985) is above every GPS key and below only Thumbnail. It
		/// is a different key from the small InteropVersion (2).
		/// </summary>
		public const long InteroperabilityIndex = 4026793985L;

		/// <summary>
		/// Keys from here through ImageUniqueId span 4026696346 (ExposureTime) to 4026704928
		/// (ImageUniqueId). FlashPixVersion is 4096 above ExifVersion, and ColorSpace,
		/// PixelXDimension, PixelYDimension and RelatedSoundFile follow it at 4026703873 to
		/// 4026703876.
		/// </summary>
		public const long ExifVersion = 4026699776L;

		public const long FlashPixVersion = 4026703872L;

		public const long ColorSpace = 4026703873L;

		public const long ComponentsConfiguration = 4026700033L;

		public const long CompressedBitsPerPixel = 4026700034L;

		public const long PixelXDimension = 4026703874L;

		public const long PixelYDimension = 4026703875L;

		public const long MakerNote = 4026700412L;

		public const long UserComment = 4026700422L;

		public const long RelatedSoundFile = 4026703876L;

		/// <summary>
		/// DateTimeOriginal and DateTimeDigitized sit 3 and 4 above ExifVersion. Their companion
		/// keys are declared separately: the SubSecTime trio at 4026700432 to 4026700434, and the
		/// OffsetTime trio as small keys 36880 to 36882.
		/// </summary>
		public const long DateTimeOriginal = 4026699779L;

		public const long DateTimeDigitized = 4026699780L;

		public const long SubSecTime = 4026700432L;

		public const long SubSecTimeOriginal = 4026700433L;

		public const long SubSecTimeDigitized = 4026700434L;

		public const long ExposureTime = 4026696346L;

		public const long FNumber = 4026696349L;

		public const long ExposureProgram = 4026697762L;

		public const long SpectralSensitivity = 4026697764L;

		/// <summary>
		/// IsoSpeedRatings (4026697767) is a different key from the small ISOSpeed (34867) and its
		/// neighbours in the 34864 to 34869 run.
		/// </summary>
		public const long IsoSpeedRatings = 4026697767L;

		public const long Oecf = 4026697768L;

		/// <summary>
		/// ShutterSpeedValue through FocalLength are ten consecutive values, 4026700289 to
		/// 4026700298. SubjectArea jumps to 4026700308.
		/// </summary>
		public const long ShutterSpeedValue = 4026700289L;

		public const long ApertureValue = 4026700290L;

		/// <summary>
		/// BrightnessValue is distinct from the small Brightness key (65107), and ExposureBiasValue
		/// is distinct from Exposure (65105).
		/// </summary>
		public const long BrightnessValue = 4026700291L;

		public const long ExposureBiasValue = 4026700292L;

		public const long MaxApertureValue = 4026700293L;

		public const long SubjectDistance = 4026700294L;

		public const long MeteringMode = 4026700295L;

		public const long LightSource = 4026700296L;

		public const long Flash = 4026700297L;

		public const long FocalLength = 4026700298L;

		public const long SubjectArea = 4026700308L;

		public const long FlashEnergy = 4026704395L;

		public const long SpatialFrequencyResponse = 4026704396L;

		public const long FocalPlaneXResolution = 4026704398L;

		public const long FocalPlaneYResolution = 4026704399L;

		public const long FocalPlaneResolutionUnit = 4026704400L;

		public const long SubjectLocation = 4026704404L;

		public const long ExposureIndex = 4026704405L;

		public const long SensingMethod = 4026704407L;

		/// <summary>
		/// CfaPattern (4026704642) and CFAPattern2 (33422) are separate keys. CFARepeatPatternDim
		/// (33421) lives in the small range next to CFAPattern2.
		/// </summary>
		public const long FileSource = 4026704640L;

		public const long SceneType = 4026704641L;

		public const long CfaPattern = 4026704642L;

		/// <summary>
		/// CustomRendered through SubjectDistanceRange are twelve consecutive values, 4026704897 to
		/// 4026704908.
		/// </summary>
		public const long CustomRendered = 4026704897L;

		public const long ExposureMode = 4026704898L;

		public const long WhiteBalance = 4026704899L;

		public const long DigitalZoomRatio = 4026704900L;

		public const long FocalLengthIn35mmFilm = 4026704901L;

		public const long SceneCaptureType = 4026704902L;

		public const long GainControl = 4026704903L;

		public const long Contrast = 4026704904L;

		public const long Saturation = 4026704905L;

		public const long Sharpness = 4026704906L;

		public const long DeviceSettingDescription = 4026704907L;

		public const long SubjectDistanceRange = 4026704908L;

		/// <summary>
		/// ImageUniqueId (4026704928) is the highest key in this band and is unrelated to the small
		/// ImageID (32781).
		/// </summary>
		public const long ImageUniqueId = 4026704928L;

		/// <summary>
		/// The GPS keys are 31 consecutive values in declaration order, from 4026728448
		/// (GpsVersionId) to 4026728478 (GpsDifferential). Each key is GpsVersionId plus its
		/// position; for example, GpsLatitude is 4026728448 + 2. These differ from the small
		/// GPSInfo key (34853).
		/// </summary>
		public const long GpsVersionId = 4026728448L;

		public const long GpsLatitudeRef = 4026728449L;

		public const long GpsLatitude = 4026728450L;

		public const long GpsLongitudeRef = 4026728451L;

		public const long GpsLongitude = 4026728452L;

		public const long GpsAltitudeRef = 4026728453L;

		public const long GpsAltitude = 4026728454L;

		public const long GpsTimeStamp = 4026728455L;

		public const long GpsSatellites = 4026728456L;

		public const long GpsStatus = 4026728457L;

		public const long GpsMeasureMode = 4026728458L;

		public const long GpsDop = 4026728459L;

		public const long GpsSpeedRef = 4026728460L;

		public const long GpsSpeed = 4026728461L;

		public const long GpsTrackRef = 4026728462L;

		public const long GpsTrack = 4026728463L;

		public const long GpsImgDirectionRef = 4026728464L;

		public const long GpsImgDirection = 4026728465L;

		public const long GpsMapDatum = 4026728466L;

		public const long GpsDestLatitudeRef = 4026728467L;

		public const long GpsDestLatitude = 4026728468L;

		public const long GpsDestLongitudeRef = 4026728469L;

		public const long GpsDestLongitude = 4026728470L;

		public const long GpsDestBearingRef = 4026728471L;

		public const long GpsDestBearing = 4026728472L;

		public const long GpsDestDistanceRef = 4026728473L;

		public const long GpsDestDistance = 4026728474L;

		public const long GpsProcessingMethod = 4026728475L;

		public const long GpsAreaInformation = 4026728476L;

		public const long GpsDateStamp = 4026728477L;

		public const long GpsDifferential = 4026728478L;

		/// <summary>
		/// Thumbnail, at 4027576335, is the largest key in the class and does not follow the
		/// pattern of the thumbnail field keys below it.
		/// </summary>
		public const long Thumbnail = 4027576335L;

		/// <summary>
		/// Each key from ThumbnailBitsPerSample through ThumbnailYCbCrPositioning (15 keys) equals
		/// its main-image counterpart plus 65536. For example, ThumbnailWidth is 4026532096
		/// (ImageWidth) + 65536 = 4026597632, and ThumbnailOrientation is 4026532114 + 65536 =
		/// 4026597650.
		/// </summary>
		public const long ThumbnailBitsPerSample = 4026597634L;

		public const long ThumbnailOrientation = 4026597650L;

		public const long ThumbnailWidth = 4026597632L;

		public const long ThumbnailLength = 4026597633L;

		public const long ThumbnailXResolution = 4026597658L;

		public const long ThumbnailYResolution = 4026597659L;

		public const long ThumbnailResolutionUnit = 4026597672L;

		public const long ThumbnailCompression = 4026597635L;

		public const long ThumbnailPhotometricInterpretation = 4026597638L;

		public const long ThumbnailStripOffsets = 4026597649L;

		public const long ThumbnailRowsPerStrip = 4026597654L;

		public const long ThumbnailStripByteCounts = 4026597655L;

		public const long ThumbnailSamplesPerPixel = 4026597653L;

		public const long ThumbnailYCbCrSubSampling = 4026597906L;

		public const long ThumbnailYCbCrPositioning = 4026597907L;

		/// <summary>
		/// From here on the keys are plain values below 65536 and never overlap the large range.
		/// OwnerName, SerialNumber and LensModel are 42032, 42033 and 42036. SerialNumber differs
		/// from CameraSerialNumber (50735), and LensModel differs from DNGLensInfo (50736) and Lens
		/// (65002).
		/// </summary>
		public const long OwnerName = 42032L;

		public const long SerialNumber = 42033L;

		public const long LensModel = 42036L;

		/// <summary>
		/// InteropVersion (2) is the smallest key in the class.
		/// </summary>
		public const long InteropVersion = 2L;

		public const long ProcessingSoftware = 11L;

		/// <summary>
		/// FreeOffsets through T6Options run consecutively from 288 to 293, and ColorMap through
		/// CleanFaxData run from 320 to 327.
		/// </summary>
		public const long FreeOffsets = 288L;

		public const long FreeByteCounts = 289L;

		public const long GrayResponseUnit = 290L;

		public const long GrayResponseCurve = 291L;

		public const long T4Options = 292L;

		public const long T6Options = 293L;

		public const long ColorResponseUnit = 300L;

		public const long ColorMap = 320L;

		public const long HalftoneHints = 321L;

		/// <summary>
		/// TileWidth (322) and TileLength (323) are distinct from TileDepth (32998), and from the
		/// main-image width and length keys in the large range.
		/// </summary>
		public const long TileWidth = 322L;

		public const long TileLength = 323L;

		public const long TileOffsets = 324L;

		public const long TileByteCounts = 325L;

		public const long BadFaxLines = 326L;

		public const long CleanFaxData = 327L;

		public const long ConsecutiveBadFaxLines = 328L;

		public const long InkSet = 332L;

		public const long InkNames = 333L;

		public const long NumberofInks = 334L;

		public const long DotRange = 336L;

		public const long TargetPrinter = 337L;

		public const long SampleFormat = 339L;

		public const long SMinSampleValue = 340L;

		public const long SMaxSampleValue = 341L;

		public const long TransferRange = 342L;

		public const long ClipPath = 343L;

		public const long XClipPathUnits = 344L;

		public const long YClipPathUnits = 345L;

		/// <summary>
		/// Indexed (346) has the same numeric value as IptcDictionary.CodedCharacterSet, but the
		/// two constants key different dictionary classes.
		/// </summary>
		public const long Indexed = 346L;

		public const long JPEGTables = 347L;

		public const long OPIProxy = 351L;

		public const long GlobalParametersIFD = 400L;

		public const long ProfileType = 401L;

		public const long FaxProfile = 402L;

		public const long CodingMethods = 403L;

		public const long VersionYear = 404L;

		public const long ModeNumber = 405L;

		/// <summary>
		/// Decode, DefaultImageColor and T82Options are 433 to 435. The JPEG table keys
		/// JPEGQTables, JPEGDCTables and JPEGACTables are 519 to 521.
		/// </summary>
		public const long Decode = 433L;

		public const long DefaultImageColor = 434L;

		public const long T82Options = 435L;

		public const long JPEGProc = 512L;

		public const long JPEGRestartInterval = 515L;

		public const long JPEGLosslessPredictors = 517L;

		public const long JPEGPointTransforms = 518L;

		public const long JPEGQTables = 519L;

		public const long JPEGDCTables = 520L;

		public const long JPEGACTables = 521L;

		public const long StripRowCounts = 559L;

		public const long ApplicationNotes = 700L;

		public const long USPTOMiscellaneous = 999L;

		/// <summary>
		/// RelatedImageWidth and RelatedImageHeight (4097, 4098) are separate from ImageWidth,
		/// PixelXDimension and ImageFullWidth.
		/// </summary>
		public const long RelatedImageFileFormat = 4096L;

		public const long RelatedImageWidth = 4097L;

		public const long RelatedImageHeight = 4098L;

		/// <summary>
		/// Rating (18246) and RatingPercent (18249) enclose XP_DIP_XML and StitchInfo.
		/// </summary>
		public const long Rating = 18246L;

		public const long XP_DIP_XML = 18247L;

		public const long StitchInfo = 18248L;

		public const long RatingPercent = 18249L;

		public const long SonyRawFileType = 28672L;

		public const long LightFalloffParams = 28722L;

		public const long ChromaticAberrationCorrParams = 28725L;

		public const long DistortionCorrParams = 28727L;

		public const long ImageID = 32781L;

		/// <summary>
		/// The four Wang keys run 32931 to 32934.
		/// </summary>
		public const long WangTag1 = 32931L;

		public const long WangAnnotation = 32932L;

		public const long WangTag3 = 32933L;

		public const long WangTag4 = 32934L;

		public const long ImageReferencePoints = 32953L;

		public const long RegionXformTackPoint = 32954L;

		public const long WarpQuadrilateral = 32955L;

		public const long AffineTransformMat = 32956L;

		/// <summary>
		/// Matteing through TileDepth run 32995 to 32998, and ImageFullWidth through
		/// MatrixWorldToCamera are seven consecutive values, 33300 to 33306.
		/// </summary>
		public const long Matteing = 32995L;

		public const long DataType = 32996L;

		public const long ImageDepth = 32997L;

		public const long TileDepth = 32998L;

		public const long ImageFullWidth = 33300L;

		public const long ImageFullHeight = 33301L;

		public const long TextureFormat = 33302L;

		public const long WrapModes = 33303L;

		public const long FovCot = 33304L;

		public const long MatrixWorldToScreen = 33305L;

		public const long MatrixWorldToCamera = 33306L;

		public const long Model2 = 33405L;

		/// <summary>
		/// CFARepeatPatternDim, CFAPattern2, BatteryLevel and KodakIFD run 33421 to 33424.
		/// </summary>
		public const long CFARepeatPatternDim = 33421L;

		public const long CFAPattern2 = 33422L;

		public const long BatteryLevel = 33423L;

		public const long KodakIFD = 33424L;

		/// <summary>
		/// The eight MD keys run 33445 to 33452, and the UIC keys run 33628 to 33631.
		/// </summary>
		public const long MDFileTag = 33445L;

		public const long MDScalePixel = 33446L;

		public const long MDColorTable = 33447L;

		public const long MDLabName = 33448L;

		public const long MDSampleInfo = 33449L;

		public const long MDPrepDate = 33450L;

		public const long MDPrepTime = 33451L;

		public const long MDFileUnits = 33452L;

		public const long PixelScale = 33550L;

		public const long AdventScale = 33589L;

		public const long AdventRevision = 33590L;

		public const long UIC1Tag = 33628L;

		public const long UIC2Tag = 33629L;

		public const long UIC3Tag = 33630L;

		public const long UIC4Tag = 33631L;

		public const long IPTC_NAA = 33723L;

		/// <summary>
		/// IntergraphPacketData through ModelTiePoint are five consecutive values, 33918 to 33922.
		/// </summary>
		public const long IntergraphPacketData = 33918L;

		public const long IntergraphFlagRegisters = 33919L;

		public const long IntergraphMatrix = 33920L;

		public const long INGRReserved = 33921L;

		public const long ModelTiePoint = 33922L;

		/// <summary>
		/// Site through CMYKEquivalent are 17 consecutive values, 34016 to 34032.
		/// </summary>
		public const long Site = 34016L;

		public const long ColorSequence = 34017L;

		public const long IT8Header = 34018L;

		public const long RasterPadding = 34019L;

		public const long BitsPerRunLength = 34020L;

		public const long BitsPerExtendedRunLength = 34021L;

		public const long ColorTable = 34022L;

		public const long ImageColorIndicator = 34023L;

		public const long BackgroundColorIndicator = 34024L;

		public const long ImageColorValue = 34025L;

		public const long BackgroundColorValue = 34026L;

		public const long PixelIntensityRange = 34027L;

		public const long TransparencyIndicator = 34028L;

		public const long ColorCharacterization = 34029L;

		public const long HCUsage = 34030L;

		public const long TrapIndicator = 34031L;

		public const long CMYKEquivalent = 34032L;

		public const long SEMInfo = 34118L;

		public const long AFCP_IPTC = 34152L;

		public const long PixelMagicJBIGOptions = 34232L;

		public const long JPLCartoIFD = 34263L;

		public const long ModelTransform = 34264L;

		public const long WB_GRGBLevels = 34306L;

		public const long LeafData = 34310L;

		public const long PhotoshopSettings = 34377L;

		/// <summary>
		/// ICC_Profile (34675) is a different key from AsShotICCProfile (50831) and
		/// CurrentICCProfile (50833).
		/// </summary>
		public const long ICC_Profile = 34675L;

		public const long TIFF_FXExtensions = 34687L;

		public const long MultiProfiles = 34688L;

		public const long SharedData = 34689L;

		public const long T88Options = 34690L;

		public const long ImageLayer = 34732L;

		/// <summary>
		/// The three GeoTiff keys run 34735 to 34737.
		/// </summary>
		public const long GeoTiffDirectory = 34735L;

		public const long GeoTiffDoubleParams = 34736L;

		public const long GeoTiffAsciiParams = 34737L;

		public const long JBIGOptions = 34750L;

		public const long GPSInfo = 34853L;

		public const long Interlace = 34857L;

		public const long TimeZoneOffset = 34858L;

		public const long SelfTimerMode = 34859L;

		/// <summary>
		/// SensitivityType through ISOSpeedLatitudezzz are six consecutive values, 34864 to 34869.
		/// </summary>
		public const long SensitivityType = 34864L;

		public const long StandardOutputSensitivity = 34865L;

		public const long RecommendedExposureIndex = 34866L;

		public const long ISOSpeed = 34867L;

		public const long ISOSpeedLatitudeyyy = 34868L;

		public const long ISOSpeedLatitudezzz = 34869L;

		public const long FaxRecvParams = 34908L;

		public const long FaxSubAddress = 34909L;

		public const long FaxRecvTime = 34910L;

		public const long FedexEDR = 34929L;

		public const long LeafSubIFD = 34954L;

		public const long GooglePlusUploadCode = 36873L;

		/// <summary>
		/// OffsetTime keys (36880 to 36882) are separate from the small TimeZoneOffset (34858).
		/// </summary>
		public const long OffsetTime = 36880L;

		public const long OffsetTimeOriginal = 36881L;

		public const long OffsetTimeDigitized = 36882L;

		public const long Noise = 37389L;

		public const long ImageNumber = 37393L;

		public const long SecurityClassification = 37394L;

		public const long ImageHistory = 37395L;

		public const long TIFF_EPStandardID = 37398L;

		public const long CIP3DataFile = 37434L;

		public const long CIP3Sheet = 37435L;

		public const long CIP3Side = 37436L;

		public const long StoNits = 37439L;

		public const long MSDocumentText = 37679L;

		public const long MSPropertySetStorage = 37680L;

		public const long MSDocumentTextPosition = 37681L;

		public const long ImageSourceData = 37724L;

		/// <summary>
		/// AmbientTemperature through CameraElevationAngle run 37888 to 37893, and the five XP keys
		/// run 40091 to 40095.
		/// </summary>
		public const long AmbientTemperature = 37888L;

		public const long Humidity = 37889L;

		public const long Pressure = 37890L;

		public const long WaterDepth = 37891L;

		public const long Acceleration = 37892L;

		public const long CameraElevationAngle = 37893L;

		public const long XPTitle = 40091L;

		public const long XPComment = 40092L;

		public const long XPAuthor = 40093L;

		public const long XPKeywords = 40094L;

		public const long XPSubject = 40095L;

		/// <summary>
		/// The Samsung keys form two pairs that are not adjacent: 40976 and 40977, then 41217 and
		/// 41218.
		/// </summary>
		public const long SamsungRawPointersOffset = 40976L;

		public const long SamsungRawPointersLength = 40977L;

		public const long SamsungRawByteOrder = 41217L;

		public const long SamsungRawUnknown = 41218L;

		public const long GDALMetadata = 42112L;

		public const long GDALNoData = 42113L;

		/// <summary>
		/// The six Expand keys run 44992 to 44997.
		/// </summary>
		public const long ExpandSoftware = 44992L;

		public const long ExpandLens = 44993L;

		public const long ExpandFilm = 44994L;

		public const long ExpandFilterLens = 44995L;

		public const long ExpandScanner = 44996L;

		public const long ExpandFlashLamp = 44997L;

		/// <summary>
		/// PixelFormat through ImageType run 48129 to 48132, WidthResolution and HeightResolution
		/// are 48258 and 48259, and the image and alpha offset keys run 48320 to 48325.
		/// </summary>
		public const long PixelFormat = 48129L;

		public const long Transformation = 48130L;

		public const long Uncompressed = 48131L;

		public const long ImageType = 48132L;

		public const long WidthResolution = 48258L;

		public const long HeightResolution = 48259L;

		public const long ImageOffset = 48320L;

		public const long ImageByteCount = 48321L;

		public const long AlphaOffset = 48322L;

		public const long AlphaByteCount = 48323L;

		public const long ImageDataDiscard = 48324L;

		public const long AlphaDataDiscard = 48325L;

		public const long OceScanjobDesc = 50215L;

		public const long OceApplicationSelector = 50216L;

		public const long OceIDNumber = 50217L;

		public const long OceImageLogic = 50218L;

		public const long Annotations = 50255L;

		public const long PrintIM = 50341L;

		public const long OriginalFileName = 50547L;

		public const long USPTOOriginalContentType = 50560L;

		/// <summary>
		/// DNGVersion through ShadowScale are 34 consecutive values, 50706 to 50739. No constant
		/// uses 50740, and MakerNoteSafety is 50741.
		/// </summary>
		public const long DNGVersion = 50706L;

		public const long DNGBackwardVersion = 50707L;

		public const long UniqueCameraModel = 50708L;

		public const long LocalizedCameraModel = 50709L;

		public const long CFAPlaneColor = 50710L;

		public const long CFALayout = 50711L;

		public const long LinearizationTable = 50712L;

		public const long BlackLevelRepeatDim = 50713L;

		public const long BlackLevel = 50714L;

		public const long BlackLevelDeltaH = 50715L;

		public const long BlackLevelDeltaV = 50716L;

		public const long WhiteLevel = 50717L;

		public const long DefaultScale = 50718L;

		public const long DefaultCropOrigin = 50719L;

		public const long DefaultCropSize = 50720L;

		public const long ColorMatrix1 = 50721L;

		public const long ColorMatrix2 = 50722L;

		public const long CameraCalibration1 = 50723L;

		public const long CameraCalibration2 = 50724L;

		public const long ReductionMatrix1 = 50725L;

		public const long ReductionMatrix2 = 50726L;

		public const long AnalogBalance = 50727L;

		public const long AsShotNeutral = 50728L;

		public const long AsShotWhiteXY = 50729L;

		public const long BaselineExposure = 50730L;

		public const long BaselineNoise = 50731L;

		public const long BaselineSharpness = 50732L;

		public const long BayerGreenSplit = 50733L;

		public const long LinearResponseLimit = 50734L;

		public const long CameraSerialNumber = 50735L;

		public const long DNGLensInfo = 50736L;

		public const long ChromaBlurRadius = 50737L;

		public const long AntiAliasStrength = 50738L;

		public const long ShadowScale = 50739L;

		public const long MakerNoteSafety = 50741L;

		public const long RawImageSegmentation = 50752L;

		/// <summary>
		/// CalibrationIlluminant1 and CalibrationIlluminant2 are 50778 and 50779. The numbered
		/// pairs ColorMatrix, CameraCalibration, ReductionMatrix and ForwardMatrix are each
		/// adjacent values as well.
		/// </summary>
		public const long CalibrationIlluminant1 = 50778L;

		public const long CalibrationIlluminant2 = 50779L;

		public const long BestQualityScale = 50780L;

		public const long RawDataUniqueID = 50781L;

		public const long AliasLayerMetadata = 50784L;

		/// <summary>
		/// OriginalRawFileName through CurrentPreProfileMatrix are eight consecutive values, 50827
		/// to 50834.
		/// </summary>
		public const long OriginalRawFileName = 50827L;

		public const long OriginalRawFileData = 50828L;

		public const long ActiveArea = 50829L;

		public const long MaskedAreas = 50830L;

		public const long AsShotICCProfile = 50831L;

		public const long AsShotPreProfileMatrix = 50832L;

		public const long CurrentICCProfile = 50833L;

		public const long CurrentPreProfileMatrix = 50834L;

		public const long ColorimetricReference = 50879L;

		public const long SRawType = 50885L;

		public const long PanasonicTitle = 50898L;

		public const long PanasonicTitle2 = 50899L;

		public const long CameraCalibrationSig = 50931L;

		public const long ProfileCalibrationSig = 50932L;

		public const long ProfileIFD = 50933L;

		public const long AsShotProfileName = 50934L;

		public const long NoiseReductionApplied = 50935L;

		public const long ProfileName = 50936L;

		public const long ProfileHueSatMapDims = 50937L;

		public const long ProfileHueSatMapData1 = 50938L;

		public const long ProfileHueSatMapData2 = 50939L;

		public const long ProfileToneCurve = 50940L;

		public const long ProfileEmbedPolicy = 50941L;

		public const long ProfileCopyright = 50942L;

		/// <summary>
		/// ForwardMatrix1 through RowInterleaveFactor run 50964 to 50975. PreviewColorSpace and
		/// PreviewDateTime are distinct from ColorSpace and DateTime.
		/// </summary>
		public const long ForwardMatrix1 = 50964L;

		public const long ForwardMatrix2 = 50965L;

		public const long PreviewApplicationName = 50966L;

		public const long PreviewApplicationVersion = 50967L;

		public const long PreviewSettingsName = 50968L;

		public const long PreviewSettingsDigest = 50969L;

		public const long PreviewColorSpace = 50970L;

		public const long PreviewDateTime = 50971L;

		public const long RawImageDigest = 50972L;

		public const long OriginalRawFileDigest = 50973L;

		public const long SubTileBlockSize = 50974L;

		public const long RowInterleaveFactor = 50975L;

		public const long ProfileLookTableDims = 50981L;

		public const long ProfileLookTableData = 50982L;

		/// <summary>
		/// OpcodeList1 and OpcodeList2 are adjacent (51008, 51009), but OpcodeList3 is 51022, 13
		/// above OpcodeList2.
		/// </summary>
		public const long OpcodeList1 = 51008L;

		public const long OpcodeList2 = 51009L;

		public const long OpcodeList3 = 51022L;

		public const long NoiseProfile = 51041L;

		public const long TimeCodes = 51043L;

		public const long FrameRate = 51044L;

		public const long TStop = 51058L;

		public const long ReelName = 51081L;

		public const long OriginalDefaultFinalSize = 51089L;

		public const long OriginalBestQualitySize = 51090L;

		public const long OriginalDefaultCropSize = 51091L;

		public const long CameraLabel = 51105L;

		/// <summary>
		/// ProfileHueSatMapEncoding through RawToPreviewGain run 51107 to 51112. NewRawImageDigest
		/// (51111) differs from RawImageDigest (50972).
		/// </summary>
		public const long ProfileHueSatMapEncoding = 51107L;

		public const long ProfileLookTableEncoding = 51108L;

		public const long BaselineExposureOffset = 51109L;

		public const long DefaultBlackRender = 51110L;

		public const long NewRawImageDigest = 51111L;

		public const long RawToPreviewGain = 51112L;

		public const long DefaultUserCrop = 51125L;

		public const long Padding = 59932L;

		public const long OffsetSchema = 59933L;

		public const long Lens = 65002L;

		public const long KDC_IFD = 65024L;

		/// <summary>
		/// The last group has gaps: RawFile and Converter are 65100 and 65101, Exposure through
		/// Brightness are 65105 to 65107, and Smoothness and MoireFilter are 65111 and 65112.
		/// MoireFilter is the largest small key.
		/// </summary>
		public const long RawFile = 65100L;

		public const long Converter = 65101L;

		public const long Exposure = 65105L;

		public const long Shadows = 65106L;

		public const long Brightness = 65107L;

		public const long Smoothness = 65111L;

		public const long MoireFilter = 65112L;

		/// <summary>
		/// Passes this instance to the ExifDictionary constructor that takes a dictionary and
		/// returns the result as object, as ICloneable requires, so callers cast it back.
		/// </summary>
		public object Clone()
		{
			return new ExifDictionary(this);
		}
	}
}
