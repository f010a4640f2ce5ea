using System;

namespace Dalrivex.GraphicsMill.Codecs
{
    /// <summary>
    /// Contains tag names of XMP properties.
    /// </summary>
    public sealed class XmpTagNames
    {
        /// <summary>
        /// The constructor is private so the class cannot be instantiated; every member is a static
        /// property, and callers read the names straight from the type.
        /// </summary>
        private XmpTagNames()
        {
        }

        #region Dublin Core Schema - http://dublincore.org/documents/dces/

        /// <summary>
        /// dc:contributor - Text. An entity responsible for making contributions to the resource.
        /// </summary>
        public static string DCContributor
        {
            // Each getter returns a string literal, so every call yields the same interned
            // instance. Each value is a qualified name: a namespace prefix, a colon, then the
            // local property name. The prefix and the local name must be kept exactly as written,
            // because XML names are case-sensitive and a name that differs only in case refers to
            // a different property.
            get { return "dc:contributor"; }
        }

        /// <summary>
        /// dc:coverage - Text. The extent or scope of the resource.
        /// </summary>
        public static string DCCoverage
        {
            get { return "dc:coverage"; }
        }

        /// <summary>
        /// dc:creator - Text. Dimensions: ordered array. An entity primarily responsible for making the resource.
        /// </summary>
        public static string DCCreator
        {
            // The summary says this is an ordered array, so a caller setting it should supply a
            // sequence of items, not a single string.
            get { return "dc:creator"; }
        }

        /// <summary>
        /// dc:date - Sequence of Dimensions: ordered array of Date. A date associated with an event in the life-cycle of the resource.
        /// </summary>
        public static string DCDate
        {
            get { return "dc:date"; }
        }

        /// <summary>
        /// dc:description - RFC 3066 . A textual description of the content of the resource.
        /// </summary>
        public static string DCDescription
        {
            get { return "dc:description"; }
        }

        /// <summary>
        /// dc:format - MIME type. The physical or digital manifestation of the resource.
        /// </summary>
        public static string DCFormat
        {
            get { return "dc:format"; }
        }

        /// <summary>
        /// dc:identifier - Text. An unambiguous reference to the resource within a given context.
        /// </summary>
        public static string DCIdentifier
        {
            get { return "dc:identifier"; }
        }

        /// <summary>
        /// dc:language - String list of RFC3066 language tags. A language of the resource.
        /// </summary>
        public static string DCLanguage
        {
            get { return "dc:language"; }
        }

        /// <summary>
        /// dc:publisher - Text. An entity responsible for making the resource available.
        /// </summary>
        public static string DCPublisher
        {
            get { return "dc:publisher"; }
        }

        /// <summary>
        /// dc:relation - Text. A reference to a related resource.
        /// </summary>
        public static string DCRelation
        {
            get { return "dc:relation"; }
        }

        /// <summary>
        /// dc:rights - RFC 3066. Informal rights statement, selected by language.
        /// </summary>
        public static string DCRights
        {
            get { return "dc:rights"; }
        }

        /// <summary>
        /// dc:source - Text. A related resource from which the described resource is derived.
        /// </summary>
        public static string DCSource
        {
            get { return "dc:source"; }
        }

        /// <summary>
        /// dc:subject - ordered array of Text. An unordered array specifying the topic of the content of the resource.
        /// </summary>
        public static string DCSubject
        {
            // The summary says "ordered array" and also "unordered array"; this getter returns
            // only the name, so it does not decide which array form the value takes.
            get { return "dc:subject"; }
        }

        /// <summary>
        /// dc:title - RFC 3066. The title of the document.
        /// </summary>
        public static string DCTitle
        {
            get { return "dc:title"; }
        }

        /// <summary>
        /// dc:type - String. The nature or genre of the resource.
        /// </summary>
        public static string DCType
        {
            get { return "dc:type"; }
        }

        #endregion

        #region XMP Basic Schema - http://www.adobe.com/devnet/xmp/pdfs/XMPSpecificationPart2.pdf

        #region XMP Basic Schema

        /// <summary>
        /// xmp:Advisory (bag XPath) - N/A
        /// An unordered array specifying properties that were edited outside the authoring application.
        /// </summary>
        public static string XmpAdvisory
        {
            // The names in this region use the "xmp" prefix with an upper-case first letter in the
            // local part, unlike the "xmpDM" names further down.
            get { return "xmp:Advisory"; }
        }

        /// <summary>
        /// xmp:BaseURL (URL) - N/A
        /// The base URL for relative URLs in the document content.
        /// </summary>
        public static string XmpBaseURL
        {
            get { return "xmp:BaseURL"; }
        }

        /// <summary>
        /// xmp:CreateDate (Closed Choice of Date) - Legacy: WXI:Narration
        /// The date and time the resource was originally created.
        /// </summary>
        public static string XmpCreateDate
        {
            get { return "xmp:CreateDate"; }
        }

        /// <summary>
        /// xmp:CreatorTool (AgentName) - Legacy: NAV_WRITER_VERSION
        /// The name of the first known tool used to create the resource.
        /// </summary>
        public static string XmpCreatorTool
        {
            get { return "xmp:CreatorTool"; }
        }

        /// <summary>
        /// xmp:Identifier (bag Text) - N/A
        /// An unordered array of text strings that unambiguously identifies the resource within a given context.
        /// An array item may be qualified with xmpidq:Scheme to denote the formal identification system to which that identifier conforms.
        /// </summary>
        public static string XmpIdentifier
        {
            // Items in this array may carry the qualifier named by XmpIdqScheme, so the two names
            // are used together.
            get { return "xmp:Identifier"; }
        }

        /// <summary>
        /// xmp:Label (Text) - Legacy: LABEL
        /// A word or short phrase that identifies a resource as a member of a user-defined collection. Used to organize or categorize resources.
        /// </summary>
        public static string XmpLabel
        {
            get { return "xmp:Label"; }
        }

        /// <summary>
        /// xmp:MetadataDate (Closed Choice of Date) - Legacy: WXI:Narration
        /// The date and time that any metadata for this resource was last changed.
        /// </summary>
        public static string XmpMetadataDate
        {
            get { return "xmp:MetadataDate"; }
        }

        /// <summary>
        /// xmp:ModifyDate (Closed Choice of Date) - Legacy: EXIF:DateTime
        /// The date and time the resource was last modified.
        /// </summary>
        public static string XmpModifyDate
        {
            get { return "xmp:ModifyDate"; }
        }

        /// <summary>
        /// xmp:Nickname (Text) - Legacy: NAV_PURPOSE
        /// A short informal name for the resource.
        /// </summary>
        public static string XmpNickname
        {
            get { return "xmp:Nickname"; }
        }

        /// <summary>
        /// xmp:Rating (Closed Choice of Integer) - Legacy: STAR_RATING
        /// A number that indicates a document's status relative to other documents, used to organize documents in a file browser.
        /// Values are user-defined within an application-defined range.
        /// </summary>
        public static string XmpRating
        {
            get { return "xmp:Rating"; }
        }

        /// <summary>
        /// xmp:Thumbnails (alt Thumbnail) - N/A
        /// An alternative array of thumbnail images for a file, which can differ in characteristics such as size or image encoding.
        /// </summary>
        public static string XmpThumbnails
        {
            get { return "xmp:Thumbnails"; }
        }

        #endregion

        #region Basic Job Ticket Schema



        /// <summary>
        /// xmpBJ:JobRef (bag JobRef) - N/A
        /// An unordered list of references to jobs.
        /// </summary>
        public static string XmpBJJobRef
        {
            // The prefix here is "xmpBJ", with an upper-case BJ; a lower-case variant would be a
            // different name.
            get { return "xmpBJ:JobRef"; }
        }

        #endregion

        #region XMPIDQ

        /// <summary>
        /// xmpidq:Scheme - URI. Unique URI for an identification scheme, for use in xmp:Identifier.
        /// </summary>
        public static string XmpIdqScheme
        {
            // This name is used as a qualifier on xmp:Identifier items, not as a top-level
            // property.
            get { return "xmpidq:Scheme"; }
        }

        #endregion

        #region XMP Rights Management Schema


        /// <summary>
        /// xmpRights:Certificate (URL) - N/A
        /// Online rights management certificate.
        /// </summary>
        public static string XmpRightsCertificate
        {
            get { return "xmpRights:Certificate"; }
        }

        /// <summary>
        /// xmpRights:Marked (Boolean) - N/A
        /// Indicates that this is a rights-managed resource.
        /// </summary>
        public static string XmpRightsMarked
        {
            get { return "xmpRights:Marked"; }
        }

        /// <summary>
        /// xmpRights:Owner (bag ProperName) - N/A
        /// An unordered array specifying the legal owner(s) of a resource.
        /// </summary>
        public static string XmpRightsOwner
        {
            get { return "xmpRights:Owner"; }
        }

        /// <summary>
        /// xmpRights:UsageTerms (Lang Alt) - N/A
        /// Instructions on how a resource can be legally used, selected by language.
        /// </summary>
        public static string XmpRightsUsageTerms
        {
            get { return "xmpRights:UsageTerms"; }
        }

        /// <summary>
        /// xmpRights:WebStatement (URL) - N/A
        /// Point to a Web page that describes the rights for this resource.
        /// </summary>
        public static string XmpRightsWebStatement
        {
            get { return "xmpRights:WebStatement"; }
        }

        #endregion

        #region XMP Media Management Schema


        /// <summary>
        /// xmpMM:DerivedFrom (ResourceRef) - N/A
        /// Reference to the resource from which this one is derived.
        /// </summary>
        public static string XmpMMDerivedFrom
        {
            get { return "xmpMM:DerivedFrom"; }
        }

