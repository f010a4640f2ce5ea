/*
 * Holds two strings for a delete-files dialog, a message and a title. Each property only reads or
 * writes its field and carries a LocDefaultValue string, a JsString ClientMethod name, and the
 * Browsable and NotifyParentProperty designer flags.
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
    public class DeleteFilesDialog
    {
        /// <summary>
        /// Both fields lack initializers, so each property is null until assigned.
        /// </summary>
        private String _Message;
        private String _TitleText;

        [LocDefaultValue("deleteFilesDialog_message")]
        [ClientMethod("message", ClientMethodTypes.JsString)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public String Message
        {
            get { return _Message; }
            set { _Message = value; }
        }

        [LocDefaultValue("deleteFilesDialog_titleText")]
        [ClientMethod("titleText", ClientMethodTypes.JsString)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public String TitleText
        {
            get { return _TitleText; }
            set { _TitleText = value; }
        }

        /// <summary>
        /// The internal constructor keeps code outside the assembly from creating instances.
        /// </summary>
        internal DeleteFilesDialog()
        {
        }
    }
}
