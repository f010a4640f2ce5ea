/*
 * Holds the uploader's user-facing error texts for rejected files, count and size limits, and
 * unavailable previews. Every field starts null, and the setters store whatever they are given.
 * Each property names its default wording through a LocDefaultValue key that, with a language
 * prefix, matches an entry in LocalizationHelper's table. Through ClientMethod, each property also
 * pairs itself with a camelCase name of kind JsString.
 */
using System.ComponentModel;

namespace Dalrivex.Uploader
{
	[TypeConverter(typeof(Dalrivex.Uploader.Design.EmptyStringExpandableObjectConverter))]
	public class Messages
	{
		/// <summary>
		/// No initializer: a fresh instance reports null for every message until a value is
		/// assigned.
		/// </summary>
		private string _CannotReadFileError;
		private string _FileTooLargeError;
		private string _FileTooSmallError;
		private string _ImageWidthTooLargeError;
		private string _ImageHeightTooLargeError;
		private string _ImageWidthTooSmallError;
		private string _ImageHeightTooSmallError;
		private string _TooFewFilesError;
		private string _TooManyFilesError;
		private string _TotalFileSizeTooLargeError;
		private string _NotAllFilesWereAddedError;
		private string _PreviewNotAvailableError;

		/// <summary>
		/// Internal, so only code in this assembly creates instances; others get one through an
		/// existing object.
		/// </summary>
		internal Messages()
		{
		}

		[NotifyParentProperty(true)]
		[Browsable(true)]
		[LocDefaultValue("messages_cannotReadFileError")]
		[ClientMethod("cannotReadFileError", ClientMethodTypes.JsString)]
		public string CannotReadFileError
		{
			get { return _CannotReadFileError; }
			set { _CannotReadFileError = value; }
		}

		/// <summary>
		/// Default texts for this key use {0} and {1}; the same holds for FileTooSmallError and for
		/// the four image width and height messages below.
		/// </summary>
		[NotifyParentProperty(true)]
		[Browsable(true)]
		[LocDefaultValue("messages_fileTooLargeError")]
		[ClientMethod("fileTooLargeError", ClientMethodTypes.JsString)]
		public string FileTooLargeError
		{
			get { return _FileTooLargeError; }
			set { _FileTooLargeError = value; }
		}

		[NotifyParentProperty(true)]
		[Browsable(true)]
		[LocDefaultValue("messages_fileTooSmallError")]
		[ClientMethod("fileTooSmallError", ClientMethodTypes.JsString)]
		public string FileTooSmallError
		{
			get { return _FileTooSmallError; }
			set { _FileTooSmallError = value; }
		}

		/// <summary>
		/// The property name, the camelCase client name and the LocDefaultValue key are three
		/// separate strings; renaming the property changes neither of the other two.
		/// </summary>
		[NotifyParentProperty(true)]
		[Browsable(true)]
		[LocDefaultValue("messages_imageWidthTooLargeError")]
		[ClientMethod("imageWidthTooLargeError", ClientMethodTypes.JsString)]
		public string ImageWidthTooLargeError
		{
			get { return _ImageWidthTooLargeError; }
			set { _ImageWidthTooLargeError = value; }
		}

		[NotifyParentProperty(true)]
		[Browsable(true)]
		[LocDefaultValue("messages_imageHeightTooLargeError")]
		[ClientMethod("imageHeightTooLargeError", ClientMethodTypes.JsString)]
		public string ImageHeightTooLargeError
		{
			get { return _ImageHeightTooLargeError; }
			set { _ImageHeightTooLargeError = value; }
		}

		[NotifyParentProperty(true)]
		[Browsable(true)]
		[LocDefaultValue("messages_imageWidthTooSmallError")]
		[ClientMethod("imageWidthTooSmallError", ClientMethodTypes.JsString)]
		public string ImageWidthTooSmallError
		{
			get { return _ImageWidthTooSmallError; }
			set { _ImageWidthTooSmallError = value; }
		}

		[NotifyParentProperty(true)]
		[Browsable(true)]
		[LocDefaultValue("messages_imageHeightTooSmallError")]
		[ClientMethod("imageHeightTooSmallError", ClientMethodTypes.JsString)]
		public string ImageHeightTooSmallError
		{
			get { return _ImageHeightTooSmallError; }
			set { _ImageHeightTooSmallError = value; }
		}

		/// <summary>
		/// Default texts for this key use only {0}, as do those for TooManyFilesError,
		/// TotalFileSizeTooLargeError, NotAllFilesWereAddedError and CannotReadFileError.
		/// </summary>
		[NotifyParentProperty(true)]
		[Browsable(true)]
		[LocDefaultValue("messages_tooFewFilesError")]
		[ClientMethod("tooFewFilesError", ClientMethodTypes.JsString)]
		public string TooFewFilesError
		{
			get { return _TooFewFilesError; }
			set { _TooFewFilesError = value; }
		}

		[NotifyParentProperty(true)]
		[Browsable(true)]
		[LocDefaultValue("messages_tooManyFilesError")]
		[ClientMethod("tooManyFilesError", ClientMethodTypes.JsString)]
		public string TooManyFilesError
		{
			get { return _TooManyFilesError; }
			set { _TooManyFilesError = value; }
		}

		[NotifyParentProperty(true)]
		[Browsable(true)]
		[LocDefaultValue("messages_totalFileSizeTooLargeError")]
		[ClientMethod("totalFileSizeTooLargeError", ClientMethodTypes.JsString)]
		public string TotalFileSizeTooLargeError
		{
			get { return _TotalFileSizeTooLargeError; }
			set { _TotalFileSizeTooLargeError = value; }
		}

		/// <summary>
		/// Its English default text opens with {0} while the Russian one ends with it; numbered
		/// placeholders let each language put the value anywhere.
		/// </summary>
		[NotifyParentProperty(true)]
		[Browsable(true)]
		[LocDefaultValue("messages_notAllFilesWereAddedError")]
		[ClientMethod("notAllFilesWereAddedError", ClientMethodTypes.JsString)]
		public string NotAllFilesWereAddedError
		{
			get { return _NotAllFilesWereAddedError; }
			set { _NotAllFilesWereAddedError = value; }
		}

		/// <summary>
		/// The only message here whose default texts carry no placeholders.
		/// </summary>
		[NotifyParentProperty(true)]
		[Browsable(true)]
		[LocDefaultValue("messages_previewNotAvailableError")]
		[ClientMethod("previewNotAvailableError", ClientMethodTypes.JsString)]
		public string PreviewNotAvailableError
		{
			get { return _PreviewNotAvailableError; }
			set { _PreviewNotAvailableError = value; }
		}
	}
}
