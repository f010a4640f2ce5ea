/*
 * Holds six caption strings for an authentication dialog. Each public property only reads or
 * writes its own private field, with no checks or side effects. Every property carries the same
 * four attributes: a LocDefaultValue string, a ClientMethod name tagged JsString, Browsable(true)
 * so property grids list it, and NotifyParentProperty(true) so designers report a change as a
 * change of the owning property.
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
    /// TypeDescriptor and designers use EmptyStringExpandableObjectConverter as this type's
    /// converter instead of the default one for a class.
    /// </summary>
    [TypeConverter(typeof(EmptyStringExpandableObjectConverter))]
    public class AuthenticationDialog
    {
        /// <summary>
        /// None of the six fields has an initializer, so each property returns null until something
        /// assigns it.
        /// </summary>
        private String _CancelButtonText;
        private String _LoginText;
        private String _OkButtonText;
        private String _PasswordText;
        private String _RealmText;
        private String _Text;

        /// <summary>
        /// In every property here the LocDefaultValue argument is authenticationDialog_ plus the
        /// ClientMethod name, so cancelButtonText gives authenticationDialog_cancelButtonText.
        /// </summary>
        [LocDefaultValue("authenticationDialog_cancelButtonText")]
        [ClientMethod("cancelButtonText", ClientMethodTypes.JsString)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public String CancelButtonText
        {
            get { return _CancelButtonText; }
            // The setter stores null, an empty string or any other text exactly as given, with
            // nothing trimmed or validated.
            set { _CancelButtonText = value; }
        }

        [LocDefaultValue("authenticationDialog_loginText")]
        [ClientMethod("loginText", ClientMethodTypes.JsString)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public String LoginText
        {
            get { return _LoginText; }
            set { _LoginText = value; }
        }

        [LocDefaultValue("authenticationDialog_okButtonText")]
        [ClientMethod("okButtonText", ClientMethodTypes.JsString)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public String OkButtonText
        {
            get { return _OkButtonText; }
            set { _OkButtonText = value; }
        }

        [LocDefaultValue("authenticationDialog_passwordText")]
        [ClientMethod("passwordText", ClientMethodTypes.JsString)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public String PasswordText
        {
            get { return _PasswordText; }
            set { _PasswordText = value; }
        }

        [LocDefaultValue("authenticationDialog_realmText")]
        [ClientMethod("realmText", ClientMethodTypes.JsString)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public String RealmText
        {
            get { return _RealmText; }
            set { _RealmText = value; }
        }

        [LocDefaultValue("authenticationDialog_text")]
        [ClientMethod("text", ClientMethodTypes.JsString)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public String Text
        {
            get { return _Text; }
            set { _Text = value; }
        }

        /// <summary>
        /// Code outside the assembly cannot construct this class. The body is empty, so every field
        /// starts as null.
        /// </summary>
        internal AuthenticationDialog()
        {
        }
    }
}
