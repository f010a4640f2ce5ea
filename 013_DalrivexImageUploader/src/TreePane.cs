using System.ComponentModel;
using Dalrivex.ImageUploader.Design;

namespace Dalrivex.ImageUploader
{
    /// <summary>
    /// Expanded in the designer like Restrictions, with each property passed to the client under
    /// its ClientMethod name.
    /// </summary>
    [TypeConverter(typeof(EmptyStringExpandableObjectConverter))]
    public class TreePane
    {
        #region Constructor

        internal TreePane()
        {

        }
        #endregion
        #region Properties

        /// <summary>
        /// Controls the width of the navigation pane.
        /// </summary>
        [ClientMethod("width", ClientMethodTypes.JsNumber)]
        [Browsable(true), DefaultValue(200), NotifyParentProperty(true)]
        public int Width
        {
            get
            {
                return _Width;
            }
            set
            {
                _Width = value;
            }
        }
        /// <summary>
        /// Starts at 200 to match DefaultValue(200), so an unchanged width is not persisted.
        /// </summary>
        private int _Width = 200;

        /// <summary>
        /// The default comes from the localized resource key in LocDefaultValue, not a literal, so
        /// no plain DefaultValue is given.
        /// </summary>
        [LocDefaultValue("treePane_titleText"), ClientMethod("titleText", ClientMethodTypes.JsString)]
        [Browsable(true), NotifyParentProperty(true)]
        public string TitleText
        {
            get
            {
                return _TitleText;
            }
            set { _TitleText = value; }
        }
        /// <summary>
        /// Left null here; any default text comes through LocDefaultValue.
        /// </summary>
        private string _TitleText;

        /// <summary>
        /// Specifies the text displayed to indicate the root directory in the navigation pane tree.
        /// </summary>
        [LocDefaultValue("treePane_unixFileSystemRootText"), ClientMethod("unixFileSystemRootText", ClientMethodTypes.JsString)]
        [Browsable(true), NotifyParentProperty(true)]
        public string UnixFileSystemRootText
        {
            get { return _UnixFileSystemRootText; }
            set { _UnixFileSystemRootText = value; }
        }
        private string _UnixFileSystemRootText;

        /// <summary>
        /// Specifies the text displayed to indicate the home directory in the navigation pane tree.
        /// </summary>
        [LocDefaultValue("treePane_unixHomeDirectoryText"), ClientMethod("unixHomeDirectoryText", ClientMethodTypes.JsString)]
        [Browsable(true), NotifyParentProperty(true)]
        public string UnixHomeDirectoryText
        {
            get { return _UnixHomeDirectoryText; }
            set { _UnixHomeDirectoryText = value; }
        }
        private string _UnixHomeDirectoryText;
        #endregion
    }
}
