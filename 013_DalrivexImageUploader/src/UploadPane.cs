using System.ComponentModel;
using System.Web.UI;
using System.Resources;
using Dalrivex.ImageUploader.Design;
using System.Web.UI.WebControls;

namespace Dalrivex.ImageUploader
{
	/// <summary>
	/// Expands in the property grid but shows an empty summary string. Inner-property parsing lets
	/// the page markup set these values as child elements.
	/// </summary>
	[
	TypeConverter(typeof(EmptyStringExpandableObjectConverter)),
	ParseChildren(true),
	PersistChildren(false),
	]
	public class UploadPane
	{
		#region // Private Members
		/// <summary>
		/// Both image formats are created here and exposed read-only, so markup and designer edit
		/// these instances instead of replacing them.
		/// </summary>
		private BackgroundImageFormat _DropFilesHereImageFormat = new BackgroundImageFormat();
		private BackgroundImageFormat _DropFilesHereMacImageFormat = new BackgroundImageFormat();
		private string _DropFilesHereMacText;
		private string _DropFilesHereText;
		private int _PreviewSize = 96;
		private PaneSortMode _SortMode = PaneSortMode.Unsorted;
		private int _TileHeight = 66;
		private int _TilePreviewSize = 48;
		/// <summary>
		/// [FileName], [FileType] and [FileSize] are placeholders in the template. The DefaultValue
		/// on TileTemplate must stay equal to this concatenation, or the designer will persist the
		/// default as if it had been changed.
		/// </summary>
		private string _TileTemplate =
			"<p>[FileName]</p>" + "<p style=\"color: #555555\">[FileType] [FileSize]</p>";

		private int _TileWidth = 210;
		private PaneViewMode _ViewMode;
		#endregion

		/// <summary>
		/// Only this assembly constructs panes. Pages reach one through the owning control.
		/// </summary>
		internal UploadPane() { }

		/// <summary>
		/// ClientMethod gives the client-side name and value type used for this property in
		/// generated script.
		/// </summary>
		[NotifyParentProperty(true), PersistenceMode(PersistenceMode.InnerProperty), ClientMethod("dropFilesHereImageFormat", ClientMethodTypes.JsString), Browsable(true)]
		public BackgroundImageFormat DropFilesHereImageFormat
		{
			get { return _DropFilesHereImageFormat; }
		}

		[NotifyParentProperty(true), PersistenceMode(PersistenceMode.InnerProperty), ClientMethod("dropFilesHereMacImageFormat", ClientMethodTypes.JsString), Browsable(true)]
		public BackgroundImageFormat DropFilesHereMacImageFormat
		{
			get { return _DropFilesHereMacImageFormat; }
		}

		/// <summary>
		/// The default text comes from localized resources, so it follows the control's language
		/// rather than a fixed literal.
		/// </summary>
		[
		LocDefaultValue("uploadPane_dropFilesHereMacText"),
		NotifyParentProperty(true), ClientMethod("dropFilesHereMacText", ClientMethodTypes.JsString),
		Browsable(true),
		]
		public string DropFilesHereMacText
		{
			get { return _DropFilesHereMacText; }
			set { _DropFilesHereMacText = value; }
		}

		[
		LocDefaultValue("uploadPane_dropFilesHereText"),
		NotifyParentProperty(true), ClientMethod("dropFilesHereText", ClientMethodTypes.JsString),
		Browsable(true),
		]
		public string DropFilesHereText
		{
			get { return _DropFilesHereText; }
			set { _DropFilesHereText = value; }
		}

		/// <summary>
		/// Each DefaultValue here must match the field initializer. Otherwise designer
		/// serialization writes or drops values wrongly.
		/// </summary>
		[
		NotifyParentProperty(true), ClientMethod("previewSize", ClientMethodTypes.JsNumber),
		Browsable(true),
		DefaultValue(96)
		]
		public int PreviewSize
		{
			get { return _PreviewSize; }
			set { _PreviewSize = value; }
		}

		[
		NotifyParentProperty(true), ClientMethod("sortMode", ClientMethodTypes.JsString),
		Browsable(true),
		DefaultValue(PaneSortMode.Unsorted)
		]
		public PaneSortMode SortMode
		{
			get { return _SortMode; }
			set { _SortMode = value; }
		}

		[
		NotifyParentProperty(true), ClientMethod("tileHeight", ClientMethodTypes.JsNumber),
		Browsable(true),
		DefaultValue(66)
		]
		public int TileHeight
		{
			get { return _TileHeight; }
			set { _TileHeight = value; }
		}

		[
		NotifyParentProperty(true), ClientMethod("tilePreviewSize", ClientMethodTypes.JsNumber),
		Browsable(true),
		DefaultValue(48)
		]
		public int TilePreviewSize
		{
			get { return _TilePreviewSize; }
			set { _TilePreviewSize = value; }
		}

		[
		NotifyParentProperty(true), ClientMethod("tileTemplate", ClientMethodTypes.JsString),
		Browsable(true),
		DefaultValue("<p>[FileName]</p><p style=\"color: #555555\">[FileType] [FileSize]</p>")
		]
		public string TileTemplate
		{
			get { return _TileTemplate; }
			set { _TileTemplate = value; }
		}

		[
		NotifyParentProperty(true), ClientMethod("tileWidth", ClientMethodTypes.JsNumber),
		Browsable(true),
		DefaultValue(210)
		]
		public int TileWidth
		{
			get { return _TileWidth; }
			set { _TileWidth = value; }
		}

