/*
 * Holds five text strings, one string tagged as an array, and two visibility flags as plain
 * get/set properties over private fields. Text properties and the array string take
 * LocDefaultValue keys prefixed "topPane_". The flags default to true in both their fields and
 * their DefaultValue attributes. As in the other option classes, the designer attributes and the
 * internal constructor are the only behavior beyond storage.
 */
using Dalrivex.ImageUploaderFlash.Design;
using Dalrivex.ImageUploaderFlash.Resources;
using System.ComponentModel;
using System.Web.UI;

namespace Dalrivex.ImageUploaderFlash
{
	[
	System.ComponentModel.TypeConverter(typeof(ImageUploader.Design.EmptyStringExpandableObjectConverter))
	]
	public class TopPane
	{
		#region Fields

			private string _AddFilesHyperlinkText;
			private string _ClearAllHyperlinkText;
			private string _OrText;
			/// <summary>
			/// Both bool fields begin true, matching DefaultValue(true) on ShowViewComboBox and
			/// Visible; the string fields have no initializer and start null.
			/// </summary>
			private bool _ShowViewComboBox = true;
			private string _ViewComboBox;
			private string _ViewComboBoxText;
			private string _TitleText;
			private bool _Visible = true;

		#endregion

		#region Public Properties

			[
			ClientMethod("addFilesHyperlinkText", ClientMethodTypes.JsString),
			LocDefaultValue("topPane_addFilesHyperlinkText"),
			NotifyParentProperty(true), System.ComponentModel.Browsable(true)
			]
			public string AddFilesHyperlinkText 
			{
				get { return this._AddFilesHyperlinkText; }
				set { this._AddFilesHyperlinkText = value;	}
			}

			[
			ClientMethod("clearAllHyperlinkText", ClientMethodTypes.JsString),
			LocDefaultValue("topPane_clearAllHyperlinkText"),
			NotifyParentProperty(true), System.ComponentModel.Browsable(true)
			]
			public string ClearAllHyperlinkText 
			{
				get { return this._ClearAllHyperlinkText; }
				set { this._ClearAllHyperlinkText = value;	}
			}

			/// <summary>
			/// Properties are declared in a different order from their fields, with
			/// ShowViewComboBox ahead of OrText; each accessor names its own field, so the order
			/// has no effect.
			/// </summary>
			[
			ClientMethod("showViewComboBox", ClientMethodTypes.JsBool),
			System.ComponentModel.DefaultValue(true),
			NotifyParentProperty(true), System.ComponentModel.Browsable(true)
			]
			public bool ShowViewComboBox 
			{
				get { return this._ShowViewComboBox; }
				set { this._ShowViewComboBox = value;	}
			}

			[
			ClientMethod("orText", ClientMethodTypes.JsString),
			LocDefaultValue("topPane_orText"),
			NotifyParentProperty(true), System.ComponentModel.Browsable(true)
			]
			public string OrText 
			{
				get { return this._OrText; }
				set { this._OrText = value;	}
			}

			/// <summary>
			/// ViewComboBox is a string tagged JsArray, yet its declared default is a
			/// LocDefaultValue key rather than a literal, so unlike Restrictions.FileMask its
			/// starting field value is null.
			/// </summary>
			[
			ClientMethod("viewComboBox", ClientMethodTypes.JsArray),
			LocDefaultValue("topPane_viewComboBox"),
			NotifyParentProperty(true), System.ComponentModel.Browsable(true)
			]
			public string ViewComboBox 
			{
				get { return this._ViewComboBox; }
				set { this._ViewComboBox = value;	}
			}

			[
			ClientMethod("viewComboBoxText", ClientMethodTypes.JsString),
			LocDefaultValue("topPane_viewComboBoxText"),
			NotifyParentProperty(true), System.ComponentModel.Browsable(true)
			]
			public string ViewComboBoxText 
			{
				get { return this._ViewComboBoxText; }
				set { this._ViewComboBoxText = value;	}
			}

			[
			ClientMethod("titleText", ClientMethodTypes.JsString),
			LocDefaultValue("topPane_titleText"),
			NotifyParentProperty(true), System.ComponentModel.Browsable(true)
			]
			public string TitleText 
			{
				get { return this._TitleText; }
				set { this._TitleText = value;	}
			}

			[
			ClientMethod("visible", ClientMethodTypes.JsBool),
			System.ComponentModel.DefaultValue(true),
			NotifyParentProperty(true), System.ComponentModel.Browsable(true)
			]
			public bool Visible 
			{
				get { return this._Visible; }
				set { this._Visible = value;	}
			}

		#endregion

		/// <summary>
		/// The empty internal constructor leaves creation to code in this assembly and all state at
		/// the field initializers.
		/// </summary>
		internal TopPane()
		{
		}

	}
}
