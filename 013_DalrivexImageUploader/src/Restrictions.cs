/*
 * Holds the upload limits for file selection as plain settable properties: file masks, file
 * counts, byte sizes, image dimensions and a CMYK switch. Each property carries a ClientMethod
 * attribute that pairs it with a client-side name and a JS value kind. DefaultValue and
 * NotifyParentProperty shape how a designer shows and saves the object. None of the properties
 * depends on another, so they can be set in any order.
 */
using Dalrivex.ImageUploader.Design;
using System.ComponentModel;

namespace Dalrivex.ImageUploader
{
    /// <summary>
    /// The class-level TypeConverter names the converter a designer or property grid uses to show
    /// instances of this type.
    /// </summary>
    [TypeConverter(typeof(EmptyStringExpandableObjectConverter))]
    public class Restrictions
    {

        /// <summary>
        /// Internal, so only code in this assembly can create instances. Defaults come from the
        /// field initializers below, not from this body.
        /// </summary>
        internal Restrictions()
        {

        }
        #region Properties

        [ClientMethod("deniedFileMask", ClientMethodTypes.JsString)]
        [Browsable(true), DefaultValue(""), NotifyParentProperty(true)]
        public string DeniedFileMask
        {
            get { return _DeniedFileMask; }
            // Setters store whatever they are given. No range check, null check or min/max
            // ordering is applied here.
            set { _DeniedFileMask = value; }
        }
        /// <summary>
        /// The initializer must stay equal to DefaultValue(""). Designers compare against that
        /// attribute to decide whether a value needs saving and what Reset restores, so a mismatch
        /// would leave a changed value unsaved or reset to the wrong value.
        /// </summary>
        private string _DeniedFileMask = "";

        [DefaultValue(true), Browsable(true), NotifyParentProperty(true)]
        [ClientMethod("enableCmyk", ClientMethodTypes.JsBool)]
        public bool EnableCmyk
        {
            get { return _EnableCmyk; }
            set { _EnableCmyk = value; }
        }
        /// <summary>
        /// The initial true matches DefaultValue(true), the only boolean limit here.
        /// </summary>
        private bool _EnableCmyk = true;

        /// <summary>
        /// File mask. File mask can be specified in one of the two forms - plain mask and regular expression. 
        /// </summary>
        [ClientMethod("fileMask", ClientMethodTypes.JsString)]
        [Browsable(true), DefaultValue("*.*"), NotifyParentProperty(true)]
        public string FileMask
        {
            get { return _FileMask; }
            set { _FileMask = value; }
        }
        /// <summary>
        /// Starts as "*.*", matching its DefaultValue. The summary allows either a plain mask or a
        /// regular expression, and this class does not tell the two apart.
        /// </summary>
        private string _FileMask = "*.*";

        /// <summary>
        /// Maximum file count that can be selected. 
        /// </summary>
        [ClientMethod("maxFileCount", ClientMethodTypes.JsNumber)]
        [Browsable(true), DefaultValue(0), NotifyParentProperty(true)]
        public int MaxFileCount
        {
            get { return _MaxFileCount; }
            set { _MaxFileCount = value; }
        }
        /// <summary>
        /// Left at the int default of 0, which equals DefaultValue(0).
        /// </summary>
        private int _MaxFileCount;

        /// <summary>
        /// Maximum file size. 
        /// </summary>
        [ClientMethod("maxFileSize", ClientMethodTypes.JsString)]
        [Browsable(true), DefaultValue(0L), NotifyParentProperty(true)]
        public long MaxFileSize
        {
            get { return _MaxFileSize; }
            set { _MaxFileSize = value; }
        }
        /// <summary>
        /// Declared long, and its ClientMethod maps it to JsString rather than JsNumber. The other
        /// byte-size limits do the same, while the int count and pixel limits map to JsNumber.
        /// </summary>
        private long _MaxFileSize;

        /// <summary>
        /// Maximum image height. 
        /// </summary>
        [ClientMethod("maxImageHeight", ClientMethodTypes.JsNumber)]
        [Browsable(true), DefaultValue(0), NotifyParentProperty(true)]
        public int MaxImageHeight
        {
            get { return _MaxImageHeight; }
            set { _MaxImageHeight = value; }
        }
        private int _MaxImageHeight;

        /// <summary>
        /// Maximum image width. 
        /// </summary>
        [ClientMethod("maxImageWidth", ClientMethodTypes.JsNumber)]
        [Browsable(true), DefaultValue(0), NotifyParentProperty(true)]
        public int MaxImageWidth
        {
            get { return _MaxImageWidth; }
            set { _MaxImageWidth = value; }
        }
        private int _MaxImageWidth;

        /// <summary>
        /// Maximum total size of selected files. 
        /// </summary>
        [ClientMethod("maxTotalFileSize", ClientMethodTypes.JsString)]
        [Browsable(true), DefaultValue(0L), NotifyParentProperty(true)]
        public long MaxTotalFileSize
        {
            get { return _MaxTotalFileSize; }
            set { _MaxTotalFileSize = value; }
        }
        /// <summary>
        /// Same long-to-JsString mapping as MaxFileSize.
        /// </summary>
        private long _MaxTotalFileSize;

        /// <summary>
        /// Minimum file count that can be selected. 
        /// </summary>
        [ClientMethod("minFileCount", ClientMethodTypes.JsNumber)]
        [Browsable(true), DefaultValue(1), NotifyParentProperty(true)]
        public int MinFileCount
        {
            get { return _MinFileCount; }
            set { _MinFileCount = value; }
        }
        /// <summary>
        /// Initialized to 1 to match DefaultValue(1). It is the only numeric limit whose default is
        /// non-zero.
        /// </summary>
        private int _MinFileCount = 1;

        /// <summary>
        /// Minimum file size. 
        /// </summary>
        [ClientMethod("minFileSize", ClientMethodTypes.JsString)]
        [Browsable(true), DefaultValue(0L), NotifyParentProperty(true)]
        public long MinFileSize
        {
            get { return _MinFileSize; }
            set { _MinFileSize = value; }
        }
        private long _MinFileSize;

        /// <summary>
        /// Minimum image height. 
        /// </summary>
        [ClientMethod("minImageHeight", ClientMethodTypes.JsNumber)]
        [Browsable(true), DefaultValue(0), NotifyParentProperty(true)]
        public int MinImageHeight
        {
            get { return _MinImageHeight; }
            set { _MinImageHeight = value; }
        }
        private int _MinImageHeight;

        /// <summary>
        /// Minimum image width. 
        /// </summary>
        [ClientMethod("minImageWidth", ClientMethodTypes.JsNumber)]
        [Browsable(true), DefaultValue(0), NotifyParentProperty(true)]
        public int MinImageWidth
        {
            get { return _MinImageWidth; }
            set { _MinImageWidth = value; }
        }
        /// <summary>
        /// Like the other pixel limits, this starts at 0, in step with its DefaultValue(0).
        /// </summary>
        private int _MinImageWidth;
        #endregion
    }
}
