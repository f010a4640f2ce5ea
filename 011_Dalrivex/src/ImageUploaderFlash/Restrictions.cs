/*
 * Stores file and image limits as plain properties: two mask strings, one logic string and nine
 * integers, each backed by a field and tagged with a ClientMethod name. Unlike the text classes,
 * every default here is a literal given through DefaultValue and repeated in the field
 * initializer, so the two must change together. The setters store any value, including negatives
 * or a minimum above a maximum, with no check or rule across fields in this class.
 */
using Dalrivex.ImageUploaderFlash.Design;
using System.ComponentModel;
using System.Web.UI;

namespace Dalrivex.ImageUploaderFlash
{
	[
	System.ComponentModel.TypeConverter(typeof(ImageUploader.Design.EmptyStringExpandableObjectConverter))
	]
	public class Restrictions
	{
		#region Fields

			private string _DeniedFileMask = "";
			/// <summary>
			/// FileMask is kept as a string yet tagged JsArray; its start value is the text "[]",
			/// written in array brackets to match that tag.
			/// </summary>
			private string _FileMask = "[]";
            /// <summary>
            /// Integer fields without an initializer start at 0, which is what their
            /// DefaultValue(0) attributes state.
            /// </summary>
            private int _MaxFileCount;
			private int _MaxFileSize;
			private int _MaxImageHeight;
			private int _MaxImageWidth;
			private int _MaxTotalFileSize;
            /// <summary>
            /// MinFileCount is the one count whose start value is not zero; its initializer of 1
            /// and DefaultValue(1) must change together.
            /// </summary>
            private int _MinFileCount = 1;
			private int _MinFileSize;
			private int _MinImageHeight;
			private int _MinImageWidth;
			private string _MinImageWidthHeightLogic = "";

		#endregion

			#region Public Properties

			[
			ClientMethod("deniedFileMask", ClientMethodTypes.JsString),
			System.ComponentModel.DefaultValue(""),
			NotifyParentProperty(true), System.ComponentModel.Browsable(true)
			]
			public string DeniedFileMask 
			{
				get { return this._DeniedFileMask; }
				set { this._DeniedFileMask = value;	}
			}

			/// <summary>
			/// DefaultValue here is the string "[]", the same text as the field initializer, so the
			/// designer treats an untouched FileMask as unchanged.
			/// </summary>
			[
			ClientMethod("fileMask", ClientMethodTypes.JsArray),
			System.ComponentModel.DefaultValue("[]"),
			NotifyParentProperty(true), System.ComponentModel.Browsable(true)
			]
			public string FileMask 
			{
				get { return this._FileMask; }
				set { this._FileMask = value;	}
			}

			[
			ClientMethod("maxFileCount", ClientMethodTypes.JsNumber),
			System.ComponentModel.DefaultValue(0),
			NotifyParentProperty(true), System.ComponentModel.Browsable(true)
			]
			public int MaxFileCount 
			{
				get { return this._MaxFileCount; }
				set { this._MaxFileCount = value;	}
			}

			[
			ClientMethod("maxFileSize", ClientMethodTypes.JsString),
			System.ComponentModel.DefaultValue(0),
			NotifyParentProperty(true), System.ComponentModel.Browsable(true)
			]
			public int MaxFileSize 
			{
				get { return this._MaxFileSize; }
				set { this._MaxFileSize = value;	}
			}

			[
			ClientMethod("maxImageHeight", ClientMethodTypes.JsNumber),
			System.ComponentModel.DefaultValue(0),
			NotifyParentProperty(true), System.ComponentModel.Browsable(true)
			]
			public int MaxImageHeight 
			{
				get { return this._MaxImageHeight; }
				set { this._MaxImageHeight = value;	}
			}

			[
			ClientMethod("maxImageWidth", ClientMethodTypes.JsNumber),
			System.ComponentModel.DefaultValue(0),
			NotifyParentProperty(true), System.ComponentModel.Browsable(true)
			]
			public int MaxImageWidth 
			{
				get { return this._MaxImageWidth; }
				set { this._MaxImageWidth = value;	}
			}

			[
			ClientMethod("maxTotalFileSize", ClientMethodTypes.JsString),
			System.ComponentModel.DefaultValue(0),
			NotifyParentProperty(true), System.ComponentModel.Browsable(true)
			]
			public int MaxTotalFileSize 
			{
				get { return this._MaxTotalFileSize; }
				set { this._MaxTotalFileSize = value;	}
			}

			[
			ClientMethod("minFileCount", ClientMethodTypes.JsNumber),
			System.ComponentModel.DefaultValue(1),
			NotifyParentProperty(true), System.ComponentModel.Browsable(true)
			]
			public int MinFileCount 
			{
				get { return this._MinFileCount; }
				set { this._MinFileCount = value;	}
			}

			[
			ClientMethod("minFileSize", ClientMethodTypes.JsString),
			System.ComponentModel.DefaultValue(0),
			NotifyParentProperty(true), System.ComponentModel.Browsable(true)
			]
			public int MinFileSize 
			{
				get { return this._MinFileSize; }
				set { this._MinFileSize = value;	}
			}

			[
			ClientMethod("minImageHeight", ClientMethodTypes.JsNumber),
			System.ComponentModel.DefaultValue(0),
			NotifyParentProperty(true), System.ComponentModel.Browsable(true)
			]
			public int MinImageHeight 
			{
				get { return this._MinImageHeight; }
				set { this._MinImageHeight = value;	}
			}

			[
			ClientMethod("minImageWidth", ClientMethodTypes.JsNumber),
			System.ComponentModel.DefaultValue(0),
			NotifyParentProperty(true), System.ComponentModel.Browsable(true)
			]
			public int MinImageWidth 
			{
				get { return this._MinImageWidth; }
				set { this._MinImageWidth = value;	}
			}

			/// <summary>
			/// The logic setting starts as an empty string rather than null, matching its
			/// DefaultValue("").
			/// </summary>
			[
			ClientMethod("minImageWidthHeightLogic", ClientMethodTypes.JsString),
			System.ComponentModel.DefaultValue(""),
			NotifyParentProperty(true), System.ComponentModel.Browsable(true)
			]
			public string MinImageWidthHeightLogic 
			{
				get { return this._MinImageWidthHeightLogic; }
				set { this._MinImageWidthHeightLogic = value;	}
			}

		#endregion

		/// <summary>
		/// Construction is internal and the body is empty, so every limit starts from the
		/// initializers above.
		/// </summary>
		internal Restrictions()
		{
		}
	}
}