        /// <summary>
        /// xmpMM:DocumentID (URI) - N/A
        /// The common identifier for all versions and renditions of a document.
        /// </summary>
        public static string XmpMMDocumentID
        {
            get { return "xmpMM:DocumentID"; }
        }

        /// <summary>
        /// xmpMM:History (seq ResourceEvent) - N/A
        /// An ordered array of high-level user actions that resulted in this resource. It is intended to give human readers a general indication
        /// of the steps taken to make the changes from the previous version to this one. The steps should be sufficiently detailed to provide
        /// map the state of resource from the preceding version to this one, but they may be much less detailed than a list of save operations.
        /// </summary>
        public static string XmpMMHistory
        {
            get { return "xmpMM:History"; }
        }

        /// <summary>
        /// xmpMM:ManagedFrom (ResourceRef) - N/A
        /// A reference to file or other resource from which this one is managed
        /// </summary>
        public static string XmpMMManagedFrom
        {
            get { return "xmpMM:ManagedFrom"; }
        }

        /// <summary>
        /// xmpMM:Manager (AgentName) - N/A
        /// Name of the asset management system that manages this resource.
        /// </summary>
        public static string XmpMMManager
        {
            get { return "xmpMM:Manager"; }
        }

        /// <summary>
        /// xmpMM:ManageTo (URI) - N/A
        /// URI identifying the managed resource to the asset management system.
        /// </summary>
        public static string XmpMMManageTo
        {
            get { return "xmpMM:ManageTo"; }
        }

        /// <summary>
        /// xmpMM:ManageUI (URI) - N/A
        /// URI that can be used to access information about the managed resource through a web browser.
        /// It might require a custom browser plugin.
        /// </summary>
        public static string XmpMMManageUI
        {
            get { return "xmpMM:ManageUI"; }
        }

        /// <summary>
        /// xmpMM:ManagerVariant (Text) - N/A
        /// Specifies a particular variant of the asset management system. The format of this property is private to the specific asset management system.
        /// </summary>
        public static string XmpMMManagerVariant
        {
            get { return "xmpMM:ManagerVariant"; }
        }

        /// <summary>
        /// xmpMM:RenditionClass (RenditionClass) - N/A
        /// The rendition class name for this resource.
        /// </summary>
        public static string XmpMMRenditionClass
        {
            get { return "xmpMM:RenditionClass"; }
        }

        /// <summary>
        /// xmpMM:RenditionParams (Text) - N/A
        /// Can be used to provide additional rendition parameters that are too complex or verbose to encode in xmpMM:RenditionClass
        /// </summary>
        public static string XmpMMRenditionParams
        {
            get { return "xmpMM:RenditionParams"; }
        }

        /// <summary>
        /// xmpMM:VersionID (Text) - N/A
        /// The document version identifier for this resource.
        /// </summary>
        public static string XmpMMVersionID
        {
            get { return "xmpMM:VersionID"; }
        }

        /// <summary>
        /// xmpMM:Versions (seq Version) - N/A
        /// The common identifier for all versions and renditions of a document.
        /// </summary>
        public static string XmpMMVersions
        {
            get { return "xmpMM:Versions"; }
        }

        /// <summary>
        /// xmpMM:LastURL (URI) - N/A
        /// The location where the resource was most recently available (archival)
        /// </summary>
        public static string XmpMMLastURL
        {
            get { return "xmpMM:LastURL"; }
        }

        /// <summary>
        /// xmpMM:RenditionOf (ResourceRef) - N/A
        /// Reference to the document version this is a rendition of
        /// </summary>
        public static string XmpMMRenditionOf
        {
            get { return "xmpMM:RenditionOf"; }
        }

        /// <summary>
        /// xmpMM:SaveID (Integer) - N/A
        /// Reference to the save operation in the document version this resource is derived from
        /// </summary>
        public static string XmpMMSaveID
        {
            get { return "xmpMM:SaveID"; }
        }

        #endregion

        #region XMP Paged-Text Schema


        /// <summary>
        /// Dimensions of the largest page.
        /// </summary>
        public static string XmpTPgMaxPageSize
        {
            // The names in this region use the "xmpTPg" prefix. The T and the P are upper case and
            // the g is lower case.
            get { return "xmpTPg:MaxPageSize"; }
        }

        /// <summary>
        /// Text. The number of pages in the document.
        /// </summary>
        public static string XmpTPgNPages
        {
            get { return "xmpTPg:NPages"; }
        }

        /// <summary>
        /// Structure. An unordered list of fonts that are used in a document.
        /// </summary>
        public static string XmpTPgFonts
        {
            get { return "xmpTPg:Fonts"; }
        }

        /// <summary>
        /// Structure. An ordered list of colorant structures, used in a document.
        /// </summary>
        public static string XmpTPgColorants
        {
            get { return "xmpTPg:Colorants"; }
        }

        /// <summary>
        /// Structure. An ordered list of plate names for a document.
        /// </summary>
        public static string XmpTPgPlateNames
        {
            get { return "xmpTPg:PlateNames"; }
        }
       

        #endregion

        #endregion

        #region Dynamic Media Schema - http://www.adobe.com/devnet/xmp/pdfs/XMPSpecificationPart2.pdf


        /// <summary>
        /// xmpDM:projectRef (struct ProjectLink) - Legacy: NonEmbeddedData, SRC_SEGMENT_FILENAME
        /// A reference to a project, and optionally to a media item within that project.
        /// </summary>
        public static string XmpDMProjectRef
        {
            // Every local name under the "xmpDM" prefix begins with a lower-case letter, for
            // example "projectRef" and "videoFrameRate". Writing them in Pascal case would produce
            // names that do not match.
            get { return "xmpDM:projectRef"; }
        }

        /// <summary>
        /// xmpDM:videoFrameRate (Open Choice of String) - Legacy: NonEmbeddedData
        /// Video attributes:The video frame rate expressed a an Open Choice of String:
        /// "24" – 24 fps
        /// "NTSC" – 30 fps (ntsc is drop-frame!)
        /// "PAL" – 25 fps
        /// </summary>
        public static string XmpDMVideoFrameRate
        {
            // The value is a string choice, not a number, so "NTSC" and "PAL" are valid values
            // beside numeric strings such as "24".
            get { return "xmpDM:videoFrameRate"; }
        }

        /// <summary>
        /// xmpDM:videoFrameSize (Dimensions of stDim) - Legacy: EXIF:ExifImageWidth, ExifImageHeight
        /// Video attributes:The frame size of a video, expressed as a re-usable data type with:
        /// stDim:w – Width in pixels
        /// stDim:h – Height in pixels
        /// stDim:unit – String (plain text) name of a unit of measurement, such as
        /// "mm".
        /// </summary>
        public static string XmpDMVideoFrameSize
        {
            get { return "xmpDM:videoFrameSize"; }
        }

        /// <summary>
        /// xmpDM:videoPixelAspectRatio (Open Choice of Rational) - Legacy NonEmbeddedData
        /// Video attributes:The native pixel aspect ratio of the video, expressed as an Open Choice of Rational:
        ///	"1/1" – Square
        ///	"10/11" – NTSC DV, D1 and ITU-R 601
        ///	"40/33" – NTSC DV, D1 and ITU-R 601 widescreen (16:9)
        ///	"768/702" – PAL DV, D1 and ITU-R 601
        ///	"1024/702" – PAL DV, D1 and ITU-R 601 widescreen (16:9)
        ///	"2/1" – High definition anamorphic
        /// </summary>
        public static string XmpDMVideoPixelAspectRatio
        {
            // The values are rational strings written as numerator/denominator. For example,
            // "10/11" means each pixel is 10/11 as wide as it is tall.
            get { return "xmpDM:videoPixelAspectRatio"; }
        }

        /// <summary>
        /// xmpDM:videoPixelDepth (Closed Choice of String) - Legacy: NonEmbeddedData, ASSET_TYPE
        /// Video attributes:The depth of each pixel in the video, not including alpha, expressed as a Closed Choice of String:
        ///	"8Int" – 8 bit, unsigned integer
        ///	"16Int" – 16 bit signed integer
        ///	"16Float" – 16 bit floating point
        ///	"32Float" – 32 bit floating point
        /// </summary>
        public static string XmpDMVideoPixelDepth
        {
            get { return "xmpDM:videoPixelDepth"; }
        }

        /// <summary>
        /// xmpDM:videoColorSpace (Closed Choice of String) - Legacy: NonEmbeddedData
        /// Video attributes:The color space of video pixels, expressed as a Closed Choice of String.
        /// </summary>
        public static string XmpDMVideoColorSpace
        {
            get { return "xmpDM:videoColorSpace"; }
        }

        /// <summary>
        /// xmpDM:videoAlphaMode (Closed Choice of String) - Legacy: NonEmbeddedData
        /// Video attributes:The presence of an alpha channel in the video, expressed as a Closed Choice of String:
        ///	"alpha" – An alpha channel is present
        ///	"noalpha" ­– No alpha channel
        /// </summary>
        public static string XmpDMVideoAlphaMode
        {
            get { return "xmpDM:videoAlphaMode"; }
        }

        /// <summary>
        /// xmpDM:videoAlphaPremultipleColor (Colorant) - Legacy: NonEmbeddedData
        /// The color, of the alpha matte color when alpha premultiply is being used.
        /// </summary>
        public static string XmpDMVideoAlphaPremultipleColor
        {
            get { return "xmpDM:videoAlphaPremultipleColor"; }
        }

        /// <summary>
        /// xmpDM:videoAlphaUnityIsTransparent (Boolean) - Legacy: NonEmbeddedData
        /// In the video, is the unity value for alpha (0xFF or 1.0) considered transparent or opaque.
        /// </summary>
        public static string XmpDMVideoAlphaUnityIsTransparent
        {
            get { return "xmpDM:videoAlphaUnityIsTransparent"; }
        }

