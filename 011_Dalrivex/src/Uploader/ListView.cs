/*
 * Holds the uploader's list view settings as plain properties: display texts, integer sizes, a
 * view mode and two feature switches. Each property carries a ClientMethod attribute that pairs it
 * with a camelCase name and a ClientMethodTypes kind. Each property also has either a DefaultValue
 * matching its field initializer or a LocDefaultValue key. That key, prefixed with a language code
 * and an underscore, names an entry in LocalizationHelper's table. The setters do no checking, so
 * any value, including null text or a negative size, is stored as given.
 */
using System.ComponentModel;

namespace Dalrivex.Uploader
{
	[TypeConverter(typeof(Dalrivex.Uploader.Design.EmptyStringExpandableObjectConverter))]
	public class ListView
	{
		/// <summary>
		/// The text fields have no initializer and stay null until assigned; their default wording
		/// is named only by the LocDefaultValue key on each property.
		/// </summary>
		private string _RemoveIconToolTip;
		private string _RotateIconToolTip;
		private string _ItemToolTip;
		private string _ImageToolTip;
		private string _DescriptionIconToolTip;

		/// <summary>
		/// These initializers must equal the DefaultValue attributes below. DefaultValue only tells
		/// designers and serializers what the default is and does not set the field, so a mismatch
		/// would make a fresh instance look changed.
		/// </summary>
		private int _IconSize = 20;
		private int _TilePreviewSize = 100;
		private int _ThumbnailPreviewSize = 115;
		private int _TileItemWidth = 315;
		private int _IconItemWidth = 210;
		private string _AddFilesButton;
		private ListViewMode _View;
		private bool _EnableImageRotation = true;
		private bool _EnableDescription = true;

		/// <summary>
		/// Internal, so code outside the assembly cannot create an instance and reaches one only
		/// through an existing object.
		/// </summary>
		internal ListView()
		{
		}

		[NotifyParentProperty(true)]
		[Browsable(true)]
		[LocDefaultValue("listView_removeIconToolTip")]
		[ClientMethod("removeIconToolTip", ClientMethodTypes.JsString)]
		public string RemoveIconToolTip
		{
			get { return _RemoveIconToolTip; }
			set { _RemoveIconToolTip = value; }
		}

		[NotifyParentProperty(true)]
		[Browsable(true)]
		[LocDefaultValue("listView_rotateIconToolTip")]
		[ClientMethod("rotateIconToolTip", ClientMethodTypes.JsString)]
		public string RotateIconToolTip
		{
			get { return _RotateIconToolTip; }
			set { _RotateIconToolTip = value; }
		}

		/// <summary>
		/// The English and Russian default texts for this key use placeholders {0} to {2}; those
		/// for ImageToolTip also use {3}.
		/// </summary>
		[NotifyParentProperty(true)]
		[Browsable(true)]
		[LocDefaultValue("listView_itemToolTip")]
		[ClientMethod("itemToolTip", ClientMethodTypes.JsString)]
		public string ItemToolTip
		{
			get { return _ItemToolTip; }
			set { _ItemToolTip = value; }
		}

		[NotifyParentProperty(true)]
		[Browsable(true)]
		[LocDefaultValue("listView_imageToolTip")]
		[ClientMethod("imageToolTip", ClientMethodTypes.JsString)]
		public string ImageToolTip
		{
			get { return _ImageToolTip; }
			set { _ImageToolTip = value; }
		}

		[NotifyParentProperty(true)]
		[Browsable(true)]
		[LocDefaultValue("listView_descriptionIconToolTip")]
		[ClientMethod("descriptionIconToolTip", ClientMethodTypes.JsString)]
		public string DescriptionIconToolTip
		{
			get { return _DescriptionIconToolTip; }
			set { _DescriptionIconToolTip = value; }
		}

		[NotifyParentProperty(true)]
		[Browsable(true)]
		[DefaultValue(20)]
		[ClientMethod("iconSize", ClientMethodTypes.JsNumber)]
		public int IconSize
		{
			get { return _IconSize; }
			set { _IconSize = value; }
		}

		[NotifyParentProperty(true)]
		[Browsable(true)]
		[DefaultValue(100)]
		[ClientMethod("tilePreviewSize", ClientMethodTypes.JsNumber)]
		public int TilePreviewSize
		{
			get { return _TilePreviewSize; }
			set { _TilePreviewSize = value; }
		}

		[NotifyParentProperty(true)]
		[Browsable(true)]
		[DefaultValue(115)]
		[ClientMethod("thumbnailPreviewSize", ClientMethodTypes.JsNumber)]
		public int ThumbnailPreviewSize
		{
			get { return _ThumbnailPreviewSize; }
			set { _ThumbnailPreviewSize = value; }
		}

		[NotifyParentProperty(true)]
		[Browsable(true)]
		[DefaultValue(315)]
		[ClientMethod("tileItemWidth", ClientMethodTypes.JsNumber)]
		public int TileItemWidth
		{
			get { return _TileItemWidth; }
			set { _TileItemWidth = value; }
		}

		[NotifyParentProperty(true)]
		[Browsable(true)]
		[DefaultValue(210)]
		[ClientMethod("iconItemWidth", ClientMethodTypes.JsNumber)]
		public int IconItemWidth
		{
			get { return _IconItemWidth; }
			set { _IconItemWidth = value; }
		}

		[NotifyParentProperty(true)]
		[Browsable(true)]
		[LocDefaultValue("listView_addFilesButton")]
		[ClientMethod("addFilesButton", ClientMethodTypes.JsString)]
		public string AddFilesButton
		{
			get { return _AddFilesButton; }
			set { _AddFilesButton = value; }
		}

		/// <summary>
		/// Tagged JsString rather than JsNumber, unlike the integer settings, even though the value
		/// is an enum.
		/// </summary>
		[NotifyParentProperty(true)]
		[Browsable(true)]
		[DefaultValue(ListViewMode.Tiles)]
		[ClientMethod("view", ClientMethodTypes.JsString)]
		public ListViewMode View
		{
			get { return _View; }
			set { _View = value; }
		}

		[NotifyParentProperty(true)]
		[Browsable(true)]
		[DefaultValue(true)]
		[ClientMethod("enableImageRotation", ClientMethodTypes.JsBool)]
		public bool EnableImageRotation
		{
			get { return _EnableImageRotation; }
			set { _EnableImageRotation = value; }
		}

		[NotifyParentProperty(true)]
		[Browsable(true)]
		[DefaultValue(true)]
		[ClientMethod("enableDescription", ClientMethodTypes.JsBool)]
		public bool EnableDescription
		{
			get { return _EnableDescription; }
			set { _EnableDescription = value; }
		}
	}
}
