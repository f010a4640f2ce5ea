/*
 * Holds the text of thirteen messages as string properties, each backed by its own private field,
 * with accessors that only read and write that field. Every property carries the same attribute
 * set. A ClientMethod attribute pairs it with a camelCase client name and the JsString tag. A
 * LocDefaultValue key is built as "messages_" plus that client name. NotifyParentProperty and
 * Browsable serve the designer. The class-level TypeConverter names
 * ImageUploader.Design.EmptyStringExpandableObjectConverter as the converter the designer uses for
 * this type. The internal constructor means only code in this assembly creates instances.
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
	public class Messages
	{
		#region Fields

			/// <summary>
			/// None of these fields has an initializer, so each message is null until a setter
			/// runs; the only default the code declares for them is the LocDefaultValue key on each
			/// property, not a literal string.
			/// </summary>
			private string _CannotReadFile;
			private string _DimensionsTooLarge;
			private string _DimensionsTooSmall;
			private string _FileNameNotAllowed;
			private string _FileSizeTooSmall;
			private string _FilesNotAdded;
			private string _MaxFileCountExceeded;
			private string _MaxFileSizeExceeded;
			private string _MaxTotalFileSizeExceeded;
			private string _MemoryLimitReached;
			private string _PreviewNotAvailable;
			private string _TooFewFiles;
			private string _TooManyFilesSelectedToOpen;

		#endregion

		#region Public Properties

			/// <summary>
			/// The attribute order varies from property to property, which does not change which
			/// attributes apply. What stays in step is the ClientMethod name and the suffix of the
			/// LocDefaultValue key, here cannotReadFile and messages_cannotReadFile.
			/// </summary>
			[
			ClientMethod("cannotReadFile", ClientMethodTypes.JsString),
			LocDefaultValue("messages_cannotReadFile"),
			NotifyParentProperty(true), System.ComponentModel.Browsable(true)
			]
			public string CannotReadFile 
			{
				get { return this._CannotReadFile; }
				// The setter stores the value as given, so null, empty or repeated text is
				// accepted with no check.
				set { this._CannotReadFile = value;	}
			}

			/// <summary>
			/// NotifyParentProperty(true) makes an edit to this one message count as a change to
			/// the owning property in the designer, so the parent sees a change even when only a
			/// single nested value is edited.
			/// </summary>
			[
			ClientMethod("dimensionsTooLarge", ClientMethodTypes.JsString),
			NotifyParentProperty(true), System.ComponentModel.Browsable(true),
			LocDefaultValue("messages_dimensionsTooLarge")
			]
			public string DimensionsTooLarge 
			{
				get { return this._DimensionsTooLarge; }
				set { this._DimensionsTooLarge = value;	}
			}

			[
			ClientMethod("dimensionsTooSmall", ClientMethodTypes.JsString),
			NotifyParentProperty(true), System.ComponentModel.Browsable(true),
			LocDefaultValue("messages_dimensionsTooSmall")
			]
			public string DimensionsTooSmall 
			{
				get { return this._DimensionsTooSmall; }
				set { this._DimensionsTooSmall = value;	}
			}

			/// <summary>
			/// NotifyParentProperty and Browsable are written here with their full
			/// System.ComponentModel names while neighbours use the short form; both resolve to the
			/// same attributes through the using directive.
			/// </summary>
			[
			ClientMethod("fileNameNotAllowed", ClientMethodTypes.JsString),
			LocDefaultValue("messages_fileNameNotAllowed"),
			System.ComponentModel.NotifyParentProperty(true), System.ComponentModel.Browsable(true)
			]
			public string FileNameNotAllowed 
			{
				get { return this._FileNameNotAllowed; }
				set { this._FileNameNotAllowed = value;	}
			}

			[
			ClientMethod("fileSizeTooSmall", ClientMethodTypes.JsString),
			LocDefaultValue("messages_fileSizeTooSmall"),
			System.ComponentModel.NotifyParentProperty(true), System.ComponentModel.Browsable(true)
			]
			public string FileSizeTooSmall 
			{
				get { return this._FileSizeTooSmall; }
				set { this._FileSizeTooSmall = value;	}
			}

			[
			ClientMethod("filesNotAdded", ClientMethodTypes.JsString),
			LocDefaultValue("messages_filesNotAdded"),
			System.ComponentModel.NotifyParentProperty(true), System.ComponentModel.Browsable(true)
			]
			public string FilesNotAdded 
			{
				get { return this._FilesNotAdded; }
				set { this._FilesNotAdded = value;	}
			}

			/// <summary>
			/// The ClientMethod string is written separately from the property name, so renaming
			/// the C# property leaves the client name maxFileCountExceeded as it is, and editing
			/// the string changes only the name passed to ClientMethod.
			/// </summary>
			[
			ClientMethod("maxFileCountExceeded", ClientMethodTypes.JsString),
			LocDefaultValue("messages_maxFileCountExceeded"),
			NotifyParentProperty(true), System.ComponentModel.Browsable(true)
			]
			public string MaxFileCountExceeded 
			{
				get { return this._MaxFileCountExceeded; }
				set { this._MaxFileCountExceeded = value;	}
			}

			[
			ClientMethod("maxFileSizeExceeded", ClientMethodTypes.JsString),
			LocDefaultValue("messages_maxFileSizeExceeded"),
			NotifyParentProperty(true), System.ComponentModel.Browsable(true)
			]
			public string MaxFileSizeExceeded 
			{
				get { return this._MaxFileSizeExceeded; }
				set { this._MaxFileSizeExceeded = value;	}
			}

			[
			ClientMethod("maxTotalFileSizeExceeded", ClientMethodTypes.JsString),
			LocDefaultValue("messages_maxTotalFileSizeExceeded"),
			NotifyParentProperty(true), System.ComponentModel.Browsable(true)
			]
			public string MaxTotalFileSizeExceeded 
			{
				get { return this._MaxTotalFileSizeExceeded; }
				set { this._MaxTotalFileSizeExceeded = value;	}
			}

			[
			ClientMethod("memoryLimitReached", ClientMethodTypes.JsString),
			LocDefaultValue("messages_memoryLimitReached"),
			NotifyParentProperty(true), System.ComponentModel.Browsable(true)
			]
			public string MemoryLimitReached 
			{
				get { return this._MemoryLimitReached; }
				set { this._MemoryLimitReached = value;	}
			}

			[
			ClientMethod("previewNotAvailable", ClientMethodTypes.JsString),
			LocDefaultValue("messages_previewNotAvailable"),
			NotifyParentProperty(true), System.ComponentModel.Browsable(true)
			]
			public string PreviewNotAvailable 
			{
				get { return this._PreviewNotAvailable; }
				set { this._PreviewNotAvailable = value;}
			}

			[
			ClientMethod("tooFewFiles", ClientMethodTypes.JsString),
			LocDefaultValue("messages_tooFewFiles"),
			NotifyParentProperty(true), System.ComponentModel.Browsable(true)
			]
			public string TooFewFiles 
			{
				get { return this._TooFewFiles; }
				set { this._TooFewFiles = value;	}
			}

			[
			ClientMethod("tooManyFilesSelectedToOpen", ClientMethodTypes.JsString),
			LocDefaultValue("messages_tooManyFilesSelectedToOpen"),
			NotifyParentProperty(true), System.ComponentModel.Browsable(true)
			]
			public string TooManyFilesSelectedToOpen 
			{
				get { return this._TooManyFilesSelectedToOpen; }
				set { this._TooManyFilesSelectedToOpen = value;	}
			}

		#endregion

		/// <summary>
		/// Being internal, the constructor keeps code outside this assembly from creating a
		/// Messages object directly; its body is empty, so all state starts from the field
		/// declarations.
		/// </summary>
		internal Messages()
		{
		}

	}
}