        /// <summary>
        /// xmpDM:videoCompressor (Text) - Legacy: NonEmbeddedData, VIDEO_COMPRESSION_TYPE
        /// The video compression type (e.g. codec) used to store the video.
        /// </summary>
        public static string XmpDMVideoCompressor
        {
            get { return "xmpDM:videoCompressor"; }
        }

        /// <summary>
        /// xmpDM:pullDown (Closed Choice of String) - Legacy: NonEmbeddedData, USE_FIELDS
        /// For audio or video media containing pulldown fields, the frame rate at which
        ///	it should be played.Expressed as a Closed Choice of String with "24a" for
        ///	24/1.001 fps, "24" for 24 fps, "25" for 25 fps and "29.97" for 30/1.001 fps.
        ///	24A, 24, and 25 are progressive (or at least) not previously expanded material.
        ///	29.97 video is NOT previously expanded (or it would be (30/1.001).
        ///	Note: 30 is not one of the allowable values.
        /// </summary>
        public static string XmpDMPullDown
        {
            // For this name, "30" is not an allowed value; 30/1.001 fps is written as "29.97".
            get { return "xmpDM:pullDown"; }
        }

        /// <summary>
        /// xmpDM:audioSampleRate (Integer) - Legacy: NonEmbeddedData, SAMPLE_RATE
        /// The audio sample rate expressed as an Integer. Can be any value, but unusual
        /// values might not be portable.Typical values are 32000, 41100, 48000, 96000.
        /// </summary>
        public static string XmpDMAudioSampleRate
        {
            get { return "xmpDM:audioSampleRate"; }
        }

        /// <summary>
        /// xmpDM:audioSampleType (Closed Choice of String) - Legacy: NonEmbeddedData, BIT_RATE
        /// The audio sample type expressed as a Closed Choice of String:
        ///	"8Int"
        ///	"16Int"
        ///	"32Int"
        ///	"32Float"
        /// </summary>
        public static string XmpDMAudioSampleType
        {
            get { return "xmpDM:audioSampleType"; }
        }

        /// <summary>
        /// xmpDM:audioChannelType (Closed Choice of String) - Legacy NonEmbeddedData
        /// The audio channel type expressed as a Closed Choice of String:
        ///	"Mono"
        ///	"Stereo"
        ///	"5.1"
        ///	"7.1"
        ///	"16 Channel"
        /// </summary>
        public static string XmpDMAudioChannelType
        {
            get { return "xmpDM:audioChannelType"; }
        }

        /// <summary>
        /// xmpDM:audioCompressor (Text) - Legacy: NonEmbeddedData, AUDIO_COMPRESSION_TYPE
        /// The audio compression type (codec) used to store the audio sample data.
        /// </summary>
        public static string XmpDMAudioCompressor
        {
            get { return "xmpDM:audioCompressor"; }
        }

        /// <summary>
        /// xmpDM:speakerPlacement (Text) - Legacy: NonEmbeddedData, SPEAKER_PLACEMENT
        /// A free-form text that describes the speaker placement.
        /// </summary>
        public static string XmpDMSpeakerPlacement
        {
            get { return "xmpDM:speakerPlacement"; }
        }

        /// <summary>
        /// xmpDM:fileDataRate (Rational) - Legacy: NonEmbeddedData
        /// The file data rate in megabytes per second.
        /// </summary>
        public static string XmpDMFileDataRate
        {
            get { return "xmpDM:fileDataRate"; }
        }

        /// <summary>
        /// xmpDM:tapeName (Text) - Legacy: NonEmbeddedData
        /// The name of the first tape or other source that this data was recorded from.
        /// </summary>
        public static string XmpDMTapeName
        {
            get { return "xmpDM:tapeName"; }
        }

        /// <summary>
        /// xmpDM:altTapeName (Text) - Legacy N/A
        /// The name of the second tape or other source that this data was recorded from.
        /// </summary>
        public static string XmpDMAltTapeName
        {
            get { return "xmpDM:altTapeName"; }
        }

        /// <summary>
        /// xmpDM:startTimecode (Struct timeCode) - Legacy: NonEmbeddedData, TIME_CODE
        /// The start time expressed as in the xmpDM:Timecode data type.
        /// </summary>
        public static string XmpDMStartTimecode
        {
            get { return "xmpDM:startTimecode"; }
        }

        /// <summary>
        /// xmpDM:altTimecode (Struct timeCode) - Legacy N/A
        /// The secondary start time, expressed as in the xmpDM:Timecode data type.
        /// </summary>
        public static string XmpDMAltTimecode
        {
            get { return "xmpDM:altTimecode"; }
        }

        /// <summary>
        /// xmpDM:duration (Struct Time) - Legacy NonEmbeddedData, DURATION, mediaEndTimecode, mediaStartTimecode
        /// The total duration expressed in an xmpDM:Time data type.
        /// </summary>
        public static string XmpDMDuration
        {
            get { return "xmpDM:duration"; }
        }

        /// <summary>
        /// xmpDM:scene (Text) - Legacy NonEmbeddedData, SCENE
        /// The scene number, if applicable.
        /// </summary>
        public static string XmpDMScene
        {
            get { return "xmpDM:scene"; }
        }

        /// <summary>
        /// xmpDM:shotName (Text) - Legacy: NonEmbeddedData, SHOT_NAME
        /// Free-form text name for the shot.
        /// </summary>
        public static string XmpDMShotName
        {
            get { return "xmpDM:shotName"; }
        }

        /// <summary>
        /// xmpDM:shotDate (Date) - Legacy: EXIF:DateTime
        /// The date and time that the data was recorded. If omitted, the file's creation property
        /// may be used as an approximation. This is similar but not an exact match to xmp:createDate.
        /// </summary>
        public static string XmpDMShotDate
        {
            get { return "xmpDM:shotDate"; }
        }

        /// <summary>
        /// xmpDM:shotLocation (Text) - Legacy: NonEmbeddedData, SHOOTING_LOCATION
        /// A free-form text description of the recording location. For computer-generated audio or video,
        /// this can be a description of the software that generated it.
        /// </summary>
        public static string XmpDMShotLocation
        {
            get { return "xmpDM:shotLocation"; }
        }

        /// <summary>
        /// xmpDM:logComment (Text) - Legacy: NonEmbeddedData
        /// A free-form text set of comments on the logging.
        /// </summary>
        public static string XmpDMLogComment
        {
            get { return "xmpDM:logComment"; }
        }

        /// <summary>
        /// xmpDM:markers (Sequence of Marker) - Legacy: project:bin.abc.txt
        /// A sequence of the named locations within the file.
        /// </summary>
        public static string XmpDMMarkers
        {
            get { return "xmpDM:markers"; }
        }

        /// <summary>
        /// xmpDM:contributedMedia (Bag of ResourceRef) - N/A
        /// A bag of references to the files that are combined to make this file.
        /// </summary>
        public static string XmpDMContributedMedia
        {
            get { return "xmpDM:contributedMedia"; }
        }

        /// <summary>
        /// xmpDM:absPeakAudioFilePath (URI) - Legacy: PEAKFILE_URI
        /// The full URI of the peak audio file, if present.
        /// </summary>
        public static string XmpDMAbsPeakAudioFilePath
        {
            get { return "xmpDM:absPeakAudioFilePath"; }
        }

        /// <summary>
        /// xmpDM:relativePeakAudioFilePath (Text) - Legacy: PEAKFILE_URI
        /// The relative URI of the peak audio file, if present.
        /// </summary>
        public static string XmpDMRelativePeakAudioFilePath
        {
            get { return "xmpDM:relativePeakAudioFilePath"; }
        }

        /// <summary>
        /// xmpDM:videoModDate (Date) - Legacy: EXIF:DateTime
        /// Date and time that the video data was last modified.
        /// </summary>
        public static string XmpDMVideoModDate
        {
            get { return "xmpDM:videoModDate"; }
        }

        /// <summary>
        /// xmpDM:audioModDate (Date) - Lecacy: EXIF:DateTime
        /// Date and time that the audio data was last modified.
        /// </summary>
        public static string XmpDMAudioModDate
        {
            get { return "xmpDM:audioModDate"; }
        }

        /// <summary>
        /// xmpDM:metadataModDate (Date) - Lecacy: EXIF:DateTime
        /// Date and time that the metadata was last modified.
        /// </summary>
        public static string XmpDMMetadataModDate
        {
            get { return "xmpDM:metadataModDate"; }
        }

        /// <summary>
        /// xmpDM:artist (ProperName) - Legacy: NonEmbeddedData, ARTIST
        /// The name of the artist or artists.
        /// </summary>
        public static string XmpDMArtist
        {
            get { return "xmpDM:artist"; }
        }

        /// <summary>
        /// xmpDM:album (Text) - Legacy: NonEmbeddedData, ALBUM
        /// The name of the album, if any.
        /// </summary>
        public static string XmpDMAlbum
        {
            get { return "xmpDM:album"; }
        }

        /// <summary>
        /// xmpDM:trackNumber (Text) - Legacy: NonEmbeddedData, CD_TRACK_NUMBER
        /// The track number, if any.
        /// </summary>
        public static string XmpDMTrackNumber
        {
            get { return "xmpDM:trackNumber"; }
        }

        /// <summary>
        /// xmpDM:genre (Text) - Legacy: NonEmbeddedData, GENRE
        /// The name of the genre, if any.
        /// </summary>
        public static string XmpDMGenre
        {
            get { return "xmpDM:genre"; }
        }

        /// <summary>
        /// xmpDM:copyright (Text) - Legacy: GENRE
        /// The copyright notice for this audio track.
        /// </summary>
        public static string XmpDMCopyright
        {
            get { return "xmpDM:copyright"; }
        }

