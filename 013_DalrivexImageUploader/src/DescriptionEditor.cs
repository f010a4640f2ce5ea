/*
 * Holds the settings for a description editor: three caption strings and one length limit. Each
 * property only reads or writes its own field. The captions take LocDefaultValue strings prefixed
 * with descriptionEditor_, while the limit uses a plain DefaultValue and a JsNumber ClientMethod
 * tag.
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
    public class DescriptionEditor
    {
        private String _CancelHyperlinkText;
        /// <summary>
        /// Its field starts at 512, matching DefaultValue(512), unlike the caption fields, which
        /// start as null. The setter takes any Int32, zero or negative included.
        /// </summary>
        private Int32 _MaxTextLength = 512;
        private String _OrEscLabelText;
        private String _SaveButtonText;

        [LocDefaultValue("descriptionEditor_cancelHyperlinkText")]
        [ClientMethod("cancelHyperlinkText", ClientMethodTypes.JsString)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public String CancelHyperlinkText
        {
            get { return _CancelHyperlinkText; }
            set { _CancelHyperlinkText = value; }
        }

        [DefaultValue(512)]
        [ClientMethod("maxTextLength", ClientMethodTypes.JsNumber)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public Int32 MaxTextLength
        {
            get { return _MaxTextLength; }
            set { _MaxTextLength = value; }
        }

        [LocDefaultValue("descriptionEditor_orEscLabelText")]
        [ClientMethod("orEscLabelText", ClientMethodTypes.JsString)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public String OrEscLabelText
        {
            get { return _OrEscLabelText; }
            set { _OrEscLabelText = value; }
        }

        [LocDefaultValue("descriptionEditor_saveButtonText")]
        [ClientMethod("saveButtonText", ClientMethodTypes.JsString)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public String SaveButtonText
        {
            get { return _SaveButtonText; }
            set { _SaveButtonText = value; }
        }

        /// <summary>
        /// The constructor is internal and empty, so outside code cannot create instances, and
        /// MaxTextLength starts at 512.
        /// </summary>
        internal DescriptionEditor()
        {
        }
    }
}
