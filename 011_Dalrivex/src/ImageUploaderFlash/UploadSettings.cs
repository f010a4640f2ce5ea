using System.ComponentModel;
using System.Web.UI;

using Dalrivex.ImageUploaderFlash.Design;

namespace Dalrivex.ImageUploaderFlash
{
    /// <summary>
    /// <para>Controls uploading process.</para>
    /// </summary>
    [TypeConverter(typeof(ImageUploader.Design.EmptyStringExpandableObjectConverter))]
    public sealed class UploadSettings
    {
        /// <summary>
        /// The constructor is internal, so only this assembly creates instances; pages configure
        /// the one the uploader control owns.
        /// </summary>
        internal UploadSettings()
        {
        }

        /// <summary>
        /// <para>Gets or sets url address that should be used to upload images.</para>
        /// </summary>
        [NotifyParentProperty(true)]
        [Browsable(true)]
        [DefaultValue(".")]
        [UrlProperty]
        [ClientMethod("actionUrl", ClientMethodTypes.JsString)]
        public string ActionUrl { get; set; } = ".";


        /// <summary>
        /// Zero is the default and is passed to the client unchanged as a number; the server does
        /// not check the range.
        /// </summary>
        private int _ChunkSize = 0;
        /// <summary>
        /// <para>Gets or sets the size of the buffer intermediate loadings, in bytes.</para>
        /// </summary>
        [Browsable(true)]
        [ClientMethod("chunkSize", ClientMethodTypes.JsNumber)]
        [DefaultValue(0)]
        [NotifyParentProperty(true)]
        public int ChunkSize
        {
            get { return _ChunkSize; }
            set { _ChunkSize = value; }
        }

        private bool _EnableInstantUpload = false;
        /// <summary>
        /// <para>Indicates that uploading should start immidiately when selecting images in the Open File Dialog.</para>
        /// </summary>
        [DefaultValue(false)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        [ClientMethod("enableInstantUpload", ClientMethodTypes.JsBool)]
        public bool EnableInstantUpload
        {
            get { return _EnableInstantUpload; }
            set { _EnableInstantUpload = value; }
        }

        /// <summary>
        /// Serialized to the client as a string, so the enum member names form part of the client
        /// contract.
        /// </summary>
        private ProgressBytesMode _ProgressBytesMode = ProgressBytesMode.ByPackageSize;

        /// <summary>
        /// Determines progress bytes mode.
        /// </summary>
        [NotifyParentProperty(true)]
        [DefaultValue(ProgressBytesMode.ByPackageSize)]
        [ClientMethod("progressBytesMode", ClientMethodTypes.JsString)]
        [Browsable(true)]
        public ProgressBytesMode ProgressBytesMode
        {
            get { return _ProgressBytesMode; }
            set { _ProgressBytesMode = value; }
        }

        /// <summary>
        /// An empty string is the default value, so no redirect is set unless a page assigns one.
        /// </summary>
        private string _RedirectUrl = "";
        /// <summary>
        /// <para>Gets or sets url address that should be used to redirect after uploading is finished.</para>
        /// </summary>
        [Browsable(true)]
        [NotifyParentProperty(true)]
        [ClientMethod("redirectUrl", ClientMethodTypes.JsString)]
        [DefaultValue("")]
        [UrlProperty]
        public string RedirectUrl
        {
            get { return _RedirectUrl; }
            set { _RedirectUrl = value; }
        }

        /// <summary>
        /// Sent to the client as a boolean; the server side reads file names exactly as they are
        /// posted.
        /// </summary>
        private bool _UrlEncodeFilenames;
        /// <summary>
        /// <para>Controls url encoding of the filenames.</para>
        /// </summary>
        [DefaultValue(false)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        [ClientMethod("urlEncodeFilenames", ClientMethodTypes.JsBool)]
        public bool UrlEncodeFilenames
        {
            get { return _UrlEncodeFilenames; }
            set { _UrlEncodeFilenames = value; }
        }
    }
}
