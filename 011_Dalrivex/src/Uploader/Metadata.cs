/*
 * Holds one text setting, empty by default and tagged for the client side as additionalFormName;
 * the initializer matches its DefaultValue attribute.
 */
using System.ComponentModel;

namespace Dalrivex.Uploader
{
	[TypeConverter(typeof(Dalrivex.Uploader.Design.EmptyStringExpandableObjectConverter))]
	public class Metadata
	{
		private string _AdditionalFormName = "";

		internal Metadata()
		{
		}

		[NotifyParentProperty(true)]
		[Browsable(true)]
		[DefaultValue("")]
		[ClientMethod("additionalFormName", ClientMethodTypes.JsString)]
		public string AdditionalFormName
		{
			get { return _AdditionalFormName; }
			set { _AdditionalFormName = value; }
		}
	}
}
