using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

using Dalrivex.ImageUploaderFlash.Resources;

namespace Dalrivex.ImageUploaderFlash
{
    /// <summary>
    /// The Flash uploader control: renders a placeholder and the script that builds the client
    /// object from every setting marked with ClientMethod. Uploads go to UploadSettings.ActionUrl,
    /// where an UploadRequest control or the UploadHandler receives them.
    /// </summary>
    [PersistChildren(false), ParseChildren(true)]
    [ToolboxData("<{0}:ImageUploaderFlash runat=server width=650 height=400></{0}:ImageUploaderFlash>")]
    [Designer(typeof(Design.ImageUploaderFlashDesigner))]
    public sealed class ImageUploaderFlash : BaseControl
    {
        internal const string JsNamespace = "imageUploaderFlash";
        internal const string UploaderScriptDbg = "Dalrivex.ImageUploaderFlash.Resources.dalrivex.imageuploaderflash.js";
        internal const string UploaderScript = "Dalrivex.ImageUploaderFlash.Resources.dalrivex.imageuploaderflash.min.js";

        private readonly ClientEventCollection _clientEvents = new ClientEventCollection();
        private readonly ConverterCollection _converters = new ConverterCollection();
        private readonly FlashControl _flashControl = new FlashControl();
        private readonly Messages _messages = new Messages();
        private readonly Metadata _metadata = new Metadata();
        private readonly PaneItem _paneItem = new PaneItem();
        private readonly Restrictions _restrictions = new Restrictions();
        private readonly StatusPane _statusPane = new StatusPane();
        private readonly TopPane _topPane = new TopPane();
        private readonly UploadErrorDialog _uploadErrorDialog = new UploadErrorDialog();
        private readonly UploadPane _uploadPane = new UploadPane();
        private readonly UploadSettings _uploadSettings = new UploadSettings();
        private Unit _width = new Unit("650px");
        private Unit _height = new Unit("400px");
        private string _licenseKey = "";
        private string _uploadButtonText = "Upload";
        private Language _language;
        private Dictionary<LocDefaultValueAttribute, KeyValuePair<PropertyDescriptor, object>> _localizableAttributes;
        private BaseRenderer _renderer;

        public ImageUploaderFlash()
        {
            // The Flash movie resolves its code base through this control's page.
            _flashControl.ParentControl = this;
        }

        [Browsable(true), NotifyParentProperty(true), PersistenceMode(PersistenceMode.InnerProperty), ClientMethod("events", ClientMethodTypes.JsObject)]
        public ClientEventCollection ClientEvents
        {
            get { return _clientEvents; }
        }

        [Browsable(true), NotifyParentProperty(true), PersistenceMode(PersistenceMode.InnerProperty), ClientMethod("converters", ClientMethodTypes.JsObject)]
        public ConverterCollection Converters
        {
            get { return _converters; }
        }

        [Browsable(true), NotifyParentProperty(true), PersistenceMode(PersistenceMode.InnerProperty), ClientMethod("flashControl", ClientMethodTypes.JsObject)]
        public FlashControl FlashControl
        {
            get { return _flashControl; }
        }

        [DefaultValue(typeof(Unit), "400px"), Browsable(true), NotifyParentProperty(true), ClientMethod("height", ClientMethodTypes.JsString)]
        public Unit Height
        {
            get { return _height; }
            set { _height = value; }
        }

        [DefaultValue(""), Browsable(true), NotifyParentProperty(true), ClientMethod("licenseKey", ClientMethodTypes.JsString)]
        public string LicenseKey
        {
            get { return _licenseKey; }
            set { _licenseKey = value; }
        }

        [Browsable(true), NotifyParentProperty(true), PersistenceMode(PersistenceMode.InnerProperty), ClientMethod("messages", ClientMethodTypes.JsObject)]
        public Messages Messages
        {
            get { return _messages; }
        }

        [Browsable(true), NotifyParentProperty(true), PersistenceMode(PersistenceMode.InnerProperty), ClientMethod("metadata", ClientMethodTypes.JsObject)]
        public Metadata Metadata
        {
            get { return _metadata; }
        }

        [Browsable(true), NotifyParentProperty(true), PersistenceMode(PersistenceMode.InnerProperty), ClientMethod("paneItem", ClientMethodTypes.JsObject)]
        public PaneItem PaneItem
        {
            get { return _paneItem; }
        }

        [Browsable(true), NotifyParentProperty(true), PersistenceMode(PersistenceMode.InnerProperty), ClientMethod("restrictions", ClientMethodTypes.JsObject)]
        public Restrictions Restrictions
        {
            get { return _restrictions; }
        }