        /// <summary>
        /// xmpDM:releaseDate (Legacy: NonEmbeddedData)
        /// The date and time of release/publication.
        /// </summary>
        public static string XmpDMReleaseDate
        {
            get { return "xmpDM:releaseDate"; }
        }

        /// <summary>
        /// xmpDM:composer (Text) - Legacy: NonEmbeddedData, COMPOSER
        /// The name of the composer, if any.
        /// </summary>
        public static string XmpDMComposer
        {
            get { return "xmpDM:composer"; }
        }

        /// <summary>
        /// xmpDM:engineer (Text) - Legacy: NonEmbeddedData, ENGINEER
        /// The name of the engineer, if any.
        /// </summary>
        public static string XmpDMEngineer
        {
            get { return "xmpDM:engineer"; }
        }

        /// <summary>
        /// xmpDM:tempo (Open Choice of Real) - Legacy: NonEmbeddedData, TEMPO
        /// Beats per minute.
        /// </summary>
        public static string XmpDMTempo
        {
            get { return "xmpDM:tempo"; }
        }

        /// <summary>
        /// xmpDM:instrument (Text) - Legacy: NonEmbeddedData, DESCRIPTION
        /// The instrument metadata opt an audio file, if any.
        /// </summary>
        public static string XmpDMInstrument
        {
            get { return "xmpDM:instrument"; }
        }

        /// <summary>
        /// xmpDM:introTime (Legacy: NonEmbeddedData, CUE_INTRO_TIME)
        /// The time of the initial attack that should be synchronized with a corresponding visual event, or the first strong beat.
        /// Expressed as an xmpDM:Time value.
        /// </summary>
        public static string XmpDMIntroTime
        {
            get { return "xmpDM:introTime"; }
        }

        /// <summary>
        /// xmpDM:outCue (Legacy: NonEmbeddedData, CUE_OUT_TIME)
        /// The time to synchronize with the downbeat of the next musical bar. Expressed as an xmpDM:Time value.
        /// </summary>
        public static string XmpDMOutCue
        {
            get { return "xmpDM:outCue"; }
        }

        /// <summary>
        /// xmpDM:relativeTimestamp (Timestamp) - Legacy: NonEmbeddedData, MEDIA_START_TIME
        /// The time offset relative to the start of the containing media.
        /// Expressed as a real number of seconds from 0.0 to [media length].
        /// </summary>
        public static string XmpDMRelativeTimestamp
        {
            get { return "xmpDM:relativeTimestamp"; }
        }

        /// <summary>
        /// xmpDM:loop (Closed Choice of Boolean) - Legacy: NonEmbeddedData, FADE_IN_DUR
        /// Is this media asset a loop?
        /// </summary>
        public static string XmpDMLoop
        {
            get { return "xmpDM:loop"; }
        }

        /// <summary>
        /// xmpDM:numberOfBeats (Open Choice of Real) - Legacy NonEmbeddedData, ORIG_BEATS
        /// Number of beats in a loop.
        /// </summary>
        public static string XmpDMNumberOfBeats
        {
            get { return "xmpDM:numberOfBeats"; }
        }

        /// <summary>
        /// xmpDM:key (Closed Choice of Text) - Legacy: NonEmbeddedData, KEY
        /// Key signature.
        /// </summary>
        public static string XmpDMKey
        {
            get { return "xmpDM:key"; }
        }

        /// <summary>
        /// xmpDM:stretchMode (Closed Choice of Text) - Legacy: NonEmbeddedData, TIME_SCALE
        /// The preferred method to use when stretching this clip. Allowable values:
        /// "Fixed length"
        /// "Time-Scale"
        /// "Resample"
        /// "Beat Splice"
        /// "Hybrid"
        /// </summary>
        public static string XmpDMStretchMode
        {
            get { return "xmpDM:stretchMode"; }
        }

        /// <summary>
        /// xmpDM:timeScaleParams (Text) - Legacy: NonEmbeddedData
        /// Represents time-scale settings for clip interpretation.
        ///	The following values are supported:
        ///	LongWindow
        ///	MedWindow
        ///	ShortWindow
        /// </summary>
        public static string XmpDMTimeScaleParams
        {
            get { return "xmpDM:timeScaleParams"; }
        }

        /// <summary>
        /// xmpDM:resampleParams (Text) - Lecacy: NonEmbeddedData
        /// Currently no values have been defined.
        /// </summary>
        public static string XmpDMResampleParams
        {
            get { return "xmpDM:resampleParams"; }
        }

        /// <summary>
        /// xmpDM:beatSpliceParams (Text) - Legacy: NonEmbeddedData
        /// Represents settings for Beat Splice clip interpretation. The following values are supported:
        ///	RiseInDecibel
        ///	RiseInTimeDuration
        ///	LimitMinPlayDur
        ///	LimitMaxPlayDur
        ///	LimitMinPlayDurVal
        ///	LimitMaxPlayDurVal
        /// </summary>
        public static string XmpDMBeatSpliceParams
        {
            get { return "xmpDM:beatSpliceParams"; }
        }

        /// <summary>
        /// xmpDM:timeSignature (Closed Choice of Text) - Legacy: NonEmbeddedData, TIME_SIGNATURE
        /// Time signature of the music.
        ///	Allowed values:
        ///	2/4
        ///	3/4
        ///	4/4
        ///	5/4
        ///	7/4
        ///	6/8
        ///	9/8
        ///	12/8
        /// </summary>
        public static string XmpDMTimeSignature
        {
            get { return "xmpDM:timeSignature"; }
        }

        /// <summary>
        /// xmpDM:scaleType (Closed Choice of Text) - Legacy: NonEmbeddedData, SCALE_TYPE
        /// Musical Scale of the metadata associated, if any.
        ///	Allowed values:
        ///	Major
        ///	Minor
        ///	Both
        ///	Neither
        /// </summary>
        public static string XmpDMScaleType
        {
            get { return "xmpDM:scaleType"; }
        }



        #endregion

         #region Adobe PDF Schema - http://partners.adobe.com/public/developer/en/xmp/sdk/XMPspecification.pdf



        /// <summary>
        /// pdf:Keywords (Text) - Legacy: WXI:Keyword, HISTORY:Keywords
        /// Keywords
        /// </summary>
        public static string PdfKeywords
        {
            get { return "pdf:Keywords"; }
        }

        /// <summary>
        /// pdf:PDFVersion - Legacy: PDFNumVersion
        /// The PDF file version, for example: 1.0, 1.3.
        /// </summary>
        public static string PdfPDFVersion
        {
            get { return "pdf:PDFVersion"; }
        }

        /// <summary>
        /// pdf:Producer (AgentName) - Legacy: WXI:CreatorApp, HISTORY:EventCurrentWicMachineName
        /// The name of the tool that created the PDF document.
        /// </summary>
        public static string PdfProducer
        {
            get { return "pdf:Producer"; }
        }

        #endregion

        #region Photoshop Schema - http://partners.adobe.com/public/developer/en/xmp/sdk/XMPspecification.pdf



        /// <summary>
        /// photoshop:AuthorsPosition (Text) - Legacy: HISTORY:By-line Title
        /// By-line title.
        /// </summary>
        public static string PhotoshopAuthorsPosition
        {
            get { return "photoshop:AuthorsPosition"; }
        }

        /// <summary>
        /// photoshop:CaptionWriter (Text) - Legacy: HISTORY:Writer
        /// Writer/editor.
        /// </summary>
        public static string PhotoshopCaptionWriter
        {
            get { return "photoshop:CaptionWriter"; }
        }

        /// <summary>
        /// photoshop:Category (Text) - Legacy: IPTC:Categories
        /// Category
        /// </summary>
        public static string PhotoshopCategory
        {
            get { return "photoshop:Category"; }
        }

        /// <summary>
        /// photoshop:City (Text) - Legacy: IPTC:City, HISTORY:City
        /// City
        /// </summary>
        public static string PhotoshopCity
        {
            get { return "photoshop:City"; }
        }

        /// <summary>
        /// photoshop:Country (Text) - Legacy: IPTC:Country, HISTORY:Country
        /// Country
        /// </summary>
        public static string PhotoshopCountry
        {
            get { return "photoshop:Country"; }
        }

        /// <summary>
        /// photoshop:Credit (Text) - Legacy: IPTC:Credit, HISTORY:Credit
        /// Credit
        /// </summary>
        public static string PhotoshopCredit
        {
            get { return "photoshop:Credit"; }
        }

        /// <summary>
        /// photoshop:DateCreated (Date) - Legacy: IPTC:DateCreated
        /// Created date
        /// </summary>
        public static string PhotoshopDateCreated
        {
            get { return "photoshop:DateCreated"; }
        }

        /// <summary>
        /// photoshop:Headline (Text) - Legacy: IPTC:Headline, HISTORY:Headline
        /// Headline
        /// </summary>
        public static string PhotoshopHeadline
        {
            get { return "photoshop:Headline"; }
        }

        /// <summary>
        /// photoshop:Instructions (Text) - Legacy: IPTC:Special instr, HISTORY:Special Instructions
        /// Special instructions
        /// </summary>
        public static string PhotoshopInstructions
        {
            get { return "photoshop:Instructions"; }
        }

        /// <summary>
        /// photoshop:Source (Text) - Legacy: IPTC:Source, HISTORY:Source
        /// Source
        /// </summary>
        public static string PhotoshopSource
        {
            get { return "photoshop:Source"; }
        }

        /// <summary>
        /// photoshop:State (Text) - Legacy: IPTC:State/Province, HISTORY:State/Province
        /// Province/State
        /// </summary>
        public static string PhotoshopState
        {
            get { return "photoshop:State"; }
        }

