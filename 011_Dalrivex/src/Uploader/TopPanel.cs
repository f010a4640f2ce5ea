/*
 * Holds the texts of the uploader's top panel: a title, add and remove-all links, an 'or' label,
 * and the view selector with its label. Fields start null and take their default wording from
 * LocalizationHelper keys named by LocDefaultValue.
 */
using System.ComponentModel;

namespace Dalrivex.Uploader
{
	[TypeConverter(typeof(Dalrivex.Uploader.Design.EmptyStringExpandableObjectConverter))]
	public class TopPanel
	{
		private string _AddFilesLink;
		private string _RemoveAllFilesLink;
		private string _OrLabel;
		private string _ViewComboBox;
		private string _ViewComboBoxLabel;
		private string _TitleLabel;

		/// <summary>
		/// Internal constructor; outside code reaches an instance only through an existing object.
		/// </summary>
		internal TopPanel()
		{
		}

		[NotifyParentProperty(true)]
		[Browsable(true)]
		[LocDefaultValue("topPanel_addFilesLink")]
		[ClientMethod("addFilesLink", ClientMethodTypes.JsString)]
		public string AddFilesLink
		{
			get { return _AddFilesLink; }
			set { _AddFilesLink = value; }
		}

		[NotifyParentProperty(true)]
		[Browsable(true)]
		[LocDefaultValue("topPanel_removeAllFilesLink")]
		[ClientMethod("removeAllFilesLink", ClientMethodTypes.JsString)]
		public string RemoveAllFilesLink
		{
			get { return _RemoveAllFilesLink; }
			set { _RemoveAllFilesLink = value; }
		}

		[NotifyParentProperty(true)]
		[Browsable(true)]
		[LocDefaultValue("topPanel_orLabel")]
		[ClientMethod("orLabel", ClientMethodTypes.JsString)]
		public string OrLabel
		{
			get { return _OrLabel; }
			set { _OrLabel = value; }
		}

		/// <summary>
		/// Unlike the other texts, this one is tagged JsArray: its default values are array
		/// literals of three quoted labels, and a replacement is stored as given with no check that
		/// it parses.
		/// </summary>
		[NotifyParentProperty(true)]
		[Browsable(true)]
		[LocDefaultValue("topPanel_viewComboBox")]
		[ClientMethod("viewComboBox", ClientMethodTypes.JsArray)]
		public string ViewComboBox
		{
			get { return _ViewComboBox; }
			set { _ViewComboBox = value; }
		}

		[NotifyParentProperty(true)]
		[Browsable(true)]
		[LocDefaultValue("topPanel_viewComboBoxLabel")]
		[ClientMethod("viewComboBoxLabel", ClientMethodTypes.JsString)]
		public string ViewComboBoxLabel
		{
			get { return _ViewComboBoxLabel; }
			set { _ViewComboBoxLabel = value; }
		}

		[NotifyParentProperty(true)]
		[Browsable(true)]
		[LocDefaultValue("topPanel_titleLabel")]
		[ClientMethod("titleLabel", ClientMethodTypes.JsString)]
		public string TitleLabel
		{
			get { return _TitleLabel; }
			set { _TitleLabel = value; }
		}
	}
}
