/*
 * Holds six column-header strings for a details view. Each property only reads or writes its own
 * private field, with no validation. Every property pairs a LocDefaultValue string,
 * detailsViewColumns_ plus the camel-cased name, with a JsString ClientMethod entry of that
 * camel-cased name, and is marked Browsable and NotifyParentProperty for designers.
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
    public class DetailsViewColumns
    {
        /// <summary>
        /// No field here has an initializer, so each header reads as null until it is assigned.
        /// </summary>
        private String _DimensionsText;
        private String _FileNameText;
        private String _FileSizeText;
        private String _FileTypeText;
        private String _InfoText;
        private String _LastModifiedText;

        /// <summary>
        /// Example of the naming rule: DimensionsText maps to dimensionsText and
        /// detailsViewColumns_dimensionsText.
        /// </summary>
        [LocDefaultValue("detailsViewColumns_dimensionsText")]
        [ClientMethod("dimensionsText", ClientMethodTypes.JsString)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public String DimensionsText
        {
            get { return _DimensionsText; }
            // Values are stored exactly as given, so an empty string stays empty and null stays
            // null.
            set { _DimensionsText = value; }
        }

        [LocDefaultValue("detailsViewColumns_fileNameText")]
        [ClientMethod("fileNameText", ClientMethodTypes.JsString)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public String FileNameText
        {
            get { return _FileNameText; }
            set { _FileNameText = value; }
        }

        [LocDefaultValue("detailsViewColumns_fileSizeText")]
        [ClientMethod("fileSizeText", ClientMethodTypes.JsString)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public String FileSizeText
        {
            get { return _FileSizeText; }
            set { _FileSizeText = value; }
        }

        [LocDefaultValue("detailsViewColumns_fileTypeText")]
        [ClientMethod("fileTypeText", ClientMethodTypes.JsString)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public String FileTypeText
        {
            get { return _FileTypeText; }
            set { _FileTypeText = value; }
        }

        /// <summary>
        /// InfoText follows the same pattern as the file columns and has no link to them.
        /// </summary>
        [LocDefaultValue("detailsViewColumns_infoText")]
        [ClientMethod("infoText", ClientMethodTypes.JsString)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public String InfoText
        {
            get { return _InfoText; }
            set { _InfoText = value; }
        }

        [LocDefaultValue("detailsViewColumns_lastModifiedText")]
        [ClientMethod("lastModifiedText", ClientMethodTypes.JsString)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public String LastModifiedText
        {
            get { return _LastModifiedText; }
            set { _LastModifiedText = value; }
        }

        /// <summary>
        /// The internal, empty constructor keeps creation inside the assembly and leaves all six
        /// headers null.
        /// </summary>
        internal DetailsViewColumns()
        {
        }
    }
}