        /// <summary>
        /// photoshop:SupplementalCategories (bag Text) - Legacy: IPTC:Supp Categories
        /// Supplemental categories
        /// </summary>
        public static string PhotoshopSupplementalCategories
        {
            get { return "photoshop:SupplementalCategories"; }
        }

        /// <summary>
        /// photoshop:TransmissionReference (Text) - Legacy: IPTC:JobID
        /// Original transmission reference
        /// </summary>
        public static string PhotoshopTransmissionReference
        {
            get { return "photoshop:TransmissionReference"; }
        }

        /// <summary>
        /// photoshop:Urgency (Closed Choice of Integer) - Legacy: IPTC:Urgency
        /// Urgency
        ///	1 – Reserved
        ///	2
        ///	3
        ///	4
        ///	5 – Normal urgency
        ///	6
        ///	7
        ///	8 – Lowest Urgency
        ///	0 and 9 – User-defined priorities
        /// </summary>
        public static string PhotoshopUrgency
        {
            get { return "photoshop:Urgency"; }
        }

        #endregion

        #region Camera Raw Schema - http://partners.adobe.com/public/developer/en/xmp/sdk/XMPspecification.pdf



        /// <summary>
        /// crs:AutoBrightness (Boolean) - N/A
        /// Evaluate if the Brightness adjustment is set automatically for each image.
        /// </summary>
        public static string CrsAutoBrightness
        {
            get { return "crs:AutoBrightness"; }
        }

        /// <summary>
        /// crs:AutoContrast (Boolean) - N/A
        /// Evaluate if the Contrast adjustment is set automatically for each image.
        /// </summary>
        public static string CrsAutoContrast
        {
            get { return "crs:AutoContrast"; }
        }

        /// <summary>
        /// crs:AutoExposure (Boolean) - N/A
        /// Evaluate if the Exposure adjustment is set automatically for each image.
        /// </summary>
        public static string CrsAutoExposure
        {
            get { return "crs:AutoExposure"; }
        }

        /// <summary>
        /// crs:AutoShadows (Boolean) - N/A
        /// Evaluate if the Shadow adjustment is set automatically for each image.
        /// </summary>
        public static string CrsAutoShadows
        {
            get { return "crs:AutoShadows"; }
        }

        /// <summary>
        /// crs:BlueHue (Integer +-100) - N/A
        /// The Blue Hue adjustment.
        /// </summary>
        public static string CrsBlueHue
        {
            get { return "crs:BlueHue"; }
        }

        /// <summary>
        /// crs:BlueSaturation (Integer +-100) - N/A
        /// The Blue Saturation adjustment.
        /// </summary>
        public static string CrsBlueSaturation
        {
            get { return "crs:BlueSaturation"; }
        }

        /// <summary>
        /// crs:Brightness (Integer 0 to 150) - N/A
        /// The Brightness adjustment.
        /// </summary>
        public static string CrsBrightness
        {
            // The summary gives a range of 0 to 150, unlike the ±100 range of most other crs
            // adjustments, so callers should not clamp this value to ±100.
            get { return "crs:Brightness"; }
        }

        /// <summary>
        /// crs:CameraProfile (Text) - N/A
        /// The Camera Profile. For Camera Raw 3.3 and earlier, the value should be a string that starts with the word:
        /// "Embedded" - Use the embedded profile. The remaining characters of the string should be the name of the embedded profile,
        /// if known. If for some reason the name was lost, it should change to the Adobe Standard profile.
        /// Any other string - The name of a profile stored at /Library/Application Support/Adobe/CameraRaw/CameraProfiles/Adobe Standard. 
        /// Custom name and any custom profiles must be installed by the user.
        /// For Camera Raw 4.1 and later, the value will be a filename including its filename extension, or one of the embedded camera calibration
        /// names "Embedded", "Adobe Standard", "Camera Landscape", "Camera Portrait", "Camera Neutral", "Camera Vivid", "Camera Faithful",
        /// "Camera Monochrome", "Camera Minimum Contrast".
        /// filename extension (& other nonspecified stuff)
        /// Possible string value:
        /// "Embedded" + name - Use the embedded profile. The remaining characters of the string should be the name of the embedded profile, if known.
        /// If the name was lost, it should change to "Adobe Standard".
        /// Name - The name of a profile stored at /Library/Application Support/Adobe/CameraRaw/CameraProfiles/Adobe Standard or /Library /Application
        /// Support/Adobe/CameraRaw/CameraProfiles/Custom. Custom names and all custom profiles must be installed by the user.
        /// </summary>
        public static string CrsCameraProfile
        {
            // Under the "crs" prefix, every local name begins with an upper-case letter.
            get { return "crs:CameraProfile"; }
        }

        /// <summary>
        /// crs:ChromaticAberrationB (Integer +-100) - N/A
        /// The Fringe Light Color Adjustment (B/Y).
        /// </summary>
        public static string CrsChromaticAberrationB
        {
            get { return "crs:ChromaticAberrationB"; }
        }

        /// <summary>
        /// crs:ChromaticAberrationR (Integer +-100) - N/A
        /// The Fringe Light Color Adjustment (R/C).
        /// </summary>
        public static string CrsChromaticAberrationR
        {
            get { return "crs:ChromaticAberrationR"; }
        }

        /// <summary>
        /// crs:ColorNoiseReduction(Integer +-100) - N/A
        /// The Color Noise Reduction adjustment.
        /// </summary>
        public static string CrsColorNoiseReduction
        {
            get { return "crs:ColorNoiseReduction"; }
        }

        /// <summary>
        /// crs:Contrast (Integer +-100) - N/A
        /// The Contrast adjustment.
        /// </summary>
        public static string CrsContrast
        {
            get { return "crs:Contrast"; }
        }

        /// <summary>
        /// crs:CropTop, 
        /// crs:CropLeft, 
        /// crs:CropBottom, 
        /// crs:CropRight, 
        /// crs:CropAngle (Real)
        /// Define the cropping rectangle.
        /// </summary>
        public static string CrsCropTop
        {
            // The summary above covers this name and the next four crop names. CrsCropAngle holds
            // a Real value, like the other crop edges.
            get { return "crs:CropTop"; }
        }

        /// <summary>
        /// Left edge of the cropping rectangle; this is one of the names listed in the summary on
        /// CrsCropTop.
        /// </summary>
        public static string CrsCropLeft
        {
            get { return "crs:CropLeft"; }
        }

        /// <summary>
        /// Bottom edge of the cropping rectangle; this is one of the names listed in the summary on
        /// CrsCropTop.
        /// </summary>
        public static string CrsCropBottom
        {
            get { return "crs:CropBottom"; }
        }

        /// <summary>
        /// Right edge of the cropping rectangle; this is one of the names listed in the summary on
        /// CrsCropTop.
        /// </summary>
        public static string CrsCropRight
        {
            get { return "crs:CropRight"; }
        }

        /// <summary>
        /// Rotation angle of the cropping rectangle. It is a Real value, as the summary on
        /// CrsCropTop states.
        /// </summary>
        public static string CrsCropAngle
        {
            get { return "crs:CropAngle"; }
        }

        /// <summary>
        /// crs:CropWidth (Real) - N/A
        /// The width of the original cropping rectangle.
        /// </summary>
        public static string CrsCropWidth
        {
            get { return "crs:CropWidth"; }
        }

        /// <summary>
        /// crs:CropHeight (Real) - N/A
        /// The height of the original cropping rectangle.
        /// </summary>
        public static string CrsCropHeight
        {
            get { return "crs:CropHeight"; }
        }

        /// <summary>
        /// crs:CropUnits (Integer) - N/A
        /// The preferred unit of measurement for the cropping rectangle. The allowed values are:
        /// 0 - Pixels
        /// 1 - Inches
        /// 2 - Centimeters
        /// </summary>
        public static string CrsCropUnits
        {
            // The value is an integer code: 0 is pixels, 1 is inches and 2 is centimeters. Any
            // other integer is outside the allowed set.
            get { return "crs:CropUnits"; }
        }

        /// <summary>
        /// crs:Exposure (Real -50.00 to +50.00) - N/A
        /// The Exposure adjustment.
        /// </summary>
        public static string CrsExposure
        {
            // This is a Real value, not an Integer, with a range of -50.00 to +50.00.
            get { return "crs:Exposure"; }
        }

        /// <summary>
        /// crs:GreenHue (Integer +-100) - N/A
        /// The Green Hue adjustment.
        /// </summary>
        public static string CrsGreenHue
        {
            get { return "crs:GreenHue"; }
        }

        /// <summary>
        /// crs:GreenSaturation (Integer +-100) - N/A
        /// The Green Saturation adjustment.
        /// </summary>
        public static string CrsGreenSaturation
        {
            get { return "crs:GreenSaturation"; }
        }

        /// <summary>
        /// crs:HasCrop (Boolean) - N/A
        /// Evaluates if there are cropping settings in the Camera Raw settings.
        /// </summary>
        public static string CrsHasCrop
        {
            get { return "crs:HasCrop"; }
        }

        /// <summary>
        /// crs:HasSettings (Boolean) - N/A
        /// Evaluates if there is any Camera Raw setting.
        /// </summary>
        public static string CrsHasSettings
        {
            get { return "crs:HasSettings"; }
        }

        /// <summary>
        /// crs:LuminanceSmoothing (Integer +-100) - N/A
        /// The Luminance Smoothing adjustment.
        /// </summary>
        public static string CrsLuminanceSmoothing
        {
            get { return "crs:LuminanceSmoothing"; }
        }

        /// <summary>
        /// crs:RawFileName (Text) - N/A
        /// The name of the Raw file.
        /// </summary>
        public static string CrsRawFileName
        {
            get { return "crs:RawFileName"; }
        }

