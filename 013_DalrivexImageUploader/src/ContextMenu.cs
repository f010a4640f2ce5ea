/*
 * Stores twenty-four caption strings for a context menu, one private field per public property,
 * with getters and setters that only read and write that field. Every property carries the same
 * four attributes: a LocDefaultValue string built from contextMenu_ plus the camel-cased property
 * name, a ClientMethod entry with that same camel-cased name tagged JsString, Browsable(true) so
 * property grids list it, and NotifyParentProperty(true) so designers report an edit as a change
 * to the owning property. No property reads or writes another's field, so they may be set in any
 * order.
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
    /// <summary>
    /// The TypeConverter attribute makes TypeDescriptor and designers use
    /// EmptyStringExpandableObjectConverter for this class instead of the default converter.
    /// </summary>
    [TypeConverter(typeof(EmptyStringExpandableObjectConverter))]
    public class ContextMenu
    {
        /// <summary>
        /// No field in this class has an initializer, so every caption reads as null until it is
        /// assigned.
        /// </summary>
        private String _AddFilesText;
        private String _AddFolderText;
        private String _ArrangeByDimensionsText;
        private String _ArrangeByModifiedText;
        private String _ArrangeByNameText;
        private String _ArrangeByPathText;
        private String _ArrangeBySizeText;
        private String _ArrangeByText;
        private String _ArrangeByTypeText;
        private String _CheckAllText;
        private String _CheckText;
        private String _DetailsViewText;
        private String _EditText;
        private String _EditDescriptionText;
        private String _ListViewText;
        private String _NavigateToFolderText;
        private String _OpenText;
        private String _PasteText;
        private String _RemoveAllText;
        private String _RemoveText;
        private String _ThumbnailsViewText;
        private String _TilesViewText;
        private String _UncheckAllText;
        private String _UncheckText;

        /// <summary>
        /// Example of the naming rule that holds for every property here: AddFilesText maps to
        /// ClientMethod addFilesText and LocDefaultValue contextMenu_addFilesText.
        /// </summary>
        [LocDefaultValue("contextMenu_addFilesText")]
        [ClientMethod("addFilesText", ClientMethodTypes.JsString)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public String AddFilesText
        {
            // The getter returns the stored reference and does not fall back to the
            // LocDefaultValue string, so an unassigned caption reads as null.
            get { return _AddFilesText; }
            // Null and empty strings are stored as given; the setter does no trimming, copying or
            // validation.
            set { _AddFilesText = value; }
        }

        [LocDefaultValue("contextMenu_addFolderText")]
        [ClientMethod("addFolderText", ClientMethodTypes.JsString)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public String AddFolderText
        {
            get { return _AddFolderText; }
            set { _AddFolderText = value; }
        }

        /// <summary>
        /// Each ArrangeBy caption has its own field, so setting one of them leaves the others
        /// unchanged.
        /// </summary>
        [LocDefaultValue("contextMenu_arrangeByDimensionsText")]
        [ClientMethod("arrangeByDimensionsText", ClientMethodTypes.JsString)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public String ArrangeByDimensionsText
        {
            get { return _ArrangeByDimensionsText; }
            set { _ArrangeByDimensionsText = value; }
        }

        [LocDefaultValue("contextMenu_arrangeByModifiedText")]
        [ClientMethod("arrangeByModifiedText", ClientMethodTypes.JsString)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public String ArrangeByModifiedText
        {
            get { return _ArrangeByModifiedText; }
            set { _ArrangeByModifiedText = value; }
        }

        [LocDefaultValue("contextMenu_arrangeByNameText")]
        [ClientMethod("arrangeByNameText", ClientMethodTypes.JsString)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public String ArrangeByNameText
        {
            get { return _ArrangeByNameText; }
            set { _ArrangeByNameText = value; }
        }

        [LocDefaultValue("contextMenu_arrangeByPathText")]
        [ClientMethod("arrangeByPathText", ClientMethodTypes.JsString)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public String ArrangeByPathText
        {
            get { return _ArrangeByPathText; }
            set { _ArrangeByPathText = value; }
        }

        [LocDefaultValue("contextMenu_arrangeBySizeText")]
        [ClientMethod("arrangeBySizeText", ClientMethodTypes.JsString)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public String ArrangeBySizeText
        {
            get { return _ArrangeBySizeText; }
            set { _ArrangeBySizeText = value; }
        }

        /// <summary>
        /// ArrangeByText is a separate string from the six ArrangeBy...Text captions, and its names
        /// arrangeByText and contextMenu_arrangeByText do not collide with theirs.
        /// </summary>
        [LocDefaultValue("contextMenu_arrangeByText")]
        [ClientMethod("arrangeByText", ClientMethodTypes.JsString)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public String ArrangeByText
        {
            get { return _ArrangeByText; }
            set { _ArrangeByText = value; }
        }

        [LocDefaultValue("contextMenu_arrangeByTypeText")]
        [ClientMethod("arrangeByTypeText", ClientMethodTypes.JsString)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public String ArrangeByTypeText
        {
            get { return _ArrangeByTypeText; }
            set { _ArrangeByTypeText = value; }
        }

        /// <summary>
        /// CheckAllText, CheckText, UncheckAllText and UncheckText are four independent fields, so
        /// nothing pairs a check caption with its uncheck counterpart.
        /// </summary>
        [LocDefaultValue("contextMenu_checkAllText")]
        [ClientMethod("checkAllText", ClientMethodTypes.JsString)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public String CheckAllText
        {
            get { return _CheckAllText; }
            set { _CheckAllText = value; }
        }

        [LocDefaultValue("contextMenu_checkText")]
        [ClientMethod("checkText", ClientMethodTypes.JsString)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public String CheckText
        {
            get { return _CheckText; }
            set { _CheckText = value; }
        }

        /// <summary>
        /// The four view captions (details, list, thumbnails and tiles) are stored separately, and
        /// assigning one does not affect the other three.
        /// </summary>
        [LocDefaultValue("contextMenu_detailsViewText")]
        [ClientMethod("detailsViewText", ClientMethodTypes.JsString)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public String DetailsViewText
        {
            get { return _DetailsViewText; }
            set { _DetailsViewText = value; }
        }

        /// <summary>
        /// EditText and EditDescriptionText use the distinct names editText and
        /// editDescriptionText, so setting one leaves the other unchanged.
        /// </summary>
        [LocDefaultValue("contextMenu_editText")]
        [ClientMethod("editText", ClientMethodTypes.JsString)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public String EditText
        {
            get { return _EditText; }
            set { _EditText = value; }
        }

        [LocDefaultValue("contextMenu_editDescriptionText")]
        [ClientMethod("editDescriptionText", ClientMethodTypes.JsString)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public String EditDescriptionText
        {
            get { return _EditDescriptionText; }
            set { _EditDescriptionText = value; }
        }

        [LocDefaultValue("contextMenu_listViewText")]
        [ClientMethod("listViewText", ClientMethodTypes.JsString)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public String ListViewText
        {
            get { return _ListViewText; }
            set { _ListViewText = value; }
        }

        /// <summary>
        /// The getter and setter only read and write _NavigateToFolderText and do nothing else.
        /// </summary>
        [LocDefaultValue("contextMenu_navigateToFolderText")]
        [ClientMethod("navigateToFolderText", ClientMethodTypes.JsString)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public String NavigateToFolderText
        {
            get { return _NavigateToFolderText; }
            set { _NavigateToFolderText = value; }
        }

        [LocDefaultValue("contextMenu_openText")]
        [ClientMethod("openText", ClientMethodTypes.JsString)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public String OpenText
        {
            get { return _OpenText; }
            set { _OpenText = value; }
        }

        [LocDefaultValue("contextMenu_pasteText")]
        [ClientMethod("pasteText", ClientMethodTypes.JsString)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public String PasteText
        {
            get { return _PasteText; }
            set { _PasteText = value; }
        }

        /// <summary>
        /// RemoveAllText and RemoveText are separate fields, and neither is derived from the other.
        /// </summary>
        [LocDefaultValue("contextMenu_removeAllText")]
        [ClientMethod("removeAllText", ClientMethodTypes.JsString)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public String RemoveAllText
        {
            get { return _RemoveAllText; }
            set { _RemoveAllText = value; }
        }

        [LocDefaultValue("contextMenu_removeText")]
        [ClientMethod("removeText", ClientMethodTypes.JsString)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public String RemoveText
        {
            get { return _RemoveText; }
            set { _RemoveText = value; }
        }

        /// <summary>
        /// ThumbnailsViewText and TilesViewText follow the same camel-case and contextMenu_ prefix
        /// rule as every other caption here.
        /// </summary>
        [LocDefaultValue("contextMenu_thumbnailsViewText")]
        [ClientMethod("thumbnailsViewText", ClientMethodTypes.JsString)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public String ThumbnailsViewText
        {
            get { return _ThumbnailsViewText; }
            set { _ThumbnailsViewText = value; }
        }

        [LocDefaultValue("contextMenu_tilesViewText")]
        [ClientMethod("tilesViewText", ClientMethodTypes.JsString)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public String TilesViewText
        {
            get { return _TilesViewText; }
            set { _TilesViewText = value; }
        }

        [LocDefaultValue("contextMenu_uncheckAllText")]
        [ClientMethod("uncheckAllText", ClientMethodTypes.JsString)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public String UncheckAllText
        {
            get { return _UncheckAllText; }
            set { _UncheckAllText = value; }
        }

        /// <summary>
        /// Assigning an empty string here stores an empty string and does not turn it into null.
        /// </summary>
        [LocDefaultValue("contextMenu_uncheckText")]
        [ClientMethod("uncheckText", ClientMethodTypes.JsString)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public String UncheckText
        {
            get { return _UncheckText; }
            set { _UncheckText = value; }
        }

        /// <summary>
        /// Being internal, this constructor keeps code outside the assembly from creating
        /// instances. Its body is empty, so all twenty-four fields begin as null.
        /// </summary>
        internal ContextMenu()
        {
        }
    }
}
