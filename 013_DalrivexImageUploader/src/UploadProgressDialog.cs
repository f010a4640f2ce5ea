/*
 * Holds the captions and time format of the upload progress dialog as a nested settings object.
 * Every property is a string serialized by GetJson as a single-quoted, escaped value under its
 * ClientMethod name. Caption fields start null and are left out of the client object until
 * assigned; TimeFormat alone has a built-in value.
 */
using System.ComponentModel;
using System.Drawing.Design;
using System.Web.UI;
using System.Web.UI.Design;
using Dalrivex.ImageUploader.Design;

namespace Dalrivex.ImageUploader
{
	[TypeConverter(typeof(EmptyStringExpandableObjectConverter))]
    public class UploadProgressDialog
	{
		private string _CancelUploadButtonText;
		private string _EstimationText;
		private string _HideButtonText;
		private string _HoursText;
		private string _InfoText;
		private string _KilobytesText;
		private string _MegabytesText;
		private string _MinutesText;
		private string _PreparingText;
		private string _ReconnectionText;
		private string _SecondsText;
		/// <summary>
		/// Same text as the DefaultValue on TimeFormat, so GetJson omits it until a different
		/// format is set; both must change together.
		/// </summary>
		private string _TimeFormat = "Appearance=ColonSeparated; PresentDirection=HMS; DigitsFormat=NN; HideZero=FALSE";
		private string _TitleText;

		/// <summary>
		/// Internal constructor: instances are made only within this assembly.
		/// </summary>
		internal UploadProgressDialog()
		{
		}

        /// <summary>
        /// Like every caption here, a null value is skipped by GetJson, while apostrophes,
        /// backslashes and line breaks in a set value are escaped.
        /// </summary>
        [Browsable(true), LocDefaultValue("uploadProgressDialog_cancelUploadButtonText"), ClientMethod("cancelUploadButtonText", ClientMethodTypes.JsString)]
		[NotifyParentProperty(true)]
        public string CancelUploadButtonText
		{
			get
			{
				return _CancelUploadButtonText;
			}
			set
			{
				_CancelUploadButtonText = value;
			}
		}
		
		[Browsable(true), LocDefaultValue("uploadProgressDialog_estimationText"), ClientMethod("estimationText", ClientMethodTypes.JsString)]
		[NotifyParentProperty(true)]
        public string EstimationText
		{
			get
			{
				return _EstimationText;
			}
			set
			{
				_EstimationText = value;
			}
		}
		
		[Browsable(true), LocDefaultValue("uploadProgressDialog_hideButtonText"), ClientMethod("hideButtonText", ClientMethodTypes.JsString)]
		[NotifyParentProperty(true)]
        public string HideButtonText
		{
			get
			{
				return _HideButtonText;
			}
			set
			{
				_HideButtonText = value;
			}
		}
			
		[Browsable(true), LocDefaultValue("uploadProgressDialog_hoursText"), ClientMethod("hoursText", ClientMethodTypes.JsString)]
		[NotifyParentProperty(true)]
        public string HoursText
		{
			get
			{
				return _HoursText;
			}
			set
			{
				_HoursText = value;
			}
		}
		
		[Browsable(true), LocDefaultValue("uploadProgressDialog_infoText"), ClientMethod("infoText", ClientMethodTypes.JsString)]
		[NotifyParentProperty(true)]
        public string InfoText
		{
			get
			{
				return _InfoText;
			}
			set
			{
				_InfoText = value;
			}
		}
		
		[Browsable(true), LocDefaultValue("uploadProgressDialog_kilobytesText"), ClientMethod("kilobytesText", ClientMethodTypes.JsString)]
		[NotifyParentProperty(true)]
        public string KilobytesText
		{
			get
			{
				return _KilobytesText;
			}
			set
			{
				_KilobytesText = value;
			}
		}
		
		[Browsable(true), LocDefaultValue("uploadProgressDialog_megabytesText"), ClientMethod("megabytesText", ClientMethodTypes.JsString)]
		[NotifyParentProperty(true)]
        public string MegabytesText
		{
			get
			{
				return _MegabytesText;
			}
			set
			{
				_MegabytesText = value;
			}
		}
		
		[Browsable(true), LocDefaultValue("uploadProgressDialog_minutesText"), ClientMethod("minutesText", ClientMethodTypes.JsString)]
		[NotifyParentProperty(true)]
        public string MinutesText
		{
			get
			{
				return _MinutesText;
			}
			set
			{
				_MinutesText = value;
			}
		}
		
		[Browsable(true), LocDefaultValue("uploadProgressDialog_preparingText"), ClientMethod("preparingText", ClientMethodTypes.JsString)]
		[NotifyParentProperty(true)]
        public string PreparingText
		{
			get
			{
				return _PreparingText;
			}
			set
			{
				_PreparingText = value;
			}
		}
		
		[Browsable(true), LocDefaultValue("uploadProgressDialog_reconnectionText"), ClientMethod("reconnectionText", ClientMethodTypes.JsString)]
		[NotifyParentProperty(true)]
        public string ReconnectionText
		{
			get
			{
				return _ReconnectionText;
			}
			set
			{
				_ReconnectionText = value;
			}
		}
		
		[Browsable(true), LocDefaultValue("uploadProgressDialog_secondsText"), ClientMethod("secondsText", ClientMethodTypes.JsString)]
		[NotifyParentProperty(true)]
        public string SecondsText
		{
			get
			{
				return _SecondsText;
			}
			set
			{
				_SecondsText = value;
			}
		}
		
		/// <summary>
		/// A semicolon-separated list of Name=Value settings sent as one string; GetJson's
		/// comparison is textual, so even a whitespace change makes it differ from the default.
		/// </summary>
		[Browsable(true), DefaultValue("Appearance=ColonSeparated; PresentDirection=HMS; DigitsFormat=NN; HideZero=FALSE"), ClientMethod("timeFormat", ClientMethodTypes.JsString)]
		[NotifyParentProperty(true)]
        public string TimeFormat
		{
			get
			{
				return _TimeFormat;
			}
			set
			{
				_TimeFormat = value;
			}
		}
		
		/// <summary>
		/// When written, an empty string appears as '' rather than being dropped like null.
		/// </summary>
		[Browsable(true), LocDefaultValue("uploadProgressDialog_titleText"), ClientMethod("titleText", ClientMethodTypes.JsString)]
		[NotifyParentProperty(true)]
        public string TitleText
		{
			get
			{
				return _TitleText;
			}
			set
			{
				_TitleText = value;
			}
		}	
		
	}
}