        /// <summary>
        /// crs:RedHue (Integer +-100) - N/A
        /// The Red Hue adjustment.
        /// </summary>
        public static string CrsRedHue
        {
            get { return "crs:RedHue"; }
        }

        /// <summary>
        /// crs:RedSaturation (Integer +-100) - N/A
        /// The Red Saturation adjustment.
        /// </summary>
        public static string CrsRedSaturation
        {
            get { return "crs:RedSaturation"; }
        }

        /// <summary>
        /// crs:Saturation (Integer +-100) - N/A
        /// The Saturation adjustment.
        /// </summary>
        public static string CrsSaturation
        {
            get { return "crs:Saturation"; }
        }

        /// <summary>
        /// crs:Shadows (Integer 0 to 100) - N/A
        /// The Shadow adjustment.
        /// </summary>
        public static string CrsShadows
        {
            // The range is 0 to 100, with no negative values, unlike the ±100 adjustments.
            get { return "crs:Shadows"; }
        }

        /// <summary>
        /// crs:ShadowTint (Integer +-100) - N/A
        /// The Shadow Tint adjustment.
        /// </summary>
        public static string CrsShadowTint
        {
            get { return "crs:ShadowTint"; }
        }

        /// <summary>
        /// crs:Sharpness (Integer 0 to 100) - N/A
        /// The Sharpness adjustment.
        /// </summary>
        public static string CrsSharpness
        {
            get { return "crs:Sharpness"; }
        }

        /// <summary>
        /// crs:Temperature (Integer +-100) - N/A
        /// The Temperature adjustment.
        /// </summary>
        public static string CrsTemperature
        {
            get { return "crs:Temperature"; }
        }

        /// <summary>
        /// crs:Tint (Integer +-100) - N/A
        /// The Tint adjustment.
        /// </summary>
        public static string CrsTint
        {
            get { return "crs:Tint"; }
        }

        /// <summary>
        /// crs:ToneCurve (Integer Sequence) - N/A
        /// A sequence of sampled points on the tone curve (nine or 17 sample points). Samples range from 0 to 64,400 (relative to a 65,535 range).
        /// </summary>
        public static string CrsToneCurve
        {
            // Samples range from 0 to 64,400 on a 65,535 scale, so the maximum sample corresponds
            // to about 98% of full scale.
            get { return "crs:ToneCurve"; }
        }

        /// <summary>
        /// crs:ToneCurveName (Text) - N/A
        /// The name of the current tone curve. Allowed names can be Linear, Medium Contrast, Strong Contrast or a custom name that refers to a .amc file.
        /// </summary>
        public static string CrsToneCurveName
        {
            get { return "crs:ToneCurveName"; }
        }

        /// <summary>
        /// crs:Version (Text) - N/A
        /// The version of the Camera Raw plug-in.
        /// </summary>
        public static string CrsVersion
        {
            get { return "crs:Version"; }
        }

        /// <summary>
        /// crs:VignetteAmount (Integer +-100) -  N/A
        /// The Vignetting Amount adjustment.
        /// </summary>
        public static string CrsVignetteAmount
        {
            get { return "crs:VignetteAmount"; }
        }

        /// <summary>
        /// crs:VignetteMidpoint (Integer 0 to 100) - N/A
        /// The Vignetting Mid-Point adjustment.
        /// </summary>
        public static string CrsVignetteMidpoint
        {
            get { return "crs:VignetteMidpoint"; }
        }

        /// <summary>
        /// crs:WhiteBalance (Text) - N/A
        /// The White Balance type. Allowed types can beAs Shot, Auto, Daylight, Cloudy, Shade, Tungsten, Fluorescent, Flash, Custom.
        /// </summary>
        public static string CrsWhiteBalance
        {
            get { return "crs:WhiteBalance"; }
        }

        #endregion

        #region TIFF - http://partners.adobe.com/public/developer/en/xmp/sdk/XMPspecification.pdf



        /// <summary>
        /// tiff:ImageWidth (Integer) - Legacy: EXIF:ImageWidth
        /// Tiff image width.
        /// </summary>
        public static string TiffImageWidth
        {
            get { return "tiff:ImageWidth"; }
        }

        /// <summary>
        /// tiff:ImageLength (Integer) - Legacy: EXIF:ImageLength
        /// Tiff image height.
        /// </summary>
        public static string TiffImageLength
        {
            // In TIFF naming, "ImageLength" is the image height; there is no tiff:ImageHeight.
            get { return "tiff:ImageLength"; }
        }

        /// <summary>
        /// tiff:BitsPerSample (seq Integer) - Legacy: EXIF:BitsPerSample
        /// </summary>
        public static string TiffBitsPerSample
        {
            // The value is a sequence with one integer per sample, so a three-sample RGB image has
            // three entries.
            get { return "tiff:BitsPerSample"; }
        }

        /// <summary>
        /// tiff:Compression (Integer) - Legacy: EXIF:Compression
        /// </summary>
        public static string TiffCompression
        {
            get { return "tiff:Compression"; }
        }

        /// <summary>
        /// tiff:PhotometricInterpretation (Integer) - Legacy: EXIF:PhotometricInterpretation
        /// </summary>
        public static string TiffPhotometricInterpretation
        {
            get { return "tiff:PhotometricInterpretation"; }
        }

        /// <summary>
        /// tiff:Orientation (Integer) - Legacy: EXIF:Orientation
        /// </summary>
        public static string TiffOrientation
        {
            get { return "tiff:Orientation"; }
        }

        /// <summary>
        /// tiff:SamplesPerPixel (Integer) - Legacy: EXIF:SamplesPerPixel
        /// </summary>
        public static string TiffSamplesPerPixel
        {
            get { return "tiff:SamplesPerPixel"; }
        }

        /// <summary>
        /// tiff:PlanarConfiguration (Integer) - Legacy: EXIF:PlanarConfiguration
        /// </summary>
        public static string TiffPlanarConfiguration
        {
            get { return "tiff:PlanarConfiguration"; }
        }

        /// <summary>
        /// tiff:YCbCrSubSampling (seq Integer) - Legacy: EXIF:YCbCrSubSampling
        /// </summary>
        public static string TiffYCbCrSubSampling
        {
            get { return "tiff:YCbCrSubSampling"; }
        }

        /// <summary>
        /// tiff:YCbCrPositioning (Integer) - Legacy: EXIF:YCbCrPositioning
        /// </summary>
        public static string TiffYCbCrPositioning
        {
            get { return "tiff:YCbCrPositioning"; }
        }

        /// <summary>
        /// tiff:XResolution (Rational) - Legacy: EXIF:XResolution
        /// </summary>
        public static string TiffXResolution
        {
            get { return "tiff:XResolution"; }
        }

        /// <summary>
        /// tiff:YResolution (Rational) - Legacy: EXIF:YResolution
        /// </summary>
        public static string TiffYResolution
        {
            get { return "tiff:YResolution"; }
        }

        /// <summary>
        /// tiff:ResolutionUnit (Integer) - Legacy: EXIF:ResolutionUnit
        /// </summary>
        public static string TiffResolutionUnit
        {
            get { return "tiff:ResolutionUnit"; }
        }

        /// <summary>
        /// tiff:TransferFunction (seq Integer) - Legacy: EXIF:TransferFunction
        /// </summary>
        public static string TiffTransferFunction
        {
            get { return "tiff:TransferFunction"; }
        }

        /// <summary>
        /// tiff:WhitePoint (seq Rational) - Legacy: EXIF:WhitePoint
        /// </summary>
        public static string TiffWhitePoint
        {
            get { return "tiff:WhitePoint"; }
        }

        /// <summary>
        /// tiff:PrimaryChromaticities (seq Rational) - Legacy: EXIF:PrimaryChromaticities
        /// </summary>
        public static string TiffPrimaryChromaticities
        {
            get { return "tiff:PrimaryChromaticities"; }
        }

        /// <summary>
        /// tiff:YCbCrCoefficients (seq Rational) - Legacy: EXIF:YCbCrCoefficients
        /// </summary>
        public static string TiffYCbCrCoefficients
        {
            get { return "tiff:YCbCrCoefficients"; }
        }

        /// <summary>
        /// tiff:ReferenceBlackWhite (seq Rational) - Legacy: EXIF:ReferenceBlackWhite
        /// </summary>
        public static string TiffReferenceBlackWhite
        {
            get { return "tiff:ReferenceBlackWhite"; }
        }

        /// <summary>
        /// tiff:DateTime (Date) - Legacy: EXIF:DateTime
        /// </summary>
        public static string TiffDateTime
        {
            get { return "tiff:DateTime"; }
        }

        /// <summary>
        /// tiff:ImageDescription (Lang Alt) - Legacy: EXIF:ImageDescription
        /// </summary>
        public static string TiffImageDescription
        {
            get { return "tiff:ImageDescription"; }
        }

        /// <summary>
        /// tiff:Make (AgentName) - Legacy: EXIF:Make
        /// </summary>
        public static string TiffMake
        {
            get { return "tiff:Make"; }
        }

        /// <summary>
        /// tiff:Model (ProperName) - Legacy: EXIF:Model
        /// </summary>
        public static string TiffModel
        {
            get { return "tiff:Model"; }
        }

        /// <summary>
        /// tiff:Software (AgentName) - Legacy: EXIF:Software
        /// </summary>
        public static string TiffSoftware
        {
            get { return "tiff:Software"; }
        }

        /// <summary>
        /// tiff:Artist (ProperName) - Legacy: EXIF:Artist
        /// </summary>
        public static string TiffArtist
        {
            get { return "tiff:Artist"; }
        }

        /// <summary>
        /// tiff:Copyright (Lang Alt) - Legacy: EXIF:Copyright
        /// </summary>
        public static string TiffCopyright
        {
            get { return "tiff:Copyright"; }
        }


