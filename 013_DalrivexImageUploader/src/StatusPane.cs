/*
 * Holds the status pane's appearance and text settings as a nested object of a control; GetJson
 * writes each set property as a single-quoted string under its ClientMethod name. Text properties
 * start null and are left out until assigned.
 */
using System.ComponentModel;
using System.Drawing.Design;
using System.Web.UI;
using System.Web.UI.Design;
using Dalrivex.ImageUploader.Design;

namespace Dalrivex.ImageUploader
{
	[TypeConverter(typeof(EmptyStringExpandableObjectConverter))]
    public class StatusPane
	{
		private string _ClearAllHyperlinkText;
		private string _FilesToUploadText;
		private string _NoFilesToUploadText;
		private string _ProgressBarText;
		/// <summary>
		/// Parsed from the same text as the DefaultValue on Color, so the two stay in step; the
		/// text gives two colors separated by a semicolon.
		/// </summary>
		private GradientColor _Color = (GradientColor)new GradientColorConverter().ConvertFromInvariantString("#f7f7f7;#efefef");

		/// <summary>
		/// Internal, so instances are created only inside this assembly.
		/// </summary>
		internal StatusPane()
		{
		}

		
		/// <summary>
		/// Serialized through its ToString text, escaped and quoted, since GradientColor is not one
		/// of GetJson's special cases.
		/// </summary>
		[Browsable(true), PersistenceMode(PersistenceMode.InnerProperty), DefaultValue(typeof(GradientColor), "#f7f7f7;#efefef"), ClientMethod("color", ClientMethodTypes.JsString)]
		[NotifyParentProperty(true)]
        public GradientColor Color
		{
			get
			{
				return _Color;
			}
			set
			{
				_Color = value;
			}
		}
		
		[Browsable(true), LocDefaultValue("statusPane_clearAllHyperlinkText"), ClientMethod("clearAllHyperlinkText", ClientMethodTypes.JsString)]
		[NotifyParentProperty(true)]
        public string ClearAllHyperlinkText
		{
			get
			{
				return _ClearAllHyperlinkText;
			}
			set
			{
				_ClearAllHyperlinkText = value;
			}
		}
		
		[Browsable(true), LocDefaultValue("statusPane_filesToUploadText"), ClientMethod("filesToUploadText", ClientMethodTypes.JsString)]
		[NotifyParentProperty(true)]
        public string FilesToUploadText
		{
			get
			{
				return _FilesToUploadText;
			}
			set
			{
				_FilesToUploadText = value;
			}
		}
		
		[Browsable(true), LocDefaultValue("statusPane_noFilesToUploadText"), ClientMethod("noFilesToUploadText", ClientMethodTypes.JsString)]
		[NotifyParentProperty(true)]
        public string NoFilesToUploadText
		{
			get
			{
				return _NoFilesToUploadText;
			}
			set
			{
				_NoFilesToUploadText = value;
			}
		}
		
		[Browsable(true), LocDefaultValue("statusPane_progressBarText"), ClientMethod("progressBarText", ClientMethodTypes.JsString)]
		[NotifyParentProperty(true)]
        public string ProgressBarText
		{
			get
			{
				return _ProgressBarText;
			}
			set
			{
				_ProgressBarText = value;
			}
		}
		
	}
}
