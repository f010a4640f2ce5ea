/*
 * Holds seven status text strings and one visibility flag as plain properties backed by private
 * fields. Each text property has a ClientMethod name with JsString and a LocDefaultValue key
 * formed as "statusPane_" plus that name. Visible uses JsBool and a literal DefaultValue(true).
 * The same designer attributes as the sibling option classes apply, and only this assembly can
 * create an instance.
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
	public class StatusPane
	{
		#region Fields

			/// <summary>
			/// The text fields have no initializers and stay null until set; the only declared
			/// default for each is its LocDefaultValue key.
			/// </summary>
			private string _DataUploadedText;
			private string _FilesPreparedText;
			private string _FilesToUploadText;
			private string _FilesUploadedText;
			private string _NoFilesToUploadText;
			private string _PreparingText;
			private string _SendingText;
			/// <summary>
			/// Visible starts true to match DefaultValue(true); if the two differed, a newly made
			/// object would register as changed in the designer.
			/// </summary>
			private bool _Visible = true;

		#endregion

		#region Public Properties

			[
			ClientMethod("dataUploadedText", ClientMethodTypes.JsString),
			LocDefaultValue("statusPane_dataUploadedText"),
			NotifyParentProperty(true), System.ComponentModel.Browsable(true)
			]
			public string DataUploadedText 
			{
				get { return this._DataUploadedText; }
				set { this._DataUploadedText = value;	}
			}

			[
			ClientMethod("filesPreparedText", ClientMethodTypes.JsString),
			LocDefaultValue("statusPane_filesPreparedText"),
			NotifyParentProperty(true), System.ComponentModel.Browsable(true)
			]
			public string FilesPreparedText 
			{
				get { return this._FilesPreparedText; }
				set { this._FilesPreparedText = value;	}
			}

			[
			ClientMethod("filesToUploadText", ClientMethodTypes.JsString),
			LocDefaultValue("statusPane_filesToUploadText"),
			NotifyParentProperty(true), System.ComponentModel.Browsable(true)
			]
			public string FilesToUploadText 
			{
				get { return this._FilesToUploadText; }
				// The setter takes the value as given, with no null, empty or length check.
				set { this._FilesToUploadText = value;}
			}

			[
			ClientMethod("filesUploadedText", ClientMethodTypes.JsString),
			LocDefaultValue("statusPane_filesUploadedText"),
			NotifyParentProperty(true), System.ComponentModel.Browsable(true)
			]
			public string FilesUploadedText 
			{
				get { return this._FilesUploadedText; }
				set { this._FilesUploadedText = value; }
			}

			[
			ClientMethod("noFilesToUploadText", ClientMethodTypes.JsString),
			LocDefaultValue("statusPane_noFilesToUploadText"),
			NotifyParentProperty(true), System.ComponentModel.Browsable(true)
			]
			public string NoFilesToUploadText 
			{
				get { return this._NoFilesToUploadText; }
				set { this._NoFilesToUploadText = value;	}
			}

			[
			ClientMethod("preparingText", ClientMethodTypes.JsString),
			LocDefaultValue("statusPane_preparingText"),
			NotifyParentProperty(true), System.ComponentModel.Browsable(true)
			]
			public string PreparingText 
			{
				get { return this._PreparingText; }
				set { this._PreparingText = value;	}
			}

			[
			ClientMethod("sendingText", ClientMethodTypes.JsString),
			LocDefaultValue("statusPane_sendingText"),
			NotifyParentProperty(true), System.ComponentModel.Browsable(true)
			]
			public string SendingText 
			{
				get { return this._SendingText; }
				set { this._SendingText = value;	}
			}

			/// <summary>
			/// Visible is the only property here with a literal default and a bool type; TopPane
			/// also uses the client name "visible", but each flag lives on its own object.
			/// </summary>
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
		/// Code outside this assembly cannot construct this type, and the empty body leaves the
		/// field defaults in place.
		/// </summary>
		internal StatusPane()
		{
		}

	}
}
