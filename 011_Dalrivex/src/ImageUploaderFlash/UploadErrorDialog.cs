/*
 * Holds four strings, for a title, a message and two button captions, each a plain property with a
 * ClientMethod name, the JsString tag and a LocDefaultValue key prefixed "uploadErrorDialog_". No
 * field has an initializer, so all four are null until set. The internal constructor limits
 * creation to this assembly.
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
	public class UploadErrorDialog
	{
		#region Fields

		private string _Title;
		private string _Message;
		private string _ShowDetailsButtonText;
		private string _HideDetailsButtonText;		

		#endregion

		#region Public Properties

		/// <summary>
		/// The ClientMethod name and the key suffix are the same word, here title, but they are
		/// written separately, so renaming one leaves the other as it was.
		/// </summary>
		[
		ClientMethod("title", ClientMethodTypes.JsString),
		LocDefaultValue("uploadErrorDialog_title"),
		NotifyParentProperty(true), System.ComponentModel.Browsable(true)
		]
		public string Title
		{
			get { return this._Title; }
			set { this._Title = value; }
		}

		[
		ClientMethod("message", ClientMethodTypes.JsString),
		LocDefaultValue("uploadErrorDialog_message"),
		NotifyParentProperty(true), System.ComponentModel.Browsable(true)
		]
		public string Message
		{
			get { return this._Message; }
			set { this._Message = value; }
		}

		[
		ClientMethod("showDetailsButtonText", ClientMethodTypes.JsString),
		LocDefaultValue("uploadErrorDialog_showDetailsButtonText"),
		NotifyParentProperty(true), System.ComponentModel.Browsable(true)
		]
		public string ShowDetailsButtonText
		{
			get { return this._ShowDetailsButtonText; }
			set { this._ShowDetailsButtonText = value; }
		}

		[
		ClientMethod("hideDetailsButtonText", ClientMethodTypes.JsString),
		LocDefaultValue("uploadErrorDialog_hideDetailsButtonText"),
		NotifyParentProperty(true), System.ComponentModel.Browsable(true)
		]
		public string HideDetailsButtonText
		{
			get { return this._HideDetailsButtonText; }
			set { this._HideDetailsButtonText = value; }
		}

		#endregion

		internal UploadErrorDialog()
		{
		}

	}
}
