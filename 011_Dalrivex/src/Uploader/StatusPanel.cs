/*
 * Holds the texts of the uploader's status panel: the send and stop button captions and the
 * progress and state labels. Each field starts null. Each property names its default wording
 * through a LocDefaultValue key found in LocalizationHelper's table once prefixed with a language
 * code, and each is tagged JsString through ClientMethod.
 */
using System.ComponentModel;

namespace Dalrivex.Uploader
{
	[TypeConverter(typeof(Dalrivex.Uploader.Design.EmptyStringExpandableObjectConverter))]
	public class StatusPanel
	{
		private string _SendButtonText;
		private string _StopButtonText;
		private string _FilesPreparedLabel;
		private string _FilesUploadedLabel;
		private string _DataUploadedLabel;
		private string _PreparingLabel;
		private string _SendingLabel;
		private string _TotalFilesLabel;

		/// <summary>
		/// Internal, so only this assembly constructs it.
		/// </summary>
		internal StatusPanel()
		{
		}

		/// <summary>
		/// The property is SendButtonText, but both the client name and the key drop 'Text' and say
		/// sendButton; StopButtonText does the same.
		/// </summary>
		[NotifyParentProperty(true)]
		[Browsable(true)]
		[LocDefaultValue("statusPanel_sendButton")]
		[ClientMethod("sendButton", ClientMethodTypes.JsString)]
		public string SendButtonText
		{
			get { return _SendButtonText; }
			set { _SendButtonText = value; }
		}

		[NotifyParentProperty(true)]
		[Browsable(true)]
		[LocDefaultValue("statusPanel_stopButton")]
		[ClientMethod("stopButton", ClientMethodTypes.JsString)]
		public string StopButtonText
		{
			get { return _StopButtonText; }
			set { _StopButtonText = value; }
		}

		[NotifyParentProperty(true)]
		[Browsable(true)]
		[LocDefaultValue("statusPanel_filesPreparedLabel")]
		[ClientMethod("filesPreparedLabel", ClientMethodTypes.JsString)]
		public string FilesPreparedLabel
		{
			get { return _FilesPreparedLabel; }
			set { _FilesPreparedLabel = value; }
		}

		[NotifyParentProperty(true)]
		[Browsable(true)]
		[LocDefaultValue("statusPanel_filesUploadedLabel")]
		[ClientMethod("filesUploadedLabel", ClientMethodTypes.JsString)]
		public string FilesUploadedLabel
		{
			get { return _FilesUploadedLabel; }
			set { _FilesUploadedLabel = value; }
		}

		/// <summary>
		/// English default texts for the three progress labels use {0} and {1}; the Russian ones
		/// use only {0}.
		/// </summary>
		[NotifyParentProperty(true)]
		[Browsable(true)]
		[LocDefaultValue("statusPanel_dataUploadedLabel")]
		[ClientMethod("dataUploadedLabel", ClientMethodTypes.JsString)]
		public string DataUploadedLabel
		{
			get { return _DataUploadedLabel; }
			set { _DataUploadedLabel = value; }
		}

		[NotifyParentProperty(true)]
		[Browsable(true)]
		[LocDefaultValue("statusPanel_preparingLabel")]
		[ClientMethod("preparingLabel", ClientMethodTypes.JsString)]
		public string PreparingLabel
		{
			get { return _PreparingLabel; }
			set { _PreparingLabel = value; }
		}

		[NotifyParentProperty(true)]
		[Browsable(true)]
		[LocDefaultValue("statusPanel_sendingLabel")]
		[ClientMethod("sendingLabel", ClientMethodTypes.JsString)]
		public string SendingLabel
		{
			get { return _SendingLabel; }
			set { _SendingLabel = value; }
		}

		/// <summary>
		/// Its English default wraps the caption in HTML font markup, so the value is not plain
		/// text.
		/// </summary>
		[NotifyParentProperty(true)]
		[Browsable(true)]
		[LocDefaultValue("statusPanel_totalFilesLabel")]
		[ClientMethod("totalFilesLabel", ClientMethodTypes.JsString)]
		public string TotalFilesLabel
		{
			get { return _TotalFilesLabel; }
			set { _TotalFilesLabel = value; }
		}
	}
}