		[
		NotifyParentProperty(true), ClientMethod("viewMode", ClientMethodTypes.JsString),
		Browsable(true),
		DefaultValue(PaneViewMode.Thumbnails)
		]
		public PaneViewMode ViewMode
		{
			get { return _ViewMode; }
			set { _ViewMode = value; }
		}
	}

	/// <summary>
	/// Upload behaviour settings, grouped as one expandable property with an empty summary string.
	/// </summary>
	[TypeConverter(typeof(EmptyStringExpandableObjectConverter))]
	public sealed class UploadSettings
	{
		#region // Private members

		/// <summary>
		/// Every initializer below is mirrored by a DefaultValue attribute. Change both together.
		/// </summary>
		private string _ActionUrl = ".";
		private int _AutoRecoveryMaxAttemptCount = 1;
		private int _AutoRecoveryTimeout = 5000;
		private string _Charset = "UTF-8";
		private int _ChunkSize;
		private int _ConnectionTimeout;
		private bool _EnableHeadRequest = true;
		private bool _EnableInstantUpload;
		private int _FilesPerPackage;
		private int _MaxConnectionCount = 1;
		private ProgressBytesMode _ProgressBytesMode;
		private string _RedirectUrl = "";
		private bool _UploadConverterOutputSeparately;

		#endregion

		/// <summary>
		/// Only this assembly constructs the settings.
		/// </summary>
		internal UploadSettings() { }

		[
		NotifyParentProperty(true), ClientMethod("actionUrl", ClientMethodTypes.JsString), UrlProperty,
		Browsable(true),
		DefaultValue(".")
		]
		public string ActionUrl
		{
			get { return _ActionUrl; }
			set { _ActionUrl = value; }
		}

		[
		NotifyParentProperty(true), ClientMethod("autoRecoveryMaxAttemptCount", ClientMethodTypes.JsNumber),
		Browsable(true),
		DefaultValue(1)
		]
		public int AutoRecoveryMaxAttemptCount
		{
			get { return _AutoRecoveryMaxAttemptCount; }
			set { _AutoRecoveryMaxAttemptCount = value; }
		}

		[
		NotifyParentProperty(true), ClientMethod("autoRecoveryTimeout", ClientMethodTypes.JsNumber),
		Browsable(true),
		DefaultValue(5000)
		]
		public int AutoRecoveryTimeout
		{
			get { return _AutoRecoveryTimeout; }
			set { _AutoRecoveryTimeout = value; }
		}

		[
		NotifyParentProperty(true), ClientMethod("charset", ClientMethodTypes.JsString),
		Browsable(true),
		DefaultValue("UTF-8")
		]
		public string Charset
		{
			get { return _Charset; }
			set { _Charset = value; }
		}

		[
		NotifyParentProperty(true), ClientMethod("chunkSize", ClientMethodTypes.JsNumber),
		Browsable(true),
		DefaultValue(0)
		]
		public int ChunkSize
		{
			get { return _ChunkSize; }
			set { _ChunkSize = value; }
		}

		[
		NotifyParentProperty(true), ClientMethod("connectionTimeout", ClientMethodTypes.JsNumber),
		Browsable(true),
		DefaultValue(0)
		]
		public int ConnectionTimeout
		{
			get { return _ConnectionTimeout; }
			set { _ConnectionTimeout = value; }
		}

		[
		NotifyParentProperty(true), ClientMethod("enableHeadRequest", ClientMethodTypes.JsBool),
		Browsable(true),
		DefaultValue(true)
		]
		public bool EnableHeadRequest
		{
			get { return _EnableHeadRequest; }
			set { _EnableHeadRequest = value; }
		}

		[
		NotifyParentProperty(true), ClientMethod("enableInstantUpload", ClientMethodTypes.JsBool),
		Browsable(true),
		DefaultValue(false)
		]
		public bool EnableInstantUpload
		{
			get { return _EnableInstantUpload; }
			set { _EnableInstantUpload = value; }
		}

		[
		NotifyParentProperty(true), ClientMethod("filesPerPackage", ClientMethodTypes.JsNumber),
		Browsable(true),
		DefaultValue(0)
		]
		public int FilesPerPackage
		{
			get { return _FilesPerPackage; }
			set { _FilesPerPackage = value; }
		}

		[
		NotifyParentProperty(true), ClientMethod("maxConnectionCount", ClientMethodTypes.JsNumber),
		Browsable(true),
		DefaultValue(1)
		]
		public int MaxConnectionCount
		{
			get { return _MaxConnectionCount; }
			set { _MaxConnectionCount = value; }
		}

		[
		NotifyParentProperty(true), ClientMethod("progressBytesMode", ClientMethodTypes.JsString),
		Browsable(true),
		DefaultValue(ProgressBytesMode.ByPackageSize)
		]
		public ProgressBytesMode ProgressBytesMode
		{
			get { return _ProgressBytesMode; }
			set { _ProgressBytesMode = value; }
		}

		[
		NotifyParentProperty(true), ClientMethod("redirectUrl", ClientMethodTypes.JsString), UrlProperty,
		Browsable(true),
		DefaultValue("")
		]
		public string RedirectUrl
		{
			get { return _RedirectUrl; }
			set { _RedirectUrl = value; }
		}

		[
		NotifyParentProperty(true), ClientMethod("uploadConverterOutputSeparately", ClientMethodTypes.JsBool),
		Browsable(true),
		DefaultValue(false)
		]
		public bool UploadConverterOutputSeparately
		{
			get { return _UploadConverterOutputSeparately; }
			set { _UploadConverterOutputSeparately = value; }
		}
	}
}