        #endregion

        #region EXIF - http://partners.adobe.com/public/developer/en/xmp/sdk/XMPspecification.pdf



        /// <summary>
        /// exif:ExifVersion (Text) - Legacy: EXIF:ExifVersion
        /// </summary>
        public static string ExifExifVersion
        {
            // The names from here on use the lower-case "exif" prefix, and their local names
            // follow EXIF tag casing.
            get { return "exif:ExifVersion"; }
        }

        /// <summary>
        /// exif:FlashpixVersion (Text) - Legacy: EXIF:FlashpixVersion
        /// </summary>
        public static string ExifFlashpixVersion
        {
            get { return "exif:FlashpixVersion"; }
        }

        /// <summary>
        /// The value is the EXIF color space of the image, stored under the "exif" prefix.
        /// </summary>
        public static string ExifColorSpace
        {
            get { return "exif:ColorSpace"; }
        }

        /// <summary>
        /// The value describes the order of the pixel components.
        /// </summary>
        public static string ExifComponentsConfiguration
        {
            get { return "exif:ComponentsConfiguration"; }
        }

        /// <summary>
        /// The value is the compressed bits per pixel.
        /// </summary>
        public static string ExifCompressedBitsPerPixel
        {
            get { return "exif:CompressedBitsPerPixel"; }
        }

        /// <summary>
        /// The value is the width in pixels. It is separate from tiff:ImageWidth and is stored
        /// under its own name.
        /// </summary>
        public static string ExifPixelXDimension
        {
            get { return "exif:PixelXDimension"; }
        }

        /// <summary>
        /// The value is the height in pixels. It is separate from tiff:ImageLength and is stored
        /// under its own name.
        /// </summary>
        public static string ExifPixelYDimension
        {
            get { return "exif:PixelYDimension"; }
        }

        /// <summary>
        /// exif:UserComment (Lang Alt) - Legacy: EXIF:UserComment
        /// </summary>
        public static string ExifUserComment
        {
            get { return "exif:UserComment"; }
        }

        /// <summary>
        /// exif:RelatedSoundFile (Text) - Legacy: EXIF:RelatedSoundFile
        /// </summary>
        public static string ExifRelatedSoundFile
        {
            get { return "exif:RelatedSoundFile"; }
        }

        /// <summary>
        /// exif:DateTimeOriginal (Date) - Legacy: EXIF:DateTimeOriginal
        /// </summary>
        public static string ExifDateTimeOriginal
        {
            get { return "exif:DateTimeOriginal"; }
        }

        /// <summary>
        /// exif:DateTimeDigitized (Date) - Legacy: EXIF:DateTimeDigitized
        /// </summary>
        public static string ExifDateTimeDigitized
        {
            get { return "exif:DateTimeDigitized"; }
        }

        /// <summary>
        /// exif:ExposureTime (Rational) - Legacy: EXIF:ExposureTime
        /// </summary>
        public static string ExifExposureTime
        {
            get { return "exif:ExposureTime"; }
        }

        /// <summary>
        ///  exif:FNumber (Rational) - Legacy: EXIF:FNumber
        /// </summary>
        public static string ExifFNumber
        {
            get { return "exif:FNumber"; }
        }

        /// <summary>
        /// exif:ExposureProgram (Integer) - Legacy: EXIF:ExposureProgram
        /// </summary>
        public static string ExifExposureProgram
        {
            get { return "exif:ExposureProgram"; }
        }

        /// <summary>
        /// exif:SpectralSensitivity (Text) - Legacy: EXIF:SpectralSensitivity
        /// </summary>
        public static string ExifSpectralSensitivity
        {
            get { return "exif:SpectralSensitivity"; }
        }

        /// <summary>
        /// The local name ends in "Ratings", in the plural, and must be written exactly so.
        /// </summary>
        public static string ExifISOSpeedRatings
        {
            get { return "exif:ISOSpeedRatings"; }
        }

        /// <summary>
        /// exif:OECF (Not supported) - Legacy: EXIF:OECF
        /// </summary>
        public static string ExifOECF
        {
            // The summary marks this name as not supported; it is still returned so that callers
            // can refer to it.
            get { return "exif:OECF"; }
        }

        /// <summary>
        /// exif:ShutterSpeedValue (Rational) - Legacy: EXIF:ShutterSpeedValue
        /// </summary>
        public static string ExifShutterSpeedValue
        {
            get { return "exif:ShutterSpeedValue"; }
        }

        /// <summary>
        /// exif:ApertureValue (Rational) - Legacy: EXIF:ApertureValue
        /// </summary>
        public static string ExifApertureValue
        {
            get { return "exif:ApertureValue"; }
        }

        /// <summary>
        /// exif:BrightnessValue (Rational) - Legacy: EXIF:BrightnessValue
        /// </summary>
        public static string ExifBrightnessValue
        {
            get { return "exif:BrightnessValue"; }
        }

        /// <summary>
        /// exif:ExposureBiasValue (Rational) - Legacy: EXIF:ExposureBiasValue
        /// </summary>
        public static string ExifExposureBiasValue
        {
            get { return "exif:ExposureBiasValue"; }
        }

        /// <summary>
        /// exif:MaxApertureValue (Rational) - Legacy: EXIF:MaxApertureValue
        /// </summary>
        public static string ExifMaxApertureValue
        {
            get { return "exif:MaxApertureValue"; }
        }

        /// <summary>
        /// exif:SubjectDistance (Rational) - Legacy: EXIF:SubjectDistance
        /// </summary>
        public static string ExifSubjectDistance
        {
            get { return "exif:SubjectDistance"; }
        }

        /// <summary>
        /// The value is the metering mode of the exposure.
        /// </summary>
        public static string ExifMeteringMode
        {
            get { return "exif:MeteringMode"; }
        }

        /// <summary>
        /// The value is the light source recorded for the shot.
        /// </summary>
        public static string ExifLightSource
        {
            get { return "exif:LightSource"; }
        }

        /// <summary>
        /// The value is the flash state recorded for the shot.
        /// </summary>
        public static string ExifFlash
        {
            get { return "exif:Flash"; }
        }

        /// <summary>
        /// exif:FocalLength (Rational) - Legacy: EXIF:FocalLength
        /// </summary>
        public static string ExifFocalLength
        {
            get { return "exif:FocalLength"; }
        }

        /// <summary>
        /// exif:SubjectArea (seq Integer) - Legacy: EXIF:SubjectArea
        /// </summary>
        public static string ExifSubjectArea
        {
            get { return "exif:SubjectArea"; }
        }

        /// <summary>
        /// exif:FlashEnergy (Rational) - Legacy: EXIF:FlashEnergy
        /// </summary>
        public static string ExifFlashEnergy
        {
            get { return "exif:FlashEnergy"; }
        }

        /// <summary>
        /// exif:SpatialFrequencyResponse (Not supported) - Legacy: EXIF:SpatialFrequencyResponse
        /// </summary>
        public static string ExifSpatialFrequencyResponse
        {
            get { return "exif:SpatialFrequencyResponse"; }
        }

        /// <summary>
        /// The value is the horizontal focal-plane resolution. Its unit is given by
        /// ExifFocalPlaneResolutionUnit.
        /// </summary>
        public static string ExifFocalPlaneXResolution
        {
            get { return "exif:FocalPlaneXResolution"; }
        }

        /// <summary>
        /// The value is the vertical focal-plane resolution. Its unit is given by
        /// ExifFocalPlaneResolutionUnit.
        /// </summary>
        public static string ExifFocalPlaneYResolution
        {
            get { return "exif:FocalPlaneYResolution"; }
        }

        /// <summary>
        /// The value is the unit for the two focal-plane resolution names above.
        /// </summary>
        public static string ExifFocalPlaneResolutionUnit
        {
            get { return "exif:FocalPlaneResolutionUnit"; }
        }

        /// <summary>
        /// exif:SubjectLocation (seq Integer) - Legacy: EXIF:SubjectLocation
        /// </summary>
        public static string ExifSubjectLocation
        {
            get { return "exif:SubjectLocation"; }
        }

        /// <summary>
        /// exif:ExposureIndex (Rational) - Legacy: EXIF:ExposureIndex
        /// </summary>
        public static string ExifExposureIndex
        {
            get { return "exif:ExposureIndex"; }
        }

        /// <summary>
        /// The value is the sensing method of the image sensor.
        /// </summary>
        public static string ExifSensingMethod
        {
            get { return "exif:SensingMethod"; }
        }

        /// <summary>
        /// The value is the file source.
        /// </summary>
        public static string ExifFileSource
        {
            get { return "exif:FileSource"; }
        }

        /// <summary>
        /// The value is the scene type.
        /// </summary>
        public static string ExifSceneType
        {
            get { return "exif:SceneType"; }
        }

        /// <summary>
        /// exif:CFAPattern (Not supported) - Legacy: EXIF:CFAPattern
        /// </summary>
        public static string ExifCFAPattern
        {
            get { return "exif:CFAPattern"; }
        }

        /// <summary>
        /// The value is the custom rendering state.
        /// </summary>
        public static string ExifCustomRendered
        {
            get { return "exif:CustomRendered"; }
        }

        /// <summary>
        /// The value is the exposure mode.
        /// </summary>
        public static string ExifExposureMode
        {
            get { return "exif:ExposureMode"; }
        }

        /// <summary>
        /// The name is "exif:WhiteBalance". It differs from CrsWhiteBalance in prefix, and the two
        /// are separate properties.
        /// </summary>
        public static string ExifWhiteBalance
        {
            get { return "exif:WhiteBalance"; }
        }

        /// <summary>
        /// exif:DigitalZoomRatio (Rational) - Legacy: EXIF:DigitalZoomRatio
        /// </summary>
        public static string ExifDigitalZoomRatio
        {
            get { return "exif:DigitalZoomRatio"; }
        }

