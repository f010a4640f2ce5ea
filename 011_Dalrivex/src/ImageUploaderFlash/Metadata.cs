/*
 * Groups four string settings whose fields start with literal values, and whose properties repeat
 * those values in System.ComponentModel.DefaultValue attributes and carry a ClientMethod name with
 * the JsString tag. Accessors only read and write the backing field, and the internal constructor
 * limits creation to this assembly.
 */
using Dalrivex.ImageUploaderFlash.Design;
using System.ComponentModel;
using System.Web.UI;

namespace Dalrivex.ImageUploaderFlash
{
	[
	System.ComponentModel.TypeConverter(typeof(ImageUploader.Design.EmptyStringExpandableObjectConverter))
	]
	public class Metadata
	{

		#region Fields

			/// <summary>
			/// Each initializer equals the DefaultValue on its property; the designer compares
			/// against DefaultValue to decide whether a value was changed, so changing one without
			/// the other would make a fresh object look edited.
			/// </summary>
			private string _AdditionalFormName = "";
			private string _Exif = "";
			private string _Iptc = "";
			/// <summary>
			/// The separator starts as a single space rather than an empty string, and
			/// DefaultValue(" ") on ValueSeparator holds the same single space.
			/// </summary>
			private string _ValueSeparator = " ";

		#endregion

		#region Public Properties

			[
			ClientMethod("additionalFormName", ClientMethodTypes.JsString),
			System.ComponentModel.DefaultValue(""),
			NotifyParentProperty(true), System.ComponentModel.Browsable(true)
			]
			public string AdditionalFormName 
			{
				get { return this._AdditionalFormName; }
				set { this._AdditionalFormName = value;	}
			}

			[
			ClientMethod("exif", ClientMethodTypes.JsString),
			System.ComponentModel.DefaultValue(""),
			System.ComponentModel.NotifyParentProperty(true), System.ComponentModel.Browsable(true)
			]
			public string Exif 
			{
				get { return this._Exif; }
				set { this._Exif = value;	}
			}

			[
			ClientMethod("iptc", ClientMethodTypes.JsString),
			System.ComponentModel.DefaultValue(""),
			System.ComponentModel.NotifyParentProperty(true), System.ComponentModel.Browsable(true)
			]
			public string Iptc 
			{
				get { return this._Iptc; }
				set { this._Iptc = value;	}
			}

			[
			ClientMethod("valueSeparator", ClientMethodTypes.JsString),
			System.ComponentModel.DefaultValue(" "),
			System.ComponentModel.NotifyParentProperty(true), System.ComponentModel.Browsable(true)
			]
			public string ValueSeparator 
			{
				get { return this._ValueSeparator; }
				set { this._ValueSeparator = value;	}
			}

		#endregion

		internal Metadata()
		{
		}
	}
}