        [Browsable(true), NotifyParentProperty(true), PersistenceMode(PersistenceMode.InnerProperty), ClientMethod("statusPane", ClientMethodTypes.JsObject)]
        public StatusPane StatusPane
        {
            get { return _statusPane; }
        }

        [Browsable(true), NotifyParentProperty(true), PersistenceMode(PersistenceMode.InnerProperty), ClientMethod("topPane", ClientMethodTypes.JsObject)]
        public TopPane TopPane
        {
            get { return _topPane; }
        }

        [DefaultValue("Upload"), Browsable(true), NotifyParentProperty(true), ClientMethod("uploadButtonText", ClientMethodTypes.JsString)]
        public string UploadButtonText
        {
            get { return _uploadButtonText; }
            set { _uploadButtonText = value; }
        }

        [Browsable(true), NotifyParentProperty(true), PersistenceMode(PersistenceMode.InnerProperty), ClientMethod("uploadErrorDialog", ClientMethodTypes.JsObject)]
        public UploadErrorDialog UploadErrorDialog
        {
            get { return _uploadErrorDialog; }
        }

        [Browsable(true), NotifyParentProperty(true), PersistenceMode(PersistenceMode.InnerProperty), ClientMethod("uploadPane", ClientMethodTypes.JsObject)]
        public UploadPane UploadPane
        {
            get { return _uploadPane; }
        }

        [Browsable(true), NotifyParentProperty(true), PersistenceMode(PersistenceMode.InnerProperty), ClientMethod("uploadSettings", ClientMethodTypes.JsObject)]
        public UploadSettings UploadSettings
        {
            get { return _uploadSettings; }
        }

        [DefaultValue(typeof(Unit), "650px"), Browsable(true), NotifyParentProperty(true), ClientMethod("width", ClientMethodTypes.JsString)]
        public Unit Width
        {
            get { return _width; }
            set { _width = value; }
        }

        /// <summary>
        /// In design mode a change of language writes that language's texts into the localized
        /// properties; at run time it only selects the client language set.
        /// </summary>
        [DefaultValue(Language.Default), RefreshProperties(RefreshProperties.All)]
        public Language Language
        {
            get { return _language; }
            set
            {
                Language old = _language;
                _language = value;
                if (DesignMode && old != _language)
                {
                    UpdateLocalizationAttribute(value);
                }
            }
        }

        internal override BaseRenderer Renderer
        {
            get
            {
                if (_renderer == null)
                    _renderer = new ImageUploaderFlashRenderer(this);
                return _renderer;
            }
        }

        protected override string ClientType
        {
            get { return "Dalrivex.ImageUploaderFlash." + JsNamespace; }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (!DesignMode)
            {
                RegisterClientScriptResource(DebugScriptLevel > 0 ? UploaderScriptDbg : UploaderScript);
                RegisterStartupScript();
            }
        }

        internal void UpdateLocalizationAttribute()
        {
            UpdateLocalizationAttribute(Language);
        }

        /// <summary>
        /// Writes the text of the language into every property marked LocDefaultValue, on this
        /// control and on the settings objects reached through ClientMethod properties.
        /// </summary>
        private void UpdateLocalizationAttribute(Language language)
        {
            if (_localizableAttributes == null || _localizableAttributes.Count == 0)
            {
                _localizableAttributes = new Dictionary<LocDefaultValueAttribute, KeyValuePair<PropertyDescriptor, object>>();
                FillLocalizationAttributeList(this, _localizableAttributes, 0, 5);
            }

            foreach (KeyValuePair<LocDefaultValueAttribute, KeyValuePair<PropertyDescriptor, object>> x in _localizableAttributes)
            {
                x.Key.Language = language;
                x.Value.Key.SetValue(x.Value.Value, x.Key.Value);
            }
        }

        private void FillLocalizationAttributeList(object o, Dictionary<LocDefaultValueAttribute, KeyValuePair<PropertyDescriptor, object>> list, int deep, int recursionLimit)
        {
            foreach (PropertyDescriptor pd in TypeDescriptor.GetProperties(o))
            {
                LocDefaultValueAttribute attr = (LocDefaultValueAttribute)pd.Attributes[typeof(LocDefaultValueAttribute)];
                if (attr != null && !list.ContainsKey(attr))
                    list.Add(attr, new KeyValuePair<PropertyDescriptor, object>(pd, o));

                if (pd.Attributes[typeof(ClientMethodAttribute)] != null)
                {
                    object val = pd.GetValue(o);
                    if (val != null && deep < recursionLimit)
                        FillLocalizationAttributeList(val, list, deep + 1, recursionLimit);
                }
            }
        }
    }
}