        /// <summary>
        /// The local name contains "35mm" in lower case, between "In" and "Film".
        /// </summary>
        public static string ExifFocalLengthIn35mmFilm
        {
            get { return "exif:FocalLengthIn35mmFilm"; }
        }

        /// <summary>
        /// The value is the scene capture type.
        /// </summary>
        public static string ExifSceneCaptureType
        {
            get { return "exif:SceneCaptureType"; }
        }

        /// <summary>
        /// The value is the gain control setting.
        /// </summary>
        public static string ExifGainControl
        {
            get { return "exif:GainControl"; }
        }

        /// <summary>
        /// The name is "exif:Contrast". It is distinct from the camera-raw adjustment named by
        /// CrsContrast.
        /// </summary>
        public static string ExifContrast
        {
            get { return "exif:Contrast"; }
        }

        /// <summary>
        /// The name is "exif:Saturation". It is distinct from CrsSaturation.
        /// </summary>
        public static string ExifSaturation
        {
            get { return "exif:Saturation"; }
        }

        /// <summary>
        /// The name is "exif:Sharpness". It is distinct from CrsSharpness.
        /// </summary>
        public static string ExifSharpness
        {
            get { return "exif:Sharpness"; }
        }

        /// <summary>
        /// The value is the device settings description.
        /// </summary>
        public static string ExifDeviceSettingDescription
        {
            get { return "exif:DeviceSettingDescription"; }
        }

        /// <summary>
        /// The value is the subject distance range.
        /// </summary>
        public static string ExifSubjectDistanceRange
        {
            get { return "exif:SubjectDistanceRange"; }
        }

        /// <summary>
        /// exif:ImageUniqueID (Text) - Legacy: EXIF:ImageUniqueID
        /// </summary>
        public static string ExifImageUniqueID
        {
            get { return "exif:ImageUniqueID"; }
        }

        /// <summary>
        /// exif:GPSVersionID (Text) - Legacy: EXIF:GPSVersionID
        /// </summary>
        public static string ExifGpsVersionID
        {
            // GPS names also use the "exif" prefix and are distinguished only by the "GPS" start
            // of the local name. That part is upper case in the value, while the property name
            // uses "Gps".
            get { return "exif:GPSVersionID"; }
        }

        /// <summary>
        /// exif:GPSLatitude (Text) - Legacy: EXIF:GPSLatitude
        /// </summary>
        public static string ExifGpsLatitude
        {
            // The summary lists the type as Text, so the latitude is stored as a string, not as a
            // rational sequence.
            get { return "exif:GPSLatitude"; }
        }

        /// <summary>
        /// exif:GPSLongitude (Text) - Legacy: EXIF:GPSLongitude
        /// </summary>
        public static string ExifGpsLongitude
        {
            get { return "exif:GPSLongitude"; }
        }

        /// <summary>
        /// exif:GPSAltitudeRef (Integer) - Legacy: EXIF:GPSAltitudeRef
        /// </summary>
        public static string ExifGpsAltitudeRef
        {
            // This is an integer reference that qualifies ExifGpsAltitude, so the two names should
            // be written together.
            get { return "exif:GPSAltitudeRef"; }
        }

        /// <summary>
        /// exif:GPSAltitude (Rational) - Legacy: EXIF:GPSAltitude
        /// </summary>
        public static string ExifGpsAltitude
        {
            get { return "exif:GPSAltitude"; }
        }

        /// <summary>
        /// exif:GPSTimeStamp (Date) - Legacy: EXIF:GPSTimeStamp
        /// </summary>
        public static string ExifGpsTimeStamp
        {
            get { return "exif:GPSTimeStamp"; }
        }

        /// <summary>
        /// exif:GPSSatellites (Text) - Legacy: EXIF:GPSSatellites
        /// </summary>
        public static string ExifGpsSatellites
        {
            get { return "exif:GPSSatellites"; }
        }

        /// <summary>
        /// exif:GPSStatus (Text) - Legacy: EXIF:GPSStatus
        /// </summary>
        public static string ExifGpsStatus
        {
            get { return "exif:GPSStatus"; }
        }

        /// <summary>
        /// exif:GPSMeasureMode (Text) - Legacy: EXIF:GPSMeasureMode
        /// </summary>
        public static string ExifGpsMeasureMode
        {
            get { return "exif:GPSMeasureMode"; }
        }

        /// <summary>
        /// exif:GPSDOP (Rational) - Legacy: EXIF:GPSDOP
        /// </summary>
        public static string ExifGpsDOP
        {
            get { return "exif:GPSDOP"; }
        }

        /// <summary>
        /// exif:GPSSpeedRef (Text) - Legacy: EXIF:GPSSpeedRef
        /// </summary>
        public static string ExifGpsSpeedRef
        {
            // This is a text reference that gives the unit for ExifGpsSpeed.
            get { return "exif:GPSSpeedRef"; }
        }

        /// <summary>
        /// exif:GPSSpeed (Rational) - Legacy: EXIF:GPSSpeed
        /// </summary>
        public static string ExifGpsSpeed
        {
            get { return "exif:GPSSpeed"; }
        }

        /// <summary>
        /// exif:GPSTrackRef (Text) - Legacy: EXIF:GPSTrackRef
        /// </summary>
        public static string ExifGpsTrackRef
        {
            // This is a text reference that qualifies ExifGpsTrack.
            get { return "exif:GPSTrackRef"; }
        }

        /// <summary>
        /// exif:GPSTrack (Rational) - Legacy: EXIF:GPSTrack
        /// </summary>
        public static string ExifGpsTrack
        {
            get { return "exif:GPSTrack"; }
        }

        /// <summary>
        /// exif:GPSImgDirectionRef (Text) - Legacy: EXIF:GPSImgDirectionRef
        /// </summary>
        public static string ExifGpsImgDirectionRef
        {
            // This is a text reference that qualifies ExifGpsImgDirection.
            get { return "exif:GPSImgDirectionRef"; }
        }

        /// <summary>
        /// exif:GPSImgDirection (Rational) - Legacy: EXIF:GPSImgDirection
        /// </summary>
        public static string ExifGpsImgDirection
        {
            get { return "exif:GPSImgDirection"; }
        }

        /// <summary>
        /// exif:GPSMapDatum (Text) - Legacy: EXIF:GPSMapDatum
        /// </summary>
        public static string ExifGpsMapDatum
        {
            get { return "exif:GPSMapDatum"; }
        }

        /// <summary>
        /// exif:GPSDestLatitude (Text) - Legacy: EXIF:GPSDestLatitude
        /// </summary>
        public static string ExifGpsDestLatitude
        {
            get { return "exif:GPSDestLatitude"; }
        }

        /// <summary>
        /// exif:GPSDestLongitude (Text) - Legacy: EXIF:GPSDestLongitude
        /// </summary>
        public static string ExifGpsDestLongitude
        {
            get { return "exif:GPSDestLongitude"; }
        }

        /// <summary>
        /// exif:GPSDestBearingRef (Text) - Legacy: EXIF:GPSDestBearingRef
        /// </summary>
        public static string ExifGpsDestBearingRef
        {
            // This is a text reference that qualifies ExifGpsDestBearing.
            get { return "exif:GPSDestBearingRef"; }
        }

        /// <summary>
        /// exif:GPSDestBearing (Rational) - Legacy: EXIF:GPSDestBearing
        /// </summary>
        public static string ExifGpsDestBearing
        {
            get { return "exif:GPSDestBearing"; }
        }

        /// <summary>
        /// exif:GPSDestDistanceRef (Text) - Legacy: EXIF:GPSDestDistanceRef
        /// </summary>
        public static string ExifGpsDestDistanceRef
        {
            // This is a text reference that qualifies ExifGpsDestDistance.
            get { return "exif:GPSDestDistanceRef"; }
        }

        /// <summary>
        /// exif:GPSDestDistance (Rational) - Legacy: EXIF:GPSDestDistance
        /// </summary>
        public static string ExifGpsDestDistance
        {
            get { return "exif:GPSDestDistance"; }
        }

        /// <summary>
        /// The value is the GPS processing method.
        /// </summary>
        public static string ExifGpsProcessingMethod
        {
            get { return "exif:GPSProcessingMethod"; }
        }

        /// <summary>
        /// The value is the GPS area information.
        /// </summary>
        public static string ExifGpsAreaInformation
        {
            get { return "exif:GPSAreaInformation"; }
        }

        /// <summary>
        /// The value is the GPS differential indicator.
        /// </summary>
        public static string ExifGpsDifferential
        {
            get { return "exif:GPSDifferential"; }
        }

        #endregion


        #region Auxiliary Schema

        /// <summary>
        /// aux:Lens - Legacy: Exif:AFNikon:LensIDNumber->Lens;Exif:Lens->Lens;Exif:AFMinolta:LensID->Lens;Exif:LensID->Lens;Exif:AFCanon:LensType->Lens;Exif:Lens->Lens;
        /// The type of lens. Values are automatically detected from the camera; do not set them manually.
        /// </summary>
        public static string AuxLens
        {
            // The summary says values come from the camera and should not be set manually; the
            // name itself is returned like any other.
            get { return "aux:Lens"; }
        }

        /// <summary>
        /// aux:SerialNumber - Legacy: Exif:AFNikon:LensIDNumber->SerialNumber;Exif:AFMinolta:LensID->SerialNumber;Exif:AFCanon:LensType->SerialNumber;
        /// The serial number of the camera lens.
        /// </summary>
        public static string AuxSerialNumber
        {
            // The summary describes this as the serial number of the lens.
            get { return "aux:SerialNumber"; }
        }

        #endregion
    }
}
