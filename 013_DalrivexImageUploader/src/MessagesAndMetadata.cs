/*
 * Provides localized string lookup and the two groups of string options, messages and metadata
 * settings, that the uploader exposes in the designer and passes to the client. GetString forms a
 * lookup key from a language code plus a resource key and returns the stored text, or the key
 * itself when nothing matches. Messages and Metadata are plain property bags with no logic: each
 * property's attributes name its client-side counterpart (ClientMethod with a JsString type) and
 * its default, and both classes have internal constructors, so only code in this assembly can
 * create them.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.Caching;
using System.Security.Cryptography;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace Dalrivex.ImageUploader {
	/// <remarks>
	/// This class helps localize exceptions and controls.
	/// </remarks>
	static partial class LocalizationHelper {

		/// <remarks>
		/// Returns localized string for the key.
		/// </remarks>
		public static string GetString(Language language, string key) {
			// Language.Default has no code lookup and is pinned to "en"; every other language gets
			// its code from LanguageCodeAttribute.GetLanguageCode.
			string langName;
			if (language == Language.Default)
				langName = "en";
			else
				langName = LanguageCodeAttribute.GetLanguageCode(language);

			string res;
			// Resource keys are the language code, an underscore and the caller's key. For
			// example, Language.Default with "messages_uploadFailed" looks up
			// "en_messages_uploadFailed". A miss falls through and returns the bare key, so
			// callers get visible placeholder text rather than an exception.
			if (_resources.TryGetValue(langName + "_" + key, out res))
				return res;

			// Return the key if the resource wasn't found
			return key;
		}
	}

	/// <summary>
	/// The same converter is applied to Metadata, so both option groups are handled alike by the
	/// designer's type conversion.
	/// </summary>
	[TypeConverter(typeof(Dalrivex.ImageUploader.Design.EmptyStringExpandableObjectConverter))]
	public class Messages {

		/// <summary>
		/// The backing field has no initializer, so it stays null until something assigns it. The
		/// default text is described only by the LocDefaultValue resource key on the property, not
		/// stored here.
		/// </summary>
		private string _CmykImagesNotAllowed;
		/// <summary>
		/// Every Messages property repeats this attribute pattern. LocDefaultValue names a
		/// "messages_" resource key, Browsable(true) shows the property in the property grid,
		/// ClientMethod gives the camel-case client name sent as a JavaScript string, and
		/// NotifyParentProperty reports edits to the owning property.
		/// </summary>
		[LocDefaultValue("messages_cmykImagesNotAllowed")]
		[Browsable(true)]
		[ClientMethod("cmykImagesNotAllowed", ClientMethodTypes.JsString)]
		[NotifyParentProperty(true)]
		public string CmykImagesNotAllowed {
			get {
				return _CmykImagesNotAllowed;
			}
			// Setters store any value as given, null included, with no trimming or validation.
			// Whatever is assigned is what the client-side mapping will see.
			set {
				_CmykImagesNotAllowed = value;
			}
		}


		private string _DeletingFilesError;
		[LocDefaultValue("messages_deletingFilesError")]
		[Browsable(true)]
		[ClientMethod("deletingFilesError", ClientMethodTypes.JsString)]
		[NotifyParentProperty(true)]
		public string DeletingFilesError {
			get {
				return _DeletingFilesError;
			}
			set {
				_DeletingFilesError = value;
			}
		}


		private string _DimensionsTooLarge;
		[LocDefaultValue("messages_dimensionsTooLarge")]
		[Browsable(true)]
		[ClientMethod("dimensionsTooLarge", ClientMethodTypes.JsString)]
		[NotifyParentProperty(true)]
		public string DimensionsTooLarge {
			get {
				return _DimensionsTooLarge;
			}
			set {
				_DimensionsTooLarge = value;
			}
		}


		private string _DimensionsTooSmall;
		[LocDefaultValue("messages_dimensionsTooSmall")]
		[Browsable(true)]
		[ClientMethod("dimensionsTooSmall", ClientMethodTypes.JsString)]
		[NotifyParentProperty(true)]
		public string DimensionsTooSmall {
			get {
				return _DimensionsTooSmall;
			}
			set {
				_DimensionsTooSmall = value;
			}
		}


		private string _FileNameNotAllowed;
		[LocDefaultValue("messages_fileNameNotAllowed")]
		[Browsable(true)]
		[ClientMethod("fileNameNotAllowed", ClientMethodTypes.JsString)]
		[NotifyParentProperty(true)]
		public string FileNameNotAllowed {
			get {
				return _FileNameNotAllowed;
			}
			set {
				_FileNameNotAllowed = value;
			}
		}


		private string _FileSizeTooSmall;
		[LocDefaultValue("messages_fileSizeTooSmall")]
		[Browsable(true)]
		[ClientMethod("fileSizeTooSmall", ClientMethodTypes.JsString)]
		[NotifyParentProperty(true)]
		public string FileSizeTooSmall {
			get {
				return _FileSizeTooSmall;
			}
			set {
				_FileSizeTooSmall = value;
			}
		}


		private string _FilesNotAdded;
		[LocDefaultValue("messages_filesNotAdded")]
		[Browsable(true)]
		[ClientMethod("filesNotAdded", ClientMethodTypes.JsString)]
		[NotifyParentProperty(true)]
		public string FilesNotAdded {
			get {
				return _FilesNotAdded;
			}
			set {
				_FilesNotAdded = value;
			}
		}


		private string _MaxFileCountExceeded;
		[LocDefaultValue("messages_maxFileCountExceeded")]
		[Browsable(true)]
		[ClientMethod("maxFileCountExceeded", ClientMethodTypes.JsString)]
		[NotifyParentProperty(true)]
		public string MaxFileCountExceeded {
			get {
				return _MaxFileCountExceeded;
			}
			set {
				_MaxFileCountExceeded = value;
			}
		}


		private string _MaxFileSizeExceeded;
		[LocDefaultValue("messages_maxFileSizeExceeded")]
		[Browsable(true)]
		[ClientMethod("maxFileSizeExceeded", ClientMethodTypes.JsString)]
		[NotifyParentProperty(true)]
		public string MaxFileSizeExceeded {
			get {
				return _MaxFileSizeExceeded;
			}
			set {
				_MaxFileSizeExceeded = value;
			}
		}


		private string _MaxTotalFileSizeExceeded;
		[LocDefaultValue("messages_maxTotalFileSizeExceeded")]
		[Browsable(true)]
		[ClientMethod("maxTotalFileSizeExceeded", ClientMethodTypes.JsString)]
		[NotifyParentProperty(true)]
		public string MaxTotalFileSizeExceeded {
			get {
				return _MaxTotalFileSizeExceeded;
			}
			set {
				_MaxTotalFileSizeExceeded = value;
			}
		}


		/// <summary>
		/// When adding a message, keep the property name, the LocDefaultValue key suffix and the
		/// ClientMethod name in step. For example, NoFileSystemAccessInSafari pairs with
		/// "messages_noFileSystemAccessInSafari" and "noFileSystemAccessInSafari".
		/// </summary>
		private string _NoFileSystemAccessInSafari;
		[LocDefaultValue("messages_noFileSystemAccessInSafari")]
		[Browsable(true)]
		[ClientMethod("noFileSystemAccessInSafari", ClientMethodTypes.JsString)]
		[NotifyParentProperty(true)]
		public string NoFileSystemAccessInSafari {
			get {
				return _NoFileSystemAccessInSafari;
			}
			set {
				_NoFileSystemAccessInSafari = value;
			}
		}


		private string _NoResponseFromServer;
		[LocDefaultValue("messages_noResponseFromServer")]
		[Browsable(true)]
		[ClientMethod("noResponseFromServer", ClientMethodTypes.JsString)]
		[NotifyParentProperty(true)]
		public string NoResponseFromServer {
			get {
				return _NoResponseFromServer;
			}
			set {
				_NoResponseFromServer = value;
			}
		}


		private string _ServerError;
		[LocDefaultValue("messages_serverError")]
		[Browsable(true)]
		[ClientMethod("serverError", ClientMethodTypes.JsString)]
		[NotifyParentProperty(true)]
		public string ServerError {
			get {
				return _ServerError;
			}
			set {
				_ServerError = value;
			}
		}


		private string _ServerNotFound;
		[LocDefaultValue("messages_serverNotFound")]
		[Browsable(true)]
		[ClientMethod("serverNotFound", ClientMethodTypes.JsString)]
		[NotifyParentProperty(true)]
		public string ServerNotFound {
			get {
				return _ServerNotFound;
			}
			set {
				_ServerNotFound = value;
			}
		}


		private string _UnexpectedError;
		[LocDefaultValue("messages_unexpectedError")]
		[Browsable(true)]
		[ClientMethod("unexpectedError", ClientMethodTypes.JsString)]
		[NotifyParentProperty(true)]
		public string UnexpectedError {
			get {
				return _UnexpectedError;
			}
			set {
				_UnexpectedError = value;
			}
		}


		private string _UploadCancelled;
		[LocDefaultValue("messages_uploadCancelled")]
		[Browsable(true)]
		[ClientMethod("uploadCancelled", ClientMethodTypes.JsString)]
		[NotifyParentProperty(true)]
		public string UploadCancelled {
			get {
				return _UploadCancelled;
			}
			set {
				_UploadCancelled = value;
			}
		}


		private string _UploadCompleted;
		[LocDefaultValue("messages_uploadCompleted")]
		[Browsable(true)]
		[ClientMethod("uploadCompleted", ClientMethodTypes.JsString)]
		[NotifyParentProperty(true)]
		public string UploadCompleted {
			get {
				return _UploadCompleted;
			}
			set {
				_UploadCompleted = value;
			}
		}


		private string _UploadFailed;
		[LocDefaultValue("messages_uploadFailed")]
		[Browsable(true)]
		[ClientMethod("uploadFailed", ClientMethodTypes.JsString)]
		[NotifyParentProperty(true)]
		public string UploadFailed {
			get {
				return _UploadFailed;
			}
			set {
				_UploadFailed = value;
			}
		}
		/// <summary>
		/// Because the constructor is internal, outside code can read and set these messages but
		/// cannot create a standalone Messages instance.
		/// </summary>
		internal Messages() {
		}
	}

	/// <summary>
	/// Unlike Messages, Metadata uses plain DefaultValue attributes. Each field is initialized to
	/// the same literal its attribute declares, so a new instance already reports its default
	/// values.
	/// </summary>
	[TypeConverter(typeof(Dalrivex.ImageUploader.Design.EmptyStringExpandableObjectConverter))]
	public class Metadata {

		/// <summary>
		/// The field initializer must match DefaultValue(""). The designer compares the current
		/// value against the attribute to decide whether the property is at its default, so a
		/// mismatch would make a fresh instance look modified.
		/// </summary>
		private string _AdditionalFormName = "";
		[DefaultValue("")]
		[Browsable(true)]
		[ClientMethod("additionalFormName", ClientMethodTypes.JsString)]
		[NotifyParentProperty(true)]
		public string AdditionalFormName {
			get {
				return _AdditionalFormName;
			}
			set {
				_AdditionalFormName = value;
			}
		}


		private string _Exif = "";
		[DefaultValue("")]
		[Browsable(true)]
		[ClientMethod("exif", ClientMethodTypes.JsString)]
		[NotifyParentProperty(true)]
		public string Exif {
			get {
				return _Exif;
			}
			set {
				_Exif = value;
			}
		}


		/// <summary>
		/// Hash, like Exif and Iptc, is only a string setting forwarded to the client as "hash". No
		/// hashing is computed anywhere in this code.
		/// </summary>
		private string _Hash = "";
		[DefaultValue("")]
		[Browsable(true)]
		[ClientMethod("hash", ClientMethodTypes.JsString)]
		[NotifyParentProperty(true)]
		public string Hash {
			get {
				return _Hash;
			}
			set {
				_Hash = value;
			}
		}


		private string _Iptc = "";
		[DefaultValue("")]
		[Browsable(true)]
		[ClientMethod("iptc", ClientMethodTypes.JsString)]
		[NotifyParentProperty(true)]
		public string Iptc {
			get {
				return _Iptc;
			}
			set {
				_Iptc = value;
			}
		}


		private string _UserAgent = "";
		[DefaultValue("")]
		[Browsable(true)]
		[ClientMethod("userAgent", ClientMethodTypes.JsString)]
		[NotifyParentProperty(true)]
		public string UserAgent {
			get {
				return _UserAgent;
			}
			set {
				_UserAgent = value;
			}
		}


		/// <summary>
		/// This is the only property here whose default is not empty: a single space, kept
		/// identical in the initializer and in DefaultValue(" "). Setting it to "" is allowed and
		/// simply no longer equals the declared default.
		/// </summary>
		private string _ValueSeparator = " ";
		[DefaultValue(" ")]
		[Browsable(true)]
		[ClientMethod("valueSeparator", ClientMethodTypes.JsString)]
		[NotifyParentProperty(true)]
		public string ValueSeparator {
			get {
				return _ValueSeparator;
			}
			set {
				_ValueSeparator = value;
			}
		}
		/// <summary>
		/// As with Messages, the internal constructor leaves creation of Metadata instances to code
		/// inside this assembly.
		/// </summary>
		internal Metadata() {
		}
	}
}
