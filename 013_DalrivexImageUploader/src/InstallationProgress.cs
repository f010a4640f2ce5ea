/*
 * Holds the server-side settings for an uploader's installation progress screens, plus two nested
 * settings objects. InstallationProgress fills its localized text properties from their
 * LocDefaultValue attributes when it is constructed. At PreRender it registers the uploader script
 * resources on its target Uploader and attaches a PreRender client event. That event's script
 * creates a client installationProgress object and calls one setter for each property whose value
 * differs from its DefaultValue. ClientMethod attributes give each setter's name and how the value
 * is written. InformationBar and ImageEditor are property holders with internal constructors.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Web.UI;
using System.Web.UI.Design;

namespace Dalrivex.ImageUploader
{
    /// <summary>
    /// Holds three colours and a close-icon image format. Each colour field starts at the same hex
    /// value its DefaultValue names, so a fresh instance shows no changed colour. The constructor
    /// is internal, so only code in this assembly creates instances.
    /// </summary>
    [System.ComponentModel.TypeConverter(typeof(Dalrivex.ImageUploader.Design.EmptyStringExpandableObjectConverter))]
    public class InformationBar
    {
        /// <summary>
        /// One converter, shared by all instances, turns the hex strings below into Color values; a
        /// leading # is read as an RGB hex value.
        /// </summary>
        private static readonly TypeConverter _colorConverter = TypeDescriptor.GetConverter(typeof(Color));
        /// <summary>
        /// Parsed each time an instance is created. This value must keep the same hex value as the
        /// DefaultValue on ErrorColor, or a property grid would show the starting colour as
        /// changed. The same holds for the next two fields.
        /// </summary>
        private Color _errorColor = (Color)_colorConverter.ConvertFromInvariantString("#f14b54");
        private Color _messageColor = (Color)_colorConverter.ConvertFromInvariantString("#a3ffa8");
        private Color _warningColor = (Color)_colorConverter.ConvertFromInvariantString("#fde2a6");
        /// <summary>
        /// Created once here and exposed get-only, so markup and designers set the properties of
        /// this same instance rather than replacing it.
        /// </summary>
        private ImageFormat _closeIconImageFormat = new ImageFormat();

        internal InformationBar()
        {
        }

        /// <summary>
        /// InnerProperty persistence writes this object as a nested element in the control markup,
        /// not as an attribute.
        /// </summary>
        [NotifyParentProperty(true)]
        [Browsable(true)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [ClientMethod("closeIconImageFormat", ClientMethodTypes.JsString)]
        public ImageFormat CloseIconImageFormat { get { return _closeIconImageFormat; } }

        /// <summary>
        /// DefaultValue converts its string through the Color converter, so a property grid can
        /// compare against the field's starting colour and reset to it.
        /// </summary>
        [DefaultValue(typeof(Color), "#f14b54")]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        [ClientMethod("errorColor", ClientMethodTypes.JsString)]
        public Color ErrorColor
        {
            get
            {
                return _errorColor;
            }
            set
            {
                _errorColor = value;
            }
        }

        [DefaultValue(typeof(Color), "#a3ffa8")]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        [ClientMethod("messageColor", ClientMethodTypes.JsString)]
        public System.Drawing.Color MessageColor
        {
            get
            {
                return _messageColor;
            }
            set
            {
                _messageColor = value;
            }
        }

        [DefaultValue(typeof(Color), "#fde2a6")]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        [ClientMethod("warningColor", ClientMethodTypes.JsString)]
        public System.Drawing.Color WarningColor
        {
            get
            {
                return _warningColor;
            }
            set
            {
                _warningColor = value;
            }
        }
    }

    /// <summary>
    /// Groups button images, button texts and crop settings. ParseChildren(true) with
    /// PersistChildren(false) makes nested markup set these properties instead of adding child
    /// controls.
    /// </summary>
    [TypeConverter(typeof(Dalrivex.ImageUploader.Design.EmptyStringExpandableObjectConverter))]
    [ParseChildren(true)]
    [PersistChildren(false)]
    public class ImageEditor
    {
        /// <summary>
        /// Each ImageFormat is made once at construction and exposed get-only, so settings go into
        /// that object's own properties.
        /// </summary>
        private ImageFormat _cancelButtonImageFormat = new ImageFormat();
        /// <summary>
        /// Text fields that carry LocDefaultValue have no initializer and stay null until something
        /// assigns them. The attribute holds the key of their localized default.
        /// </summary>
        private string _cancelButtonText;
        private ImageFormat _cancelCropButtonImageFormat = new ImageFormat();
        private string _cancelCropButtonText;
        private ImageFormat _cropButtonImageFormat = new ImageFormat();
        private string _cropButtonText;
        /// <summary>
        /// Starts at 50 to match DefaultValue(50). If the two differed, a property grid would show
        /// the starting value as changed.
        /// </summary>
        private int _cropMinSize = 50;
        /// <summary>
        /// Empty rather than null, to match DefaultValue("").
        /// </summary>
        private string _cropRatio = "";
        private string _descriptionHintText;
        /// <summary>
        /// Starts true, matching DefaultValue(true).
        /// </summary>
        private bool _enableCrop = true;
        private ImageFormat _rotateButtonImageFormat = new ImageFormat();
        private string _rotateButtonText;
        private ImageFormat _saveButtonImageFormat = new ImageFormat();
        private string _saveButtonText;

        /// <summary>
        /// Internal, so instances come only from code in this assembly.
        /// </summary>
        internal ImageEditor()
        {
        }

        [NotifyParentProperty(true)]
        [Browsable(true)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [ClientMethod("cancelButtonImageFormat", ClientMethodTypes.JsString)]
        public ImageFormat CancelButtonImageFormat { get { return _cancelButtonImageFormat; } }

        [NotifyParentProperty(true)]
        [Browsable(true)]
        [ClientMethod("cancelButtonText", ClientMethodTypes.JsString)]
        [LocDefaultValue("imageEditor_cancelButtonText")]
        public string CancelButtonText
        {
            get
            {
                return _cancelButtonText;
            }
            set
            {
                _cancelButtonText = value;
            }
        }

        [NotifyParentProperty(true)]
        [Browsable(true)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [ClientMethod("cancelCropButtonImageFormat", ClientMethodTypes.JsString)]
        public ImageFormat CancelCropButtonImageFormat { get { return _cancelCropButtonImageFormat; } }

        [NotifyParentProperty(true)]
        [Browsable(true)]
        [ClientMethod("cancelCropButtonText", ClientMethodTypes.JsString)]
        [LocDefaultValue("imageEditor_cancelCropButtonText")]
        public string CancelCropButtonText
        {
            get
            {
                return _cancelCropButtonText;
            }
            set
            {
                _cancelCropButtonText = value;
            }
        }

        [NotifyParentProperty(true)]
        [Browsable(true)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [ClientMethod("cropButtonImageFormat", ClientMethodTypes.JsString)]
        public ImageFormat CropButtonImageFormat { get { return _cropButtonImageFormat; } }

        [NotifyParentProperty(true)]
        [Browsable(true)]
        [ClientMethod("cropButtonText", ClientMethodTypes.JsString)]
        [LocDefaultValue("imageEditor_cropButtonText")]
        public string CropButtonText
        {
            get
            {
                return _cropButtonText;
            }
            set
            {
                _cropButtonText = value;
            }
        }

        [NotifyParentProperty(true)]
        [Browsable(true)]
        [DefaultValue(50)]
        [ClientMethod("cropMinSize", ClientMethodTypes.JsNumber)]
        public int CropMinSize
        {
            get
            {
                return _cropMinSize;
            }
            set
            {
                _cropMinSize = value;
            }
        }

        [NotifyParentProperty(true)]
        [Browsable(true)]
        [DefaultValue("")]
        [ClientMethod("cropRatio", ClientMethodTypes.JsString)]
        public string CropRatio
        {
            get
            {
                return _cropRatio;
            }
            set
            {
                _cropRatio = value;
            }
        }

        [NotifyParentProperty(true)]
        [Browsable(true)]
        [ClientMethod("descriptionHintText", ClientMethodTypes.JsString)]
        [LocDefaultValue("imageEditor_descriptionHintText")]
        public string DescriptionHintText
        {
            get
            {
                return _descriptionHintText;
            }
            set
            {
                _descriptionHintText = value;
            }
        }

        [NotifyParentProperty(true)]
        [Browsable(true)]
        [DefaultValue(true)]
        [ClientMethod("enableCrop", ClientMethodTypes.JsBool)]
        public bool EnableCrop
        {
            get
            {
                return _enableCrop;
            }
            set
            {
                _enableCrop = value;
            }
        }

        [NotifyParentProperty(true)]
        [Browsable(true)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [ClientMethod("rotateButtonImageFormat", ClientMethodTypes.JsString)]
        public ImageFormat RotateButtonImageFormat { get { return _rotateButtonImageFormat; } }

        [NotifyParentProperty(true)]
        [Browsable(true)]
        [ClientMethod("rotateButtonText", ClientMethodTypes.JsString)]
        [LocDefaultValue("imageEditor_rotateButtonText")]
        public string RotateButtonText
        {
            get
            {
                return _rotateButtonText;
            }
            set
            {
                _rotateButtonText = value;
            }
        }

        [NotifyParentProperty(true)]
        [Browsable(true)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [ClientMethod("saveButtonImageFormat", ClientMethodTypes.JsString)]
        public ImageFormat SaveButtonImageFormat { get { return _saveButtonImageFormat; } }

        [NotifyParentProperty(true)]
        [Browsable(true)]
        [ClientMethod("saveButtonText", ClientMethodTypes.JsString)]
        [LocDefaultValue("imageEditor_saveButtonText")]
        public string SaveButtonText
        {
            get
            {
                return _saveButtonText;
            }
            set
            {
                _saveButtonText = value;
            }
        }
    }

    /// <summary>
    /// Attaches to an Uploader obtained through the base class's TargetControl. The extender
    /// renders nothing itself; it only adds scripts and a client event to that target.
    /// ParseChildren(true) and PersistChildren(false) make nested markup set properties rather than
    /// add child controls.
    /// </summary>
    [Designer(typeof(Dalrivex.ImageUploader.Design.InstallationProgressDesigner))]
    [PersistChildren(false)]
    [ParseChildren(true)]
    [NonVisualControl]
    [DefaultProperty("TargetControlID")]
    public class InstallationProgress : BaseUploaderExtender
    {
        /// <summary>
        /// Embedded resource names. The minified script is used normally, and the readable one when
        /// the uploader's DebugScriptLevel is above zero.
        /// </summary>
        internal const string InstallationProgressScript = "Dalrivex.ImageUploader.Resources.dalrivex.uploader.installationprogress.min.js";
        internal const string InstallationProgressScriptDbg = "Dalrivex.ImageUploader.Resources.dalrivex.uploader.installationprogress.js";
        /// <summary>
        /// Format string whose {0} receives the language code from LanguageCodeAttribute, giving
        /// one localization resource per language.
        /// </summary>
        internal const string LangScript = "Dalrivex.ImageUploader.Resources.dalrivex.uploader.{0}_localization.js";


        /// <summary>
        /// Starts empty to match its DefaultValue, so an untouched value emits no client call.
        /// </summary>
        private string _AltInstallerHtml = "";
        /// <summary>
        /// Localized text fields start null. The constructor fills them from their LocDefaultValue
        /// attributes.
        /// </summary>
        private string _BeforeIE6XPSP2InstructionsHtml;
        private string _BeforeIE6XPSP2ProgressHtml;
        private string _CommonHtml;
        private string _IE6XPSP2InstructionsHtml;
        private string _IE6XPSP2ProgressHtml;
        private string _IE7InstructionsHtml;
        private string _IE7ProgressHtml;
        private string _IE8InstructionsHtml;
        private string _IE8ProgressHtml;
        private string _IE9InstructionsHtml;
        private string _IE9ProgressHtml;
        /// <summary>
        /// Both CSS class fields start empty to match DefaultValue(""). Only a non-empty class is
        /// sent to the client.
        /// </summary>
        private string _InstructionsCssClass = "";
        private string _ProgressCssClass = "";
        private string _ProgressHtml;
        private string _ChromeProgressHtml;
        /// <summary>
        /// Relative URL equal to its DefaultValue text. Only a different URL is sent to the client.
        /// </summary>
        private string _ProgressImageUrl = "Scripts/InstallationProgress.gif";
        /// <summary>
        /// Both screens start enabled. False is the only value that emits a call, for example
        /// ip.showInstallationScreen(false).
        /// </summary>
        private bool _ShowInstallationScreen = true;
        private bool _ShowDownloadingScreen = true;
        private string _UpdateInstructions;

        [Browsable(true)]
        [DefaultValue("")]
        [NotifyParentProperty(true)]
        [ClientMethod("altInstallerHtml", ClientMethodTypes.JsString)]
        public string AltInstallerHtml
        {
            get { return _AltInstallerHtml; }
            set { _AltInstallerHtml = value; }
        }

        [Browsable(true)]
        [NotifyParentProperty(true)]
        [LocDefaultValue("ip__beforeIE6XPSP2InstructionsHtml")]
        [ClientMethod("beforeIE6XPSP2InstructionsHtml", ClientMethodTypes.JsString)]
        public string BeforeIE6XPSP2InstructionsHtml
        {
            get { return _BeforeIE6XPSP2InstructionsHtml; }
            set { _BeforeIE6XPSP2InstructionsHtml = value; }
        }

        [Browsable(true)]
        [NotifyParentProperty(true)]
        [LocDefaultValue("ip__beforeIE6XPSP2ProgressHtml")]
        [ClientMethod("beforeIE6XPSP2ProgressHtml", ClientMethodTypes.JsString)]
        public string BeforeIE6XPSP2ProgressHtml
        {
            get { return _BeforeIE6XPSP2ProgressHtml; }
            set { _BeforeIE6XPSP2ProgressHtml = value; }
        }

        [Browsable(true)]
        [ClientMethod("commonHtml", ClientMethodTypes.JsString)]
        [NotifyParentProperty(true)]
        [LocDefaultValue("ip__commonHtml")]
        public string CommonHtml
        {
            get { return _CommonHtml; }
            set { _CommonHtml = value; }
        }

        [Browsable(true)]
        [NotifyParentProperty(true)]
        [LocDefaultValue("ip__IE6XPSP2InstructionsHtml")]
        [ClientMethod("IE6XPSP2InstructionsHtml", ClientMethodTypes.JsString)]
        public string IE6XPSP2InstructionsHtml
        {
            get { return _IE6XPSP2InstructionsHtml; }
            set { _IE6XPSP2InstructionsHtml = value; }
        }

        [Browsable(true)]
        [NotifyParentProperty(true)]
        [LocDefaultValue("ip__IE6XPSP2ProgressHtml")]
        [ClientMethod("IE6XPSP2ProgressHtml", ClientMethodTypes.JsString)]
        public string IE6XPSP2ProgressHtml
        {
            get { return _IE6XPSP2ProgressHtml; }
            set { _IE6XPSP2ProgressHtml = value; }
        }

        [Browsable(true)]
        [NotifyParentProperty(true)]
        [LocDefaultValue("ip__IE7InstructionsHtml")]
        [ClientMethod("IE7InstructionsHtml", ClientMethodTypes.JsString)]
        public string IE7InstructionsHtml
        {
            get { return _IE7InstructionsHtml; }
            set { _IE7InstructionsHtml = value; }
        }

        [Browsable(true)]
        [NotifyParentProperty(true)]
        [LocDefaultValue("ip__IE7ProgressHtml")]
        [ClientMethod("IE7ProgressHtml", ClientMethodTypes.JsString)]
        public string IE7ProgressHtml
        {
            get { return _IE7ProgressHtml; }
            set { _IE7ProgressHtml = value; }
        }

        [Browsable(true)]
        [NotifyParentProperty(true)]
        [LocDefaultValue("ip__IE8InstructionsHtml")]
        [ClientMethod("IE8InstructionsHtml", ClientMethodTypes.JsString)]
        public string IE8InstructionsHtml
        {
            get { return _IE8InstructionsHtml; }
            set { _IE8InstructionsHtml = value; }
        }

        [Browsable(true)]
        [NotifyParentProperty(true)]
        [LocDefaultValue("ip__IE8ProgressHtml")]
        [ClientMethod("IE8ProgressHtml", ClientMethodTypes.JsString)]
        public string IE8ProgressHtml
        {
            get { return _IE8ProgressHtml; }
            set { _IE8ProgressHtml = value; }
        }

        [Browsable(true)]
        [NotifyParentProperty(true)]
        [LocDefaultValue("ip__IE9InstructionsHtml")]
        [ClientMethod("IE9InstructionsHtml", ClientMethodTypes.JsString)]
        public string IE9InstructionsHtml
        {
            get { return _IE9InstructionsHtml; }
            set { _IE9InstructionsHtml = value; }
        }

        [Browsable(true)]
        [NotifyParentProperty(true)]
        [LocDefaultValue("ip__IE9ProgressHtml")]
        [ClientMethod("IE9ProgressHtml", ClientMethodTypes.JsString)]
        public string IE9ProgressHtml
        {
            get { return _IE9ProgressHtml; }
            set { _IE9ProgressHtml = value; }
        }

        [Browsable(true)]
        [NotifyParentProperty(true)]
        [DefaultValue("")]
        [ClientMethod("instructionsCssClass", ClientMethodTypes.JsString)]
        public string InstructionsCssClass
        {
            get { return _InstructionsCssClass; }
            set { _InstructionsCssClass = value; }
        }

        [Browsable(true)]
        [NotifyParentProperty(true)]
        [DefaultValue("")]
        [ClientMethod("progressCssClass", ClientMethodTypes.JsString)]
        public string ProgressCssClass
        {
            get { return _ProgressCssClass; }
            set { _ProgressCssClass = value; }
        }

        [Browsable(true)]
        [NotifyParentProperty(true)]
        [LocDefaultValue("ip__progressHtml")]
        [ClientMethod("progressHtml", ClientMethodTypes.JsString)]
        public string ProgressHtml
        {
            get { return _ProgressHtml; }
            set { _ProgressHtml = value; }
        }

        [Browsable(true)]
        [NotifyParentProperty(true)]
        [LocDefaultValue("ip__chromeProgressHtml")]
        [ClientMethod("chromeProgressHtml", ClientMethodTypes.JsString)]
        public string ChromeProgressHtml
        {
            get { return _ChromeProgressHtml; }
            set { _ChromeProgressHtml = value; }
        }
        
        [Browsable(true)]
        [NotifyParentProperty(true)]
        [DefaultValue("Scripts/InstallationProgress.gif")]
        [ClientMethod("progressImageUrl", ClientMethodTypes.JsString)]
        public string ProgressImageUrl
        {
            get { return _ProgressImageUrl; }
            set { _ProgressImageUrl = value; }
        }


        [Browsable(true)]
        [NotifyParentProperty(true)]
        [DefaultValue(true)]
        [ClientMethod("showInstallationScreen", ClientMethodTypes.JsBool)]
        public bool ShowInstallationScreen
        {
            get { return _ShowInstallationScreen; }
            set { _ShowInstallationScreen = value; }
        }

        [Browsable(true)]
        [NotifyParentProperty(true)]
        [DefaultValue(true)]
        [ClientMethod("showDownloadingScreen", ClientMethodTypes.JsBool)]
        public bool ShowDownloadingScreen
        {
            get { return _ShowDownloadingScreen; }
            set { _ShowDownloadingScreen = value; }
        }

        [Browsable(true)]
        [NotifyParentProperty(true)]
        [LocDefaultValue("ip__updateInstructions")]
        [ClientMethod("updateInstructions", ClientMethodTypes.JsString)]
        public string UpdateInstructions
        {
            get { return _UpdateInstructions; }
            set { _UpdateInstructions = value; }
        }

        /// <summary>
        /// Fills each property found with a LocDefaultValue attribute with the text for the current
        /// Language, which here is still the field's initial value. Texts set later, for example
        /// from markup, replace these. Outside design mode, a later Language change does not refill
        /// them.
        /// </summary>
        public InstallationProgress()
        {
            UpdateLocalizationAttribute();
        }

        #region Localization

        /// <summary>
        /// Builds the attribute list on first use, or again if it is empty. For each entry it then
        /// sets the attribute's Language and writes the attribute's Value into the recorded
        /// property of the recorded object. Any text already assigned to those properties is
        /// overwritten.
        /// </summary>
        private void UpdateLocalizationAttribute(Language newlanguage)
        {
            // An empty list is also rebuilt, so a call after a scan that found nothing scans
            // again.
            if (_localizableAttributes == null || _localizableAttributes.Count == 0)
            {
                _localizableAttributes = GetLocalizationAttributeList(this);
            }

            //Set new value in ram
            foreach (KeyValuePair<LocDefaultValueAttribute, KeyValuePair<PropertyDescriptor, object>> entr in _localizableAttributes)
            {
                // Set before Value is read on the next line. Swapping the two lines would read
                // Value while the previous Language is still set.
                entr.Key.Language = newlanguage;
                // entr.Value.Key is the property descriptor and entr.Value.Value is the object
                // that owns the property. Here that object is always this control, because
                // GetLocalizationAttributeList is only given this.
                entr.Value.Key.SetValue(entr.Value.Value, entr.Key.Value);
            }
        }

        /// <summary>
        /// Re-applies the localized defaults for the current Language. It is internal so that code
        /// elsewhere in the assembly can refresh the texts.
        /// </summary>
        internal void UpdateLocalizationAttribute()
        {
            UpdateLocalizationAttribute(Language);
        }

        /// <summary>
        /// Returns a new dictionary filled by one scan of obj's properties.
        /// </summary>
        private Dictionary<LocDefaultValueAttribute, KeyValuePair<PropertyDescriptor, object>> GetLocalizationAttributeList(object obj)
        {
            Dictionary<LocDefaultValueAttribute, KeyValuePair<PropertyDescriptor, object>> res = new Dictionary<LocDefaultValueAttribute, KeyValuePair<PropertyDescriptor, object>>();
            FillLocalizationAttributeList(obj, res, 0, 5);
            return res;
        }

        /// <summary>
        /// Reads the properties TypeDescriptor reports for obj. Each one carrying a
        /// LocDefaultValueAttribute is recorded, keyed by that attribute and paired with its
        /// descriptor and obj.
        /// </summary>
        private void FillLocalizationAttributeList(object obj, Dictionary<LocDefaultValueAttribute, KeyValuePair<PropertyDescriptor, object>> list, int deep, int recursionLimit)
        {
            // get all properties
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(obj);

            foreach (PropertyDescriptor p in properties)
            {
                // The AttributeCollection indexer returns null when the property has no such
                // attribute; the next check filters that case out.
                LocDefaultValueAttribute locAttrib = (LocDefaultValueAttribute)p.Attributes[typeof(LocDefaultValueAttribute)];
                // An attribute already present as a key is skipped. This means Add cannot throw on
                // a duplicate key, and the first property found keeps the entry.
                if (locAttrib != null && !list.ContainsKey(locAttrib))
                {
                    list.Add(locAttrib, new KeyValuePair<PropertyDescriptor, object>(p, obj));
                }
            }
        }

        /// <summary>
        /// RefreshProperties.All makes the property grid reread every property after a change, so
        /// the texts rewritten by the setter are displayed.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(Dalrivex.ImageUploader.Language.Default)]
        public Language Language
        {
            get { return _language; }
            set
            {
                Language oldVal = _language;

                _language = value;

                // Texts are rewritten only in the designer, and only when the value really
                // changes. At run time the texts filled by the constructor stay. The new language
                // reaches the client through the localization script and the ip.set call instead.
                if (DesignMode && oldVal != _language)
                    UpdateLocalizationAttribute(value);
            }
        }

        /// <summary>
        /// Holds the enum's zero value until it is set.
        /// </summary>
        private Language _language;
        /// <summary>
        /// Map built on first use from each localized attribute to its property and owning object.
        /// Later language changes reuse it.
        /// </summary>
        private Dictionary<LocDefaultValueAttribute, KeyValuePair<PropertyDescriptor, object>> _localizableAttributes;
        #endregion

        /// <summary>
        /// Calls the base PreRender first. With no target Uploader it registers nothing and adds no
        /// client event.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            Uploader uploader = TargetControl;

            if (uploader == null)
                return;

            // Registers the core uploader script and this extender's script in one call. The same
            // DebugScriptLevel > 0 test makes both of them either the debug or the minified
            // version.
            uploader.RegisterClientScriptResource(uploader.DebugScriptLevel > 0 ? "Dalrivex.ImageUploader.Resources.dalrivex.uploader.js" : "Dalrivex.ImageUploader.Resources.dalrivex.uploader.min.js",
                                    uploader.DebugScriptLevel > 0 ? InstallationProgressScriptDbg : InstallationProgressScript);

            // The default language needs no extra script. Any other language registers its
            // localization resource. For example, a code of xx gives
            // Dalrivex.ImageUploader.Resources.dalrivex.uploader.xx_localization.js.
            if (Language != Language.Default)
            {
                string key = LanguageCodeAttribute.GetLanguageCode(Language);
                string name = string.Format(LangScript, key);
                uploader.RegisterClientScriptResource(name);
            }

            // The handler script treats this as the uploader and hands it to the client
            // installationProgress object.
            string script = BuildScript();

            uploader.ClientEvents.Add(new ClientEvent(ClientEventNames.PreRender, script));
        }

        /// <summary>
        /// Builds the text of an anonymous JavaScript function. For example, with only
        /// ProgressCssClass changed to x, the result is function() {var u = this, ip = new
        /// Dalrivex.ImageUploader.installationProgress(u);ip.progressCssClass('x');}.
        /// </summary>
        private string BuildScript()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("function() {");
            sb.Append("var u = this, ip = new Dalrivex.ImageUploader.installationProgress(u);");

            // The language call is appended before every property call, so the client receives the
            // language table first.
            if (Language != Language.Default)
            {
                string languageCode = LanguageCodeAttribute.GetLanguageCode(Language);
                // A null or empty code emits no ip.set call.
                if (!string.IsNullOrEmpty(languageCode))
                    sb.AppendFormat("ip.set(Dalrivex.ImageUploader.ip_language.{0});", languageCode);
            }

            // Maps each text matched by BaseControl.ValueRg to its JavaScript escape inside a
            // single-quoted string. The lookup in the replacement has no fallback, so every match
            // must be one of these four keys, or a KeyNotFoundException is thrown.
            Dictionary<string, string> replaceTable = new Dictionary<string, string>();
            // \r is dropped and \n becomes a backslash-n escape. A CRLF line break therefore
            // becomes one \n escape, and the literal stays on one line.
            replaceTable.Add("\r", "");
            replaceTable.Add("\n", "\\n");
            replaceTable.Add("'", "\\'");
            // This escape runs in the same single Regex.Replace pass as the others, so backslashes
            // inserted for quotes and newlines are not doubled again.
            replaceTable.Add(@"\", @"\\");

            // Reflects over every property of this control, including inherited ones. Only those
            // with a ClientMethodAttribute take part.
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(this);
            foreach (PropertyDescriptor property in properties)
            {
                ClientMethodAttribute clientMethod = (ClientMethodAttribute)property.Attributes[typeof(ClientMethodAttribute)];
                if (clientMethod != null)
                {
                    object value = property.GetValue(this);
                    DefaultValueAttribute defaultValue = (DefaultValueAttribute)property.Attributes[typeof(DefaultValueAttribute)];

                    // Only values that differ from their DefaultValue emit a call, compared by
                    // ToString text. For the localized properties the DefaultValue found is their
                    // LocDefaultValue, whose value is the localized default text, so a text left
                    // as it is does not emit and the language table applies. Null values never
                    // emit. A value equal to its default is skipped and the client keeps its own
                    // default.
                    bool valueChanged = value != null && (defaultValue == null || defaultValue.Value == null || !defaultValue.Value.ToString().Equals(value.ToString()));
                    if (valueChanged)
                    {
                        ClientMethodTypes type = clientMethod.Type;

                        // The value's text is escaped, then wrapped in single quotes. For example,
                        // a, CRLF, b's becomes 'a\nb\'s'.
                        if (type == ClientMethodTypes.JsString)
                        {
                            string format = "'{0}'";
                            var ValueRg = BaseControl.ValueRg;
                            var val = value.ToString();
                            value = string.Format(format, ValueRg.Replace(val, m => replaceTable[m.Value]));
                        }
                        else if (type == ClientMethodTypes.JsBool && value is bool)
                        {
                            value = (bool)value ? "true" : "false";
                        }

                        // Other values go out as their raw ToString text; an int goes out as its
                        // decimal digits.
                        sb.AppendFormat("ip.{0}({1});", clientMethod.MethodName, value.ToString());
                    }
                }
            }
            // Closes the function opened at the start; the result is one line of script text.
            sb.Append("}");

            return sb.ToString();
        }
    }
}
