/*
 * Holds the settings for a folder pane: caption strings, pixel-like sizes, sort and view enums, a
 * tile HTML template, and one nested ImageFormat object. Numeric fields start at values matching
 * their DefaultValue attributes, and the two captions take LocDefaultValue strings prefixed with
 * folderPane_. Setters store values without checks. The nested ImageFormat is created with the
 * pane and exposed only through a getter, so it lasts as long as the pane. Designers see every
 * property through Browsable and NotifyParentProperty.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Imaging;
using System.CodeDom;
using System.Resources;
using System.Security.Permissions;
using System.Web.UI.Design;
using System.Web.UI;
using Dalrivex.ImageUploader.Design;

namespace Dalrivex.ImageUploader
{
    [TypeConverter(typeof(EmptyStringExpandableObjectConverter))]
    public class FolderPane
    {
        /// <summary>
        /// This object is created once per pane, and there is no setter, so callers cannot replace
        /// it; they can only work with the instance the getter returns.
        /// </summary>
        private ImageFormat _FilterClearIconImageFormat = new ImageFormat();
        private String _FilterHintText;
        private String _HeaderText;
        /// <summary>
        /// Height, preview and tile sizes are plain Int32 values with no bounds: 300, 96, and a 210
        /// by 66 tile with a 48 preview, each matching its DefaultValue.
        /// </summary>
        private Int32 _Height = 300;
        private Int32 _PreviewSize = 96;
        /// <summary>
        /// The field is declared Boolean and the property bool; these are the same type. It starts
        /// true, matching DefaultValue(true).
        /// </summary>
        private Boolean _ShowAllowedItemsOnly = true;
        private PaneSortMode _SortMode = PaneSortMode.Name;
        private Int32 _TileHeight = 66;
        private Int32 _TilePreviewSize = 48;
        /// <summary>
        /// The template mixes HTML with the bracketed tokens [FileName], [FileType] and [FileSize].
        /// The identical literal appears in DefaultValue below, and the two must stay equal for
        /// designers to treat an untouched template as the default.
        /// </summary>
        private String _TileTemplate = "<p>[FileName]</p><p style=\"color: #555555\">[FileType] [FileSize]</p>";
        private Int32 _TileWidth = 210;
        /// <summary>
        /// With no initializer, this field holds PaneViewMode's zero value until it is set.
        /// </summary>
        private PaneViewMode _ViewMode;

        /// <summary>
        /// PersistenceMode.InnerProperty makes ASP.NET persist this value as a nested element in
        /// the control markup instead of as an attribute. It has no DefaultValue, so designers have
        /// nothing to compare it with.
        /// </summary>
        [ClientMethod("filterClearIconImageFormat", ClientMethodTypes.JsString)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public ImageFormat FilterClearIconImageFormat
        {
            get { return _FilterClearIconImageFormat; }
        }

        [LocDefaultValue("folderPane_filterHintText")]
        [ClientMethod("filterHintText", ClientMethodTypes.JsString)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public String FilterHintText
        {
            get { return _FilterHintText; }
            set { _FilterHintText = value; }
        }

        [LocDefaultValue("folderPane_headerText")]
        [ClientMethod("headerText", ClientMethodTypes.JsString)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public String HeaderText
        {
            get { return _HeaderText; }
            set { _HeaderText = value; }
        }

        [DefaultValue(300)]
        [ClientMethod("height", ClientMethodTypes.JsNumber)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public Int32 Height
        {
            get { return _Height; }
            set { _Height = value; }
        }

        [DefaultValue(96)]
        [ClientMethod("previewSize", ClientMethodTypes.JsNumber)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public Int32 PreviewSize
        {
            get { return _PreviewSize; }
            set { _PreviewSize = value; }
        }

        [DefaultValue(true)]
        [ClientMethod("showAllowedItemsOnly", ClientMethodTypes.JsBool)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public bool ShowAllowedItemsOnly
        {
            get { return _ShowAllowedItemsOnly; }
            set { _ShowAllowedItemsOnly = value; }
        }

        /// <summary>
        /// SortMode starts at PaneSortMode.Name in both the field and the attribute, and the setter
        /// accepts any value of the enum.
        /// </summary>
        [DefaultValue(PaneSortMode.Name)]
        [ClientMethod("sortMode", ClientMethodTypes.JsString)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public PaneSortMode SortMode
        {
            get { return _SortMode; }
            set { _SortMode = value; }
        }

        [DefaultValue(66)]
        [ClientMethod("tileHeight", ClientMethodTypes.JsNumber)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public Int32 TileHeight
        {
            get { return _TileHeight; }
            set { _TileHeight = value; }
        }

        [DefaultValue(48)]
        [ClientMethod("tilePreviewSize", ClientMethodTypes.JsNumber)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public Int32 TilePreviewSize
        {
            get { return _TilePreviewSize; }
            set { _TilePreviewSize = value; }
        }

        [DefaultValue("<p>[FileName]</p><p style=\"color: #555555\">[FileType] [FileSize]</p>")]
        [ClientMethod("tileTemplate", ClientMethodTypes.JsString)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public String TileTemplate
        {
            get { return _TileTemplate; }
            set { _TileTemplate = value; }
        }

        [DefaultValue(210)]
        [ClientMethod("tileWidth", ClientMethodTypes.JsNumber)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public Int32 TileWidth
        {
            get { return _TileWidth; }
            set { _TileWidth = value; }
        }

        [DefaultValue(PaneViewMode.Thumbnails)]
        [ClientMethod("viewMode", ClientMethodTypes.JsString)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public PaneViewMode ViewMode
        {
            get { return _ViewMode; }
            set { _ViewMode = value; }
        }

        /// <summary>
        /// Internal and empty: only the assembly can create a pane, and creating one allocates its
        /// ImageFormat through the field initializer.
        /// </summary>
        internal FolderPane()
        {
        }
    }
}
