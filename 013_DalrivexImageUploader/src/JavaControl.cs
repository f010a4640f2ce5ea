using System.ComponentModel;
using Dalrivex.ImageUploader.Resources;
using Dalrivex.ImageUploader.Design;

namespace Dalrivex.ImageUploader
{
	/// <summary>
	/// Java client settings. The embedded jar is served as the control's client binary.
	/// </summary>
	[TypeConverter(typeof(EmptyStringExpandableObjectConverter))]
	public sealed class JavaControl : BaseClientControl
	{
		private string _className = "com.dalrivex.imageuploader.ImageUploader.class";
		private bool _cached = true;

		internal JavaControl() { }

		protected override string EmbedResourceName
		{
			get { return "Dalrivex.ImageUploader.Resources.Uploader8.jar"; }
		}

		/// <summary>
		/// DefaultValue must stay equal to _className's initializer.
		/// </summary>
		[
		NotifyParentProperty(true),
		DefaultValue("com.dalrivex.imageuploader.ImageUploader.class"),
		ClientMethod("className")
		]
		public string ClassName
		{
			get { return _className; }
			set { _className = value; }
		}

		[
		NotifyParentProperty(true),
		DefaultValue(true),
		ClientMethod("cached")
		]
		public bool Cached
		{
			get { return _cached; }
			set { _cached = value; }
		}
	}
}
