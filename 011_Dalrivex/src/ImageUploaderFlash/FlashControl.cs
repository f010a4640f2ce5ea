using System.Drawing;
using System.Drawing.Design;
using System.Web.UI;
using Dalrivex.ImageUploaderFlash.Design;

using System.ComponentModel;
using System.ComponentModel.Design;

namespace Dalrivex.ImageUploaderFlash
{
	/// <summary>
	/// Unsigned Flash applet which is used for uploading files to the web server. This control contains all uploader functionality and allow a user to add, to remove and to upload files.
    /// This control is also capable for working with standard file input element when it cannot use Flash plugin. 
	/// Emits code for embedding applet on a web page.
	/// </summary>
    [TypeConverter(typeof(ImageUploader.Design.EmptyStringExpandableObjectConverter))]
    public sealed class FlashControl : BaseClientControl
    {
        /// <summary>
        /// These defaults match the DefaultValue attributes, so unchanged values count as defaults.
        /// #ff869ca7 is ARGB 255, 134, 156, 167.
        /// </summary>
        internal FlashControl() : base()
        {
            BgColor = Color.FromArgb(255, 134, 156, 167);
            Wmode = "window";
            Quality = "high";
        }

        protected override string EmbedResourceName
        {
            // Manifest name of the embedded SWF. It must match the resource's full namespace path
            // exactly.
            get { return @"Dalrivex.ImageUploaderFlash.Resources.dalrivex.imageuploaderflash.swf"; }
        }

        [DefaultValue(null)]
        [UrlProperty]
		[ClientMethod("themeUrl")]
		[NotifyParentProperty(true)]
		public string ThemeUrl { get; set; }

		[DefaultValue(typeof(Color), "#ff869ca7")]
		[ClientMethod("bgColor")]
		[NotifyParentProperty(true)]
		public Color BgColor { get; set; }

		[DefaultValue("window")]
		[ClientMethod("wmode")]
		[NotifyParentProperty(true)]
		public string Wmode { get; set; }

		[DefaultValue("high")]
		[ClientMethod("quality")]
		[NotifyParentProperty(true)]
		public string Quality { get; set; }
    }
}
