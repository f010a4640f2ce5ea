/*
 * Builds an ASP.NET server control whose public properties hold the settings of a client-side
 * uploader. Each property carries a ClientMethod attribute that pairs it with a client-side name
 * and a ClientMethodTypes kind. Simple values have setters and declared defaults that match their
 * field initializers. Nested settings objects are created once in field initializers and exposed
 * through getter-only inner properties. Changing Language in the designer walks the property graph
 * through TypeDescriptor, following ClientMethod-tagged properties, and rewrites each
 * LocDefaultValue-tagged property. Outside design mode, OnPreRender registers the embedded script
 * resources and then the startup script, and rendering goes through a lazily created
 * UploaderRenderer.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Drawing.Design;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections.Generic;

namespace Dalrivex.ImageUploader {
	/// <summary>
	/// ParseChildren(true) together with PersistChildren(false) makes ASP.NET read nested markup
	/// elements as values of the inner properties below, not as child controls. The ToolboxData
	/// markup inserts the control with width 600 and height 400, the same sizes as the Width and
	/// Height defaults.
	/// </summary>
	[System.Web.UI.PersistChildren(false), System.Web.UI.ParseChildren(true), System.Web.UI.ToolboxData("<{0}:Uploader runat=server width=600 height=400></{0}:Uploader>"), System.ComponentModel.Designer(typeof(Dalrivex.ImageUploader.Design.UploaderDesigner))]
	public sealed class Uploader : Dalrivex.ImageUploader.BaseUploadControl {
		/// <summary>
		/// Field initializers run before this body, so both controls already exist here. The
		/// chained assignment gives ActiveXControl and JavaControl the same parent, this Uploader,
		/// and the constructor does nothing else.
		/// </summary>
		public Uploader() {
			this.JavaControl.ParentControl = this.ActiveXControl.ParentControl = this;
		}

		/// <summary>
		/// This property is getter-only and persisted as an inner property, so the page parser and
		/// the designer fill in the instance created in _ActiveXControl instead of replacing it.
		/// The same holds for each of the other getter-only settings objects in the class.
		/// </summary>
		[System.ComponentModel.Browsable(true), System.ComponentModel.NotifyParentProperty(true), System.Web.UI.PersistenceModeAttribute(System.Web.UI.PersistenceMode.InnerProperty), ClientMethod("activeXControl", ClientMethodTypes.JsObject)]
		public ActiveXControl ActiveXControl {
			get {
				return this._ActiveXControl;
			}
		}

		[System.ComponentModel.Browsable(true), System.ComponentModel.NotifyParentProperty(true), System.Web.UI.PersistenceModeAttribute(System.Web.UI.PersistenceMode.InnerProperty), ClientMethod("addFilesProgressDialog", ClientMethodTypes.JsObject)]
		public AddFilesProgressDialog AddFilesProgressDialog {
			get {
				return this._AddFilesProgressDialog;
			}
		}

		[System.ComponentModel.Browsable(true), System.ComponentModel.NotifyParentProperty(true), System.Web.UI.PersistenceModeAttribute(System.Web.UI.PersistenceMode.InnerProperty), ClientMethod("authenticationDialog", ClientMethodTypes.JsObject)]
		public AuthenticationDialog AuthenticationDialog {
			get {
				return this._AuthenticationDialog;
			}
		}

		/// <summary>
		/// The DefaultValue string must stay equal to the one parsed into _AuxiliaryTextColor. The
		/// designer compares the current value with DefaultValue to decide whether to write the
		/// property into markup, so the two strings need to change together.
		/// </summary>
		[System.ComponentModel.DefaultValue(typeof(System.Drawing.Color), "#8b8b8b"), System.ComponentModel.Browsable(true), System.ComponentModel.NotifyParentProperty(true), ClientMethod("auxiliaryTextColor", ClientMethodTypes.JsString)]
		public System.Drawing.Color AuxiliaryTextColor {
			get {
				return this._AuxiliaryTextColor;
			}

			set {
				this._AuxiliaryTextColor = value;
			}
		}

		/// <summary>
		/// The attribute default "#ffffff" and the _BackgroundColor initializer parse the same
		/// string. A change to one needs the same change to the other, as with every color property
		/// here.
		/// </summary>
		[System.ComponentModel.DefaultValue(typeof(System.Drawing.Color), "#ffffff"), System.ComponentModel.NotifyParentProperty(true), System.ComponentModel.Browsable(true), ClientMethod("backgroundColor", ClientMethodTypes.JsString)]
		public System.Drawing.Color BackgroundColor {
			get {
				return this._BackgroundColor;
			}

			set {
				this._BackgroundColor = value;
			}
		}

		/// <summary>
		/// The default Fixed3D matches the _BorderStyle initializer. Like the enum-valued
		/// FolderProcessingMode, OpenFileDialog and PaneLayout, it is tagged with the JsString
		/// kind.
		/// </summary>
		[System.ComponentModel.Browsable(true), System.ComponentModel.NotifyParentProperty(true), ClientMethod("borderStyle", ClientMethodTypes.JsString), System.ComponentModel.DefaultValue(Dalrivex.ImageUploader.BorderStyle.Fixed3D)]
		public Dalrivex.ImageUploader.BorderStyle BorderStyle {
			get {
				return this._BorderStyle;
			}

			set {
				this._BorderStyle = value;
			}
		}

		/// <summary>
		/// ImageFormat objects are tagged with the JsString kind, not the JsObject kind used by the
		/// other nested settings objects. The same type backs UploadButtonImageFormat as a separate
		/// instance.
		/// </summary>
		[System.ComponentModel.Browsable(true), System.ComponentModel.NotifyParentProperty(true), System.Web.UI.PersistenceModeAttribute(System.Web.UI.PersistenceMode.InnerProperty), ClientMethod("cancelUploadButtonImageFormat", ClientMethodTypes.JsString)]
		public ImageFormat CancelUploadButtonImageFormat {
			get {
				return this._CancelUploadButtonImageFormat;
			}
		}

		/// <summary>
		/// LocDefaultValue takes the place of a fixed DefaultValue here. _CancelUploadButtonText
		/// has no initializer, so it stays null until it is set from markup or until
		/// UpdateLocalizationAttribute writes the attribute's Value into it through the property
		/// descriptor. A language change in the designer overwrites whatever text was there.
		/// </summary>
		[LocDefaultValue("_cancelUploadButtonText"), System.ComponentModel.Browsable(true), System.ComponentModel.NotifyParentProperty(true), ClientMethod("cancelUploadButtonText", ClientMethodTypes.JsString)]
		public string CancelUploadButtonText {
			get {
				return this._CancelUploadButtonText;
			}

			set {
				this._CancelUploadButtonText = value;
			}
		}

		/// <summary>
		/// The collection is exposed under the client name "events", not "clientEvents".
		/// FillLocalizationAttributeList follows it like any other ClientMethod-tagged property.
		/// </summary>
		[System.ComponentModel.Browsable(true), System.ComponentModel.NotifyParentProperty(true), System.Web.UI.PersistenceModeAttribute(System.Web.UI.PersistenceMode.InnerProperty), ClientMethod("events", ClientMethodTypes.JsObject)]
		public ClientEventCollection ClientEvents {
			get {
				return this._ClientEvents;
			}
		}

		[System.ComponentModel.Browsable(true), System.ComponentModel.NotifyParentProperty(true), System.Web.UI.PersistenceModeAttribute(System.Web.UI.PersistenceMode.InnerProperty), ClientMethod("contextMenu", ClientMethodTypes.JsObject)]
		public ContextMenu ContextMenu {
			get {
				return this._ContextMenu;
			}
		}

		[System.ComponentModel.Browsable(true), System.ComponentModel.NotifyParentProperty(true), System.Web.UI.PersistenceModeAttribute(System.Web.UI.PersistenceMode.InnerProperty), ClientMethod("converters", ClientMethodTypes.JsObject)]
		public ConverterCollection Converters {
			get {
				return this._Converters;
			}
		}

		[System.ComponentModel.Browsable(true), System.ComponentModel.NotifyParentProperty(true), System.Web.UI.PersistenceModeAttribute(System.Web.UI.PersistenceMode.InnerProperty), ClientMethod("deleteFilesDialog", ClientMethodTypes.JsObject)]
		public DeleteFilesDialog DeleteFilesDialog {
			get {
				return this._DeleteFilesDialog;
			}
		}

		[System.ComponentModel.Browsable(true), System.ComponentModel.NotifyParentProperty(true), System.Web.UI.PersistenceModeAttribute(System.Web.UI.PersistenceMode.InnerProperty), ClientMethod("descriptionEditor", ClientMethodTypes.JsObject)]
		public DescriptionEditor DescriptionEditor {
			get {
				return this._DescriptionEditor;
			}
		}

		[System.ComponentModel.Browsable(true), System.ComponentModel.NotifyParentProperty(true), System.Web.UI.PersistenceModeAttribute(System.Web.UI.PersistenceMode.InnerProperty), ClientMethod("detailsViewColumns", ClientMethodTypes.JsObject)]
		public DetailsViewColumns DetailsViewColumns {
			get {
				return this._DetailsViewColumns;
			}
		}

		[System.ComponentModel.Browsable(true), System.ComponentModel.NotifyParentProperty(true), ClientMethod("dialogColor", ClientMethodTypes.JsString), System.ComponentModel.DefaultValue(typeof(System.Drawing.Color), "#e7f7ff")]
		public System.Drawing.Color DialogColor {
			get {
				return this._DialogColor;
			}

			set {
				this._DialogColor = value;
			}
		}

		[System.ComponentModel.Browsable(true), System.ComponentModel.NotifyParentProperty(true), ClientMethod("dialogBorderColor", ClientMethodTypes.JsString), System.ComponentModel.DefaultValue(typeof(System.Drawing.Color), "#98b6ca")]
		public System.Drawing.Color DialogBorderColor {
			get {
				return this._DialogBorderColor;
			}

			set {
				this._DialogBorderColor = value;
			}
		}

		/// <summary>
		/// This is a plain pass-through property: the getter and setter only read and write
		/// _EnableAutoRotation, with no checks or side effects, like every flag in this class.
		/// </summary>
		[System.ComponentModel.Browsable(true), System.ComponentModel.NotifyParentProperty(true), ClientMethod("enableAutoRotation", ClientMethodTypes.JsBool), System.ComponentModel.DefaultValue(false)]
		public bool EnableAutoRotation {
			get {
				return this._EnableAutoRotation;
			}

			set {
				this._EnableAutoRotation = value;
			}
		}

		[System.ComponentModel.Browsable(true), System.ComponentModel.NotifyParentProperty(true), ClientMethod("enableCheckByClick", ClientMethodTypes.JsBool), System.ComponentModel.DefaultValue(false)]
		public bool EnableCheckByClick {
			get {
				return this._EnableCheckByClick;
			}

			set {
				this._EnableCheckByClick = value;
			}
		}

		/// <summary>
		/// The default true is matched by the explicit initializer on _EnableContextMenu.
		/// ContextMenu holds the menu's own settings as a separate nested object.
		/// </summary>
		[System.ComponentModel.Browsable(true), System.ComponentModel.NotifyParentProperty(true), System.ComponentModel.DefaultValue(true), ClientMethod("enableContextMenu", ClientMethodTypes.JsBool)]
		public bool EnableContextMenu {
			get {
				return this._EnableContextMenu;
			}

			set {
				this._EnableContextMenu = value;
			}
		}

		[System.ComponentModel.Browsable(true), System.ComponentModel.NotifyParentProperty(true), ClientMethod("enableDescriptionEditor", ClientMethodTypes.JsBool), System.ComponentModel.DefaultValue(true)]
		public bool EnableDescriptionEditor {
			get {
				return this._EnableDescriptionEditor;
			}

			set {
				this._EnableDescriptionEditor = value;
			}
		}

		[System.ComponentModel.Browsable(true), System.ComponentModel.NotifyParentProperty(true), System.ComponentModel.DefaultValue(true), ClientMethod("enableDragAndDrop", ClientMethodTypes.JsBool)]
		public bool EnableDragAndDrop {
			get {
				return this._EnableDragAndDrop;
			}

			set {
				this._EnableDragAndDrop = value;
			}
		}

		[System.ComponentModel.Browsable(true), System.ComponentModel.NotifyParentProperty(true), System.ComponentModel.DefaultValue(true), ClientMethod("enableImageEditor", ClientMethodTypes.JsBool)]
		public bool EnableImageEditor {
			get {
				return this._EnableImageEditor;
			}

			set {
				this._EnableImageEditor = value;
			}
		}

		[System.ComponentModel.Browsable(true), System.ComponentModel.NotifyParentProperty(true), System.ComponentModel.DefaultValue(true), ClientMethod("enableFileViewer", ClientMethodTypes.JsBool)]
		public bool EnableFileViewer {
			get {
				return this._EnableFileViewer;
			}

			set {
				this._EnableFileViewer = value;
			}
		}

		[System.ComponentModel.Browsable(true), System.ComponentModel.NotifyParentProperty(true), ClientMethod("enableOriginalFilesDeletion", ClientMethodTypes.JsBool), System.ComponentModel.DefaultValue(false)]
		public bool EnableOriginalFilesDeletion {
			get {
				return this._EnableOriginalFilesDeletion;
			}

			set {
				this._EnableOriginalFilesDeletion = value;
			}
		}

		[System.ComponentModel.Browsable(true), System.ComponentModel.NotifyParentProperty(true), System.ComponentModel.DefaultValue(true), ClientMethod("enableRotation", ClientMethodTypes.JsBool)]
		public bool EnableRotation {
			get {
				return this._EnableRotation;
			}

			set {
				this._EnableRotation = value;
			}
		}

		[System.ComponentModel.Browsable(true), System.ComponentModel.NotifyParentProperty(true), System.ComponentModel.DefaultValue(true), ClientMethod("enableStatusPane", ClientMethodTypes.JsBool)]
		public bool EnableStatusPane {
			get {
				return this._EnableStatusPane;
			}

			set {
				this._EnableStatusPane = value;
			}
		}

		[System.ComponentModel.Browsable(true), System.ComponentModel.NotifyParentProperty(true), System.ComponentModel.DefaultValue(true), ClientMethod("enableUploadPane", ClientMethodTypes.JsBool)]
		public bool EnableUploadPane {
			get {
				return this._EnableUploadPane;
			}

			set {
				this._EnableUploadPane = value;
			}
		}

		[System.ComponentModel.Browsable(true), System.ComponentModel.NotifyParentProperty(true), System.ComponentModel.DefaultValue(true), ClientMethod("enableUploadProgress", ClientMethodTypes.JsBool)]
		public bool EnableUploadProgress {
			get {
				return this._EnableUploadProgress;
			}

			set {
				this._EnableUploadProgress = value;
			}
		}

		[System.ComponentModel.Browsable(true), System.ComponentModel.NotifyParentProperty(true), System.Web.UI.PersistenceModeAttribute(System.Web.UI.PersistenceMode.InnerProperty), ClientMethod("folderPane", ClientMethodTypes.JsObject)]
		public FolderPane FolderPane {
			get {
				return this._FolderPane;
			}
		}

		[System.ComponentModel.Browsable(true), System.ComponentModel.NotifyParentProperty(true), ClientMethod("folderProcessingMode", ClientMethodTypes.JsString), System.ComponentModel.DefaultValue(Dalrivex.ImageUploader.FolderProcessingMode.Skip)]
		public Dalrivex.ImageUploader.FolderProcessingMode FolderProcessingMode {
			get {
				return this._FolderProcessingMode;
			}

			set {
				this._FolderProcessingMode = value;
			}
		}

		/// <summary>
		/// Unlike the plain colors, this value is a GradientColor that GradientColorConverter
		/// builds from the semicolon-separated string "#f2f6fb;#c4defb". It has both a setter and
		/// inner persistence, and is tagged with the JsString kind.
		/// </summary>
		[System.ComponentModel.Browsable(true), System.ComponentModel.NotifyParentProperty(true), System.Web.UI.PersistenceModeAttribute(System.Web.UI.PersistenceMode.InnerProperty), ClientMethod("headerColor", ClientMethodTypes.JsString), System.ComponentModel.DefaultValue(typeof(GradientColor), "#f2f6fb;#c4defb")]
		public GradientColor HeaderColor {
			get {
				return this._HeaderColor;
			}

			set {
				this._HeaderColor = value;
			}
		}

		[System.ComponentModel.Browsable(true), System.ComponentModel.NotifyParentProperty(true), ClientMethod("headerTextColor", ClientMethodTypes.JsString), System.ComponentModel.DefaultValue(typeof(System.Drawing.Color), "#1a64a8")]
		public System.Drawing.Color HeaderTextColor {
			get {
				return this._HeaderTextColor;
			}

			set {
				this._HeaderTextColor = value;
			}
		}

		/// <summary>
		/// Unit parses "400px" as 400 pixels. The same string appears in the DefaultValue attribute
		/// and the _Height initializer, and as height=400 in the ToolboxData markup.
		/// </summary>
		[System.ComponentModel.Browsable(true), System.ComponentModel.NotifyParentProperty(true), ClientMethod("height", ClientMethodTypes.JsString), System.ComponentModel.DefaultValue(typeof(System.Web.UI.WebControls.Unit), "400px")]
		public System.Web.UI.WebControls.Unit Height {
			get {
				return this._Height;
			}

			set {
				this._Height = value;
			}
		}

		[System.ComponentModel.Browsable(true), System.ComponentModel.NotifyParentProperty(true), ClientMethod("hyperlinkColor", ClientMethodTypes.JsString), System.ComponentModel.DefaultValue(typeof(System.Drawing.Color), "#0066cc")]
		public System.Drawing.Color HyperlinkColor {
			get {
				return this._HyperlinkColor;
			}

			set {
				this._HyperlinkColor = value;
			}
		}

		[System.ComponentModel.Browsable(true), System.ComponentModel.NotifyParentProperty(true), System.Web.UI.PersistenceModeAttribute(System.Web.UI.PersistenceMode.InnerProperty), ClientMethod("imageEditor", ClientMethodTypes.JsObject)]
		public ImageEditor ImageEditor {
			get {
				return this._ImageEditor;
			}
		}

		[System.ComponentModel.Browsable(true), System.ComponentModel.NotifyParentProperty(true), System.Web.UI.PersistenceModeAttribute(System.Web.UI.PersistenceMode.InnerProperty), ClientMethod("informationBar", ClientMethodTypes.JsObject)]
		public InformationBar InformationBar {
			get {
				return this._InformationBar;
			}
		}

		/// <summary>
		/// This control shares its ParentControl with ActiveXControl; the constructor sets both to
		/// this Uploader.
		/// </summary>
		[System.ComponentModel.Browsable(true), System.ComponentModel.NotifyParentProperty(true), System.Web.UI.PersistenceModeAttribute(System.Web.UI.PersistenceMode.InnerProperty), ClientMethod("javaControl", ClientMethodTypes.JsObject)]
		public JavaControl JavaControl {
			get {
				return this._JavaControl;
			}
		}

		[System.ComponentModel.Browsable(true), System.ComponentModel.NotifyParentProperty(true), ClientMethod("licenseKey", ClientMethodTypes.JsString), System.ComponentModel.DefaultValue("")]
		public string LicenseKey {
			get {
				return this._LicenseKey;
			}

			set {
				this._LicenseKey = value;
			}
		}

		/// <summary>
		/// This text is localized the same way as CancelUploadButtonText, through the attribute key
		/// "_loadingFolderContentText", and its backing field also starts null.
		/// </summary>
		[LocDefaultValue("_loadingFolderContentText"), System.ComponentModel.Browsable(true), System.ComponentModel.NotifyParentProperty(true), ClientMethod("loadingFolderContentText", ClientMethodTypes.JsString)]
		public string LoadingFolderContentText {
			get {
				return this._LoadingFolderContentText;
			}

			set {
				this._LoadingFolderContentText = value;
			}
		}

		[System.ComponentModel.Browsable(true), System.ComponentModel.NotifyParentProperty(true), System.Web.UI.PersistenceModeAttribute(System.Web.UI.PersistenceMode.InnerProperty), ClientMethod("messages", ClientMethodTypes.JsObject)]
		public Messages Messages {
			get {
				return this._Messages;
			}
		}

		[System.ComponentModel.Browsable(true), System.ComponentModel.NotifyParentProperty(true), System.Web.UI.PersistenceModeAttribute(System.Web.UI.PersistenceMode.InnerProperty), ClientMethod("metadata", ClientMethodTypes.JsObject)]
		public Metadata Metadata {
			get {
				return this._Metadata;
			}
		}

		[System.ComponentModel.Browsable(true), System.ComponentModel.NotifyParentProperty(true), ClientMethod("openFileDialog", ClientMethodTypes.JsString), System.ComponentModel.DefaultValue(Dalrivex.ImageUploader.OpenFileDialogMode.Standard)]
		public Dalrivex.ImageUploader.OpenFileDialogMode OpenFileDialog {
			get {
				return this._OpenFileDialog;
			}

			set {
				this._OpenFileDialog = value;
			}
		}

		/// <summary>
		/// PaneFont and TitleFont hold separate FontFormat instances. Both are tagged with the
		/// JsString kind even though they are objects.
		/// </summary>
		[System.ComponentModel.Browsable(true), System.ComponentModel.NotifyParentProperty(true), System.Web.UI.PersistenceModeAttribute(System.Web.UI.PersistenceMode.InnerProperty), ClientMethod("paneFont", ClientMethodTypes.JsString)]
		public FontFormat PaneFont {
			get {
				return this._PaneFont;
			}
		}

		[System.ComponentModel.Browsable(true), System.ComponentModel.NotifyParentProperty(true), System.Web.UI.PersistenceModeAttribute(System.Web.UI.PersistenceMode.InnerProperty), ClientMethod("paneItem", ClientMethodTypes.JsObject)]
		public PaneItem PaneItem {
			get {
				return this._PaneItem;
			}
		}

		/// <summary>
		/// The default ThreePanes matches the _PaneLayout initializer.
		/// </summary>
		[System.ComponentModel.Browsable(true), System.ComponentModel.NotifyParentProperty(true), ClientMethod("paneLayout", ClientMethodTypes.JsString), System.ComponentModel.DefaultValue(PaneLayoutMode.ThreePanes)]
		public Dalrivex.ImageUploader.PaneLayoutMode PaneLayout {
			get {
				return this._PaneLayout;
			}

			set {
				this._PaneLayout = value;
			}
		}

		[System.ComponentModel.Browsable(true), System.ComponentModel.NotifyParentProperty(true), ClientMethod("panelColor", ClientMethodTypes.JsString), System.ComponentModel.DefaultValue(typeof(System.Drawing.Color), "#f5f5f5")]
		public System.Drawing.Color PanelColor {
			get {
				return this._PanelColor;
			}

			set {
				this._PanelColor = value;
			}
		}

		[System.ComponentModel.Browsable(true), System.ComponentModel.NotifyParentProperty(true), System.ComponentModel.DefaultValue(typeof(System.Drawing.Color), "#aaaaaa"), ClientMethod("panelBorderColor", ClientMethodTypes.JsString)]
		public System.Drawing.Color PanelBorderColor {
			get {
				return this._PanelBorderColor;
			}

			set {
				this._PanelBorderColor = value;
			}
		}

		/// <summary>
		/// The template is stored as given, and nothing in this class processes the bracketed
		/// parts. The default matches the _PasteFileNameTemplate initializer.
		/// </summary>
		[System.ComponentModel.Browsable(true), System.ComponentModel.NotifyParentProperty(true), System.ComponentModel.DefaultValue("Paste_[date]_[time]"), ClientMethod("pasteFileNameTemplate", ClientMethodTypes.JsString)]
		public string PasteFileNameTemplate {
			get {
				return this._PasteFileNameTemplate;
			}

			set {
				this._PasteFileNameTemplate = value;
			}
		}

		[System.ComponentModel.Browsable(true), System.ComponentModel.NotifyParentProperty(true), System.Web.UI.PersistenceModeAttribute(System.Web.UI.PersistenceMode.InnerProperty), ClientMethod("restrictions", ClientMethodTypes.JsObject)]
		public Restrictions Restrictions {
			get {
				return this._Restrictions;
			}
		}

		[System.ComponentModel.Browsable(true), System.ComponentModel.NotifyParentProperty(true), System.Web.UI.PersistenceModeAttribute(System.Web.UI.PersistenceMode.InnerProperty), ClientMethod("statusPane", ClientMethodTypes.JsObject)]
		public StatusPane StatusPane {
			get {
				return this._StatusPane;
			}
		}

		[System.ComponentModel.Browsable(true), System.ComponentModel.NotifyParentProperty(true), System.ComponentModel.DefaultValue(typeof(System.Drawing.Color), "#000000"), ClientMethod("textColor", ClientMethodTypes.JsString)]
		public System.Drawing.Color TextColor {
			get {
				return this._TextColor;
			}

			set {
				this._TextColor = value;
			}
		}

		[System.ComponentModel.Browsable(true), System.ComponentModel.NotifyParentProperty(true), System.Web.UI.PersistenceModeAttribute(System.Web.UI.PersistenceMode.InnerProperty), ClientMethod("titleFont", ClientMethodTypes.JsString)]
		public FontFormat TitleFont {
			get {
				return this._TitleFont;
			}
		}

		[System.ComponentModel.Browsable(true), System.ComponentModel.NotifyParentProperty(true), System.Web.UI.PersistenceModeAttribute(System.Web.UI.PersistenceMode.InnerProperty), ClientMethod("treePane", ClientMethodTypes.JsObject)]
		public TreePane TreePane {
			get {
				return this._TreePane;
			}
		}

		[System.ComponentModel.Browsable(true), System.ComponentModel.NotifyParentProperty(true), System.Web.UI.PersistenceModeAttribute(System.Web.UI.PersistenceMode.InnerProperty), ClientMethod("uploadButtonImageFormat", ClientMethodTypes.JsString)]
		public ImageFormat UploadButtonImageFormat {
			get {
				return this._UploadButtonImageFormat;
			}
		}

		/// <summary>
		/// This text is localized through the attribute key "_uploadButtonText". Its field
		/// _UploadButtonText starts null like the other localized texts.
		/// </summary>
		[LocDefaultValue("_uploadButtonText"), System.ComponentModel.Browsable(true), System.ComponentModel.NotifyParentProperty(true), ClientMethod("uploadButtonText", ClientMethodTypes.JsString)]
		public string UploadButtonText {
			get {
				return this._UploadButtonText;
			}

			set {
				this._UploadButtonText = value;
			}
		}

		[System.ComponentModel.Browsable(true), System.ComponentModel.NotifyParentProperty(true), System.Web.UI.PersistenceModeAttribute(System.Web.UI.PersistenceMode.InnerProperty), ClientMethod("uploadPane", ClientMethodTypes.JsObject)]
		public UploadPane UploadPane {
			get {
				return this._UploadPane;
			}
		}

		[System.ComponentModel.Browsable(true), System.ComponentModel.NotifyParentProperty(true), System.Web.UI.PersistenceModeAttribute(System.Web.UI.PersistenceMode.InnerProperty), ClientMethod("uploadProgressDialog", ClientMethodTypes.JsObject)]
		public UploadProgressDialog UploadProgressDialog {
			get {
				return this._UploadProgressDialog;
			}
		}

		[System.ComponentModel.Browsable(true), System.ComponentModel.NotifyParentProperty(true), System.Web.UI.PersistenceModeAttribute(System.Web.UI.PersistenceMode.InnerProperty), ClientMethod("uploadSettings", ClientMethodTypes.JsObject)]
		public UploadSettings UploadSettings {
			get {
				return this._UploadSettings;
			}
		}

		/// <summary>
		/// "600px" is 600 pixels, matching the _Width initializer and width=600 in the ToolboxData
		/// markup.
		/// </summary>
		[System.ComponentModel.Browsable(true), System.ComponentModel.NotifyParentProperty(true), System.ComponentModel.DefaultValue(typeof(System.Web.UI.WebControls.Unit), "600px"), ClientMethod("width", ClientMethodTypes.JsString)]
		public System.Web.UI.WebControls.Unit Width {
			get {
				return this._Width;
			}

			set {
				this._Width = value;
			}
		}

		/// <summary>
		/// The renderer is created on first access and cached in _renderer, so each later access
		/// returns the same UploaderRenderer, which was built with a reference to this control.
		/// </summary>
		internal override Dalrivex.ImageUploader.BaseRenderer Renderer {
			get {
				if (_renderer == null)
					_renderer = new UploaderRenderer(this);
				return _renderer;
			}
		}

		private const string _controlWrapper = "aspnetcontrol_wrapper";
		/// <summary>
		/// ClientType appends this value to "Dalrivex.ImageUploader." to name the client-side type.
		/// </summary>
		internal const string JsNamespace = "uploader";
		/// <summary>
		/// All three script resource names start with this namespace, but each is written out in
		/// full rather than built from it.
		/// </summary>
		internal const string ResourceNamespace = "Dalrivex.ImageUploader.Resources";
		/// <summary>
		/// OnPreRender picks this debug script when DebugScriptLevel is above 0 and the minified
		/// UploaderScript otherwise, so exactly one of the two goes into the resource list.
		/// </summary>
		internal const string UploaderScriptDbg = "Dalrivex.ImageUploader.Resources.dalrivex.uploader.js";
		internal const string UploaderScript = "Dalrivex.ImageUploader.Resources.dalrivex.uploader.min.js";
		/// <summary>
		/// OnPreRender fills the {0} placeholder with the language code that LanguageCodeAttribute
		/// gives for the current Language.
		/// </summary>
		internal const string LangScript = "Dalrivex.ImageUploader.Resources.dalrivex.uploader.{0}_localization.js";

		/// <summary>
		/// Each nested settings object is created here, once per control, and no code in this class
		/// replaces any of them, so their getters never return null.
		/// </summary>
		Dalrivex.ImageUploader.ActiveXControl _ActiveXControl = new Dalrivex.ImageUploader.ActiveXControl();
		Dalrivex.ImageUploader.AddFilesProgressDialog _AddFilesProgressDialog = new Dalrivex.ImageUploader.AddFilesProgressDialog();
		Dalrivex.ImageUploader.AuthenticationDialog _AuthenticationDialog = new Dalrivex.ImageUploader.AuthenticationDialog();
		/// <summary>
		/// ConvertFromInvariantString parses each hex string the same way the designer parses a
		/// DefaultValue given as a type and a string, so each initial color equals its declared
		/// default.
		/// </summary>
		System.Drawing.Color _AuxiliaryTextColor = (System.Drawing.Color)new System.Drawing.ColorConverter().ConvertFromInvariantString("#8b8b8b");
		System.Drawing.Color _BackgroundColor = (System.Drawing.Color)new System.Drawing.ColorConverter().ConvertFromInvariantString("#ffffff");
		Dalrivex.ImageUploader.BorderStyle _BorderStyle = Dalrivex.ImageUploader.BorderStyle.Fixed3D;
		Dalrivex.ImageUploader.ImageFormat _CancelUploadButtonImageFormat = new Dalrivex.ImageUploader.ImageFormat();
		/// <summary>
		/// This field is left null and is filled from markup or by UpdateLocalizationAttribute
		/// through the LocDefaultValue attribute on CancelUploadButtonText, as are
		/// _LoadingFolderContentText and _UploadButtonText.
		/// </summary>
		string _CancelUploadButtonText;
		Dalrivex.ImageUploader.ClientEventCollection _ClientEvents = new Dalrivex.ImageUploader.ClientEventCollection();
		Dalrivex.ImageUploader.ContextMenu _ContextMenu = new Dalrivex.ImageUploader.ContextMenu();
		Dalrivex.ImageUploader.ConverterCollection _Converters = new Dalrivex.ImageUploader.ConverterCollection();
		Dalrivex.ImageUploader.DeleteFilesDialog _DeleteFilesDialog = new Dalrivex.ImageUploader.DeleteFilesDialog();
		Dalrivex.ImageUploader.DescriptionEditor _DescriptionEditor = new Dalrivex.ImageUploader.DescriptionEditor();
		Dalrivex.ImageUploader.DetailsViewColumns _DetailsViewColumns = new Dalrivex.ImageUploader.DetailsViewColumns();
		System.Drawing.Color _DialogColor = (System.Drawing.Color)new System.Drawing.ColorConverter().ConvertFromInvariantString("#e7f7ff");
		System.Drawing.Color _DialogBorderColor = (System.Drawing.Color)new System.Drawing.ColorConverter().ConvertFromInvariantString("#98b6ca");
		/// <summary>
		/// Fields without initializers start false. The three flags left this way are exactly the
		/// ones whose DefaultValue is false.
		/// </summary>
		bool _EnableAutoRotation;
		bool _EnableCheckByClick;
		/// <summary>
		/// Flags whose DefaultValue is true need this explicit initializer to match it.
		/// </summary>
		bool _EnableContextMenu = true;
		bool _EnableDescriptionEditor = true;
		bool _EnableDragAndDrop = true;
		bool _EnableImageEditor = true;
		bool _EnableFileViewer = true;
		bool _EnableOriginalFilesDeletion;
		bool _EnableRotation = true;
		bool _EnableStatusPane = true;
		bool _EnableUploadPane = true;
		bool _EnableUploadProgress = true;
		Dalrivex.ImageUploader.FolderPane _FolderPane = new Dalrivex.ImageUploader.FolderPane();
		Dalrivex.ImageUploader.FolderProcessingMode _FolderProcessingMode;
		/// <summary>
		/// GradientColorConverter parses the same string as the DefaultValue on HeaderColor.
		/// </summary>
		Dalrivex.ImageUploader.GradientColor _HeaderColor = (Dalrivex.ImageUploader.GradientColor)new Dalrivex.ImageUploader.GradientColorConverter().ConvertFromInvariantString("#f2f6fb;#c4defb");
		System.Drawing.Color _HeaderTextColor = (System.Drawing.Color)new System.Drawing.ColorConverter().ConvertFromInvariantString("#1a64a8");
		/// <summary>
		/// Width and Height start as pixel Units built from the same strings as their DefaultValue
		/// attributes.
		/// </summary>
		System.Web.UI.WebControls.Unit _Height = new System.Web.UI.WebControls.Unit("400px");
		System.Drawing.Color _HyperlinkColor = (System.Drawing.Color)new System.Drawing.ColorConverter().ConvertFromInvariantString("#0066cc");
		Dalrivex.ImageUploader.ImageEditor _ImageEditor = new Dalrivex.ImageUploader.ImageEditor();
		Dalrivex.ImageUploader.InformationBar _InformationBar = new Dalrivex.ImageUploader.InformationBar();
		Dalrivex.ImageUploader.JavaControl _JavaControl = new Dalrivex.ImageUploader.JavaControl();
		string _LicenseKey = "";
		string _LoadingFolderContentText;
		Dalrivex.ImageUploader.Messages _Messages = new Dalrivex.ImageUploader.Messages();
		Dalrivex.ImageUploader.Metadata _Metadata = new Dalrivex.ImageUploader.Metadata();
		Dalrivex.ImageUploader.OpenFileDialogMode _OpenFileDialog;
		Dalrivex.ImageUploader.FontFormat _PaneFont = new Dalrivex.ImageUploader.FontFormat();
		Dalrivex.ImageUploader.PaneItem _PaneItem = new Dalrivex.ImageUploader.PaneItem();
		Dalrivex.ImageUploader.PaneLayoutMode _PaneLayout = Dalrivex.ImageUploader.PaneLayoutMode.ThreePanes;
		System.Drawing.Color _PanelColor = (System.Drawing.Color)new System.Drawing.ColorConverter().ConvertFromInvariantString("#f5f5f5");
		System.Drawing.Color _PanelBorderColor = (System.Drawing.Color)new System.Drawing.ColorConverter().ConvertFromInvariantString("#aaaaaa");
		string _PasteFileNameTemplate = "Paste_[date]_[time]";
		Dalrivex.ImageUploader.Restrictions _Restrictions = new Dalrivex.ImageUploader.Restrictions();
		Dalrivex.ImageUploader.StatusPane _StatusPane = new Dalrivex.ImageUploader.StatusPane();
		System.Drawing.Color _TextColor = (System.Drawing.Color)new System.Drawing.ColorConverter().ConvertFromInvariantString("#000000");
		Dalrivex.ImageUploader.FontFormat _TitleFont = new Dalrivex.ImageUploader.FontFormat();
		Dalrivex.ImageUploader.TreePane _TreePane = new Dalrivex.ImageUploader.TreePane();
		Dalrivex.ImageUploader.ImageFormat _UploadButtonImageFormat = new Dalrivex.ImageUploader.ImageFormat();
		string _UploadButtonText;
		Dalrivex.ImageUploader.UploadPane _UploadPane = new Dalrivex.ImageUploader.UploadPane();
		Dalrivex.ImageUploader.UploadProgressDialog _UploadProgressDialog = new Dalrivex.ImageUploader.UploadProgressDialog();
		Dalrivex.ImageUploader.UploadSettings _UploadSettings = new Dalrivex.ImageUploader.UploadSettings();
		System.Web.UI.WebControls.Unit _Width = new System.Web.UI.WebControls.Unit("600px");
		Dalrivex.ImageUploader.Language _language;
		/// <summary>
		/// This cache maps each LocDefaultValueAttribute found to the property descriptor that
		/// carries it and the object that owns that property. UpdateLocalizationAttribute builds it
		/// on first use and keeps it, and a null or empty dictionary is rebuilt on the next call.
		/// </summary>
		Dictionary<LocDefaultValueAttribute, KeyValuePair<System.ComponentModel.PropertyDescriptor, object>> _localizableAttributes;
		/// <summary>
		/// This is the backing field for the Renderer property and stays null until its first
		/// access.
		/// </summary>
		Dalrivex.ImageUploader.BaseRenderer _renderer;
		/// <summary>
		/// For each cached entry, the method sets the attribute's Language to newlanguage and then
		/// writes the attribute's Value into the property. It calls SetValue on the object that
		/// owned the property when the list was built. Language is assigned before Value is read,
		/// so Value is read with the new language in place. Each localizable property is
		/// overwritten, including text set by hand.
		/// </summary>
		private void UpdateLocalizationAttribute(Language newlanguage) {
			// An empty dictionary counts as missing, so if the walk finds no localizable
			// properties, every call walks the property graph again.
			if ((_localizableAttributes == null) || (_localizableAttributes.Count == 0)) {
				_localizableAttributes = GetLocalizationAttributeList(this);
			}

			foreach (KeyValuePair<LocDefaultValueAttribute, KeyValuePair<System.ComponentModel.PropertyDescriptor, object>> x in _localizableAttributes) {
				x.Key.Language = newlanguage;
				// x.Value.Value is the owner recorded during the walk, not necessarily the
				// Uploader, so nested settings objects get their own text properties set.
				x.Value.Key.SetValue(x.Value.Value, x.Key.Value);
			}
		}

		/// <summary>
		/// This overload re-applies localized defaults for the current Language, without the change
		/// check and the design-mode check that the Language setter makes.
		/// </summary>
		internal void UpdateLocalizationAttribute() {
			UpdateLocalizationAttribute(this.Language);
		}

		/// <summary>
		/// The walk starts at depth 0 with a limit of 5. Objects at depths 0 through 5 are scanned
		/// for attributes, and only those at depths 0 through 4 are descended into.
		/// </summary>
		private Dictionary<LocDefaultValueAttribute, KeyValuePair<System.ComponentModel.PropertyDescriptor, object>> GetLocalizationAttributeList(Uploader uploader) {
			Dictionary<LocDefaultValueAttribute, KeyValuePair<System.ComponentModel.PropertyDescriptor, object>> result;
			result = new Dictionary<LocDefaultValueAttribute, KeyValuePair<System.ComponentModel.PropertyDescriptor, object>>();
			FillLocalizationAttributeList(uploader, result, 0, 5);
			return result;
		}

		/// <summary>
		/// This is a recursive walk over TypeDescriptor properties. A property with LocDefaultValue
		/// is recorded against its owner o. A property with ClientMethod is read with GetValue, and
		/// its value is walked in turn when it is non-null and deep is below recursionLimit. For
		/// example, the Uploader at depth 0 descends into UploadPane at depth 1, while a value
		/// reached at depth 5 is scanned but not descended into. Every ClientMethod-tagged value is
		/// walked, including colors, strings and flags.
		/// </summary>
		private void FillLocalizationAttributeList(object o, Dictionary<LocDefaultValueAttribute, KeyValuePair<System.ComponentModel.PropertyDescriptor, object>> list, int deep, int recursionLimit) {
			System.ComponentModel.PropertyDescriptorCollection props = System.ComponentModel.TypeDescriptor.GetProperties(o);
			foreach (System.ComponentModel.PropertyDescriptor pd  in props) {
				LocDefaultValueAttribute attr = (LocDefaultValueAttribute)pd.Attributes[typeof(LocDefaultValueAttribute)];

				if (attr != null) {
					// A key already present keeps the property and owner recorded first. Later
					// matches are skipped instead of replacing it, so Add never meets a duplicate
					// key here.
					if (!list.ContainsKey(attr))
						list.Add(attr, new KeyValuePair<System.ComponentModel.PropertyDescriptor, object>(pd, o));
				}

				ClientMethodAttribute clientMethodAttr = (ClientMethodAttribute)pd.Attributes[typeof(ClientMethodAttribute)];

				if (clientMethodAttr != null) {
					// This calls the getter, so the walk sees the live nested instances; for the
					// getter-only settings objects, these are the field instances created at
					// construction.
					object val = pd.GetValue(o);

					// No visited set is kept, so the depth limit alone bounds the walk. An object
					// reachable by two paths is scanned once per path, and the ContainsKey check
					// keeps the first record.
					if ((val != null) && (deep < recursionLimit)) {
						FillLocalizationAttributeList(val, list, deep + 1, recursionLimit);
					}
				}
			}
		}

		/// <summary>
		/// RefreshProperties.All tells the designer to re-query all properties after a change, so
		/// rewritten localized texts show up in the property grid.
		/// </summary>
		[System.ComponentModel.DefaultValue(Dalrivex.ImageUploader.Language.Default), System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		public Language Language {
			get {
				return _language;
			}

			set {
				// The old value is kept so that assigning the same language again skips the
				// rewrite.
				Language old = _language;
				_language = value;

				// Localized defaults are re-applied here only in the designer; at run time the
				// setter does nothing beyond storing the value.
				if (DesignMode && (old != _language)) {
					UpdateLocalizationAttribute(value);
				}
			}
		}

		/// <summary>
		/// The base handler runs first. Outside design mode, the method then builds the list of
		/// embedded script resources and registers it before registering the startup script; in
		/// design mode neither is registered.
		/// </summary>
		protected override void OnPreRender(System.EventArgs e) {
			base.OnPreRender(e);
			if (!DesignMode) {
				List<string> scriptResources = new List<string>();
				// The main script always comes first in the list, and a DebugScriptLevel above 0
				// selects the non-minified resource.
				scriptResources.Add(this.DebugScriptLevel > 0 ? UploaderScriptDbg : UploaderScript);
				// Language.Default adds no language script. Any other language adds one only when
				// LanguageCodeAttribute gives a non-empty code, so a language without a code
				// leaves the main script alone in the list.
				if (this.Language != Language.Default) {
					string langCode = LanguageCodeAttribute.GetLanguageCode(this.Language);

					if (!string.IsNullOrEmpty(langCode)) {
						// For example, the code "de" gives the resource
						// "Dalrivex.ImageUploader.Resources.dalrivex.uploader.de_localization.js".
						scriptResources.Add(string.Format(LangScript, langCode));
					}
				}
				// All resources go to RegisterClientScriptResource in one list, with the main
				// script before the language script.
				RegisterClientScriptResource(scriptResources);
				// The startup script is registered after the resources, inside the same non-design
				// branch.
				this.RegisterStartupScript();
			}
		}

		/// <summary>
		/// This is the client-side type name, "Dalrivex.ImageUploader.uploader", built from
		/// JsNamespace. Changing JsNamespace changes it too.
		/// </summary>
		protected override string ClientType {
			get {
				return "Dalrivex.ImageUploader." + JsNamespace;
			}
		}
	}
}
