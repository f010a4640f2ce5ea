using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Drawing.Imaging;
using System.CodeDom;
using System.Resources;
using System.Security.Permissions;
using ResizeQuality = Dalrivex.ImageUploader.ResizeQuality;

namespace Dalrivex.ImageUploaderFlash
{
    /// <summary>
    /// Holds the thumbnail conversion settings. Every field initializer must equal its DefaultValue
    /// attribute. The designer compares against that attribute to decide whether to write a value
    /// to markup, so a mismatch either writes defaults or drops real settings.
    /// </summary>
    public class Converter
    {
        /// <summary>
        /// Mode and Hash start as empty strings rather than null, which matches their DefaultValue
        /// of "".
        /// </summary>
        private string _Mode = "";
        private string _Hash = "";
        private bool _ThumbnailApplyCrop = true;
        /// <summary>
        /// The colour is parsed with the invariant converter from the same string the DefaultValue
        /// attribute uses, so both produce the same white Color.
        /// </summary>
        private Color _ThumbnailBgColor = (Color)new ColorConverter().ConvertFromInvariantString("#FFFFFF");
        private bool _ThumbnailCompressOversizedOnly = false;
        private bool _ThumbnailCopyExif = false;
        private bool _ThumbnailCopyIptc = true;
        private ThumbnailFitMode _ThumbnailFitMode = ThumbnailFitMode.Fit;
        /// <summary>
        /// The 96 here and ThumbnailWidth's 96 give a square default box.
        /// </summary>
        private int _ThumbnailHeight = 96;
        /// <summary>
        /// The JPEG quality defaults to 100. No range is enforced, so any int is passed to the
        /// client.
        /// </summary>
        private int _ThumbnailJpegQuality = 100;
        private bool _ThumbnailKeepColorSpace = false;
        private ResizeQuality _ThumbnailResizeQuality = ResizeQuality.Medium;
        /// <summary>
        /// Zero is the default, and no check rejects negative values.
        /// </summary>
        private int _ThumbnailResolution = 0;
        private string _ThumbnailWatermark = "";
        private int _ThumbnailWidth = 96;

        [DefaultValue("")]
        [ClientMethod("mode", ClientMethodTypes.JsString)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public string Mode
        {
            get { return _Mode; }
            set { _Mode = value; }
        }

        [DefaultValue("")]
        [ClientMethod("hash", ClientMethodTypes.JsString)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public string Hash
        {
            get { return _Hash; }
            set { _Hash = value; }
        }

        [DefaultValue(true)]
        [ClientMethod("thumbnailApplyCrop", ClientMethodTypes.JsBool)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public bool ThumbnailApplyCrop
        {
            get { return _ThumbnailApplyCrop; }
            set { _ThumbnailApplyCrop = value; }
        }

        /// <summary>
        /// The Color is sent under a JsString client type, so the script receives it as text rather
        /// than as a number.
        /// </summary>
        [DefaultValue(typeof(Color), "#FFFFFF")]
        [ClientMethod("thumbnailBgColor", ClientMethodTypes.JsString)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public Color ThumbnailBgColor
        {
            get { return _ThumbnailBgColor; }
            set { _ThumbnailBgColor = value; }
        }

        [DefaultValue(false)]
        [ClientMethod("thumbnailCompressOversizedOnly", ClientMethodTypes.JsBool)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public bool ThumbnailCompressOversizedOnly
        {
            get { return _ThumbnailCompressOversizedOnly; }
            set { _ThumbnailCompressOversizedOnly = value; }
        }

        [DefaultValue(false)]
        [ClientMethod("thumbnailCopyExif", ClientMethodTypes.JsBool)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public bool ThumbnailCopyExif
        {
            get { return _ThumbnailCopyExif; }
            set { _ThumbnailCopyExif = value; }
        }

        [DefaultValue(true)]
        [ClientMethod("thumbnailCopyIptc", ClientMethodTypes.JsBool)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public bool ThumbnailCopyIptc
        {
            get { return _ThumbnailCopyIptc; }
            set { _ThumbnailCopyIptc = value; }
        }

        /// <summary>
        /// Enum values such as ThumbnailFitMode go out as JsString, so renaming an enum member
        /// changes the string the client sees.
        /// </summary>
        [DefaultValue(ThumbnailFitMode.Fit)]
        [ClientMethod("thumbnailFitMode", ClientMethodTypes.JsString)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public ThumbnailFitMode ThumbnailFitMode
        {
            get { return _ThumbnailFitMode; }
            set { _ThumbnailFitMode = value; }
        }

        [DefaultValue(96)]
        [ClientMethod("thumbnailHeight", ClientMethodTypes.JsNumber)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public int ThumbnailHeight
        {
            get { return _ThumbnailHeight; }
            set { _ThumbnailHeight = value; }
        }

        [DefaultValue(100)]
        [ClientMethod("thumbnailJpegQuality", ClientMethodTypes.JsNumber)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public int ThumbnailJpegQuality
        {
            get { return _ThumbnailJpegQuality; }
            set { _ThumbnailJpegQuality = value; }
        }

        [DefaultValue(false)]
        [ClientMethod("thumbnailKeepColorSpace", ClientMethodTypes.JsBool)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public bool ThumbnailKeepColorSpace
        {
            get { return _ThumbnailKeepColorSpace; }
            set { _ThumbnailKeepColorSpace = value; }
        }

        [DefaultValue(ResizeQuality.Medium)]
        [ClientMethod("thumbnailResizeQuality", ClientMethodTypes.JsString)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public ResizeQuality ThumbnailResizeQuality
        {
            get { return _ThumbnailResizeQuality; }
            set { _ThumbnailResizeQuality = value; }
        }

        [DefaultValue(0)]
        [ClientMethod("thumbnailResolution", ClientMethodTypes.JsNumber)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public int ThumbnailResolution
        {
            get { return _ThumbnailResolution; }
            set { _ThumbnailResolution = value; }
        }

        [DefaultValue("")]
        [ClientMethod("thumbnailWatermark", ClientMethodTypes.JsString)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public string ThumbnailWatermark
        {
            get { return _ThumbnailWatermark; }
            set { _ThumbnailWatermark = value; }
        }

        [DefaultValue(96)]
        [ClientMethod("thumbnailWidth", ClientMethodTypes.JsNumber)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public int ThumbnailWidth
        {
            get { return _ThumbnailWidth; }
            set { _ThumbnailWidth = value; }
        }

        /// <summary>
        /// Unlike the text groups, this constructor is public, so code outside this assembly can
        /// create a Converter.
        /// </summary>
        public Converter()
        {
        }
    }
}
