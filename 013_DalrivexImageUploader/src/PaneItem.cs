/*
 * Holds display settings for a pane item: boolean flags, single border and text colors, two-stop
 * gradient fills for the normal, hover, checked, selection and inactive states, icon image
 * formats, tooltip keys, a preview resize quality and a nested QualityMeter. Each property carries
 * a ClientMethod attribute that pairs it with a camel-case client name and a ClientMethodTypes
 * tag. The ASP.NET and component-model attributes control how the page parser and a designer treat
 * each value. Every default is written twice, once in DefaultValue and once in the field
 * initializer, and the two must stay equal. Values live in per-instance fields, need no call order
 * and are stored unchecked.
 */
using System.ComponentModel;
using System.Drawing;
using System.Web.UI;
using Dalrivex.ImageUploader;
using System.Web.UI.WebControls;
using System.ComponentModel.Design.Serialization;

namespace Dalrivex.ImageUploader
{
    /// <summary>
    /// ParseChildren(true) makes the parser read nested markup elements as properties of this
    /// object, and PersistChildren(false) keeps a designer from writing them back as child
    /// controls; the inner-property tags below depend on both.
    /// </summary>
    [TypeConverter(typeof(Dalrivex.ImageUploader.Design.EmptyStringExpandableObjectConverter))]
    [ParseChildren(true), PersistChildren(false)]
    public class PaneItem
    {
        /// <summary>
        /// Being internal, the constructor lets only this assembly create a PaneItem, so page code
        /// reaches one through whatever object exposes it and edits it in place.
        /// </summary>
        internal PaneItem()
        { }

        #region PaneItem Properties

        /// <summary>
        /// Tagged JsBool, unlike the color properties, which are tagged JsString; the DefaultValue
        /// of true matches the initializer below, so a designer persists this only when set to
        /// false.
        /// </summary>
        [Browsable(true), NotifyParentProperty(true)]
        [ClientMethod("enableDisproportionalExifThumbnails", ClientMethodTypes.JsBool)]
        [DefaultValue(true)]
        public bool EnableDisproportionalExifThumbnails
        {
            get { return _EnableDisproportionalExifThumbnails; }
            set { _EnableDisproportionalExifThumbnails = value; }
        }
        private bool _EnableDisproportionalExifThumbnails = true;

        #region Tooltips Properties

        /// <summary>
        /// Starts false both in DefaultValue and in the field, so it is persisted only when
        /// switched on.
        /// </summary>
        [Browsable(true), NotifyParentProperty(true)]
        [ClientMethod("enableFileNameTooltip", ClientMethodTypes.JsBool)]
        [DefaultValue(false)]
        public bool EnableFileNameTooltip
        {
            get { return _EnableFileNameTooltip; }
            set { _EnableFileNameTooltip = value; }
        }
        private bool _EnableFileNameTooltip = false;

        #endregion

        #region Colors

        /// <summary>
        /// The single Color properties in this class have no PersistenceMode, so they persist as
        /// attributes on the tag; DefaultValue(typeof(Color), string) turns its text into a Color
        /// through the type's converter, which makes it comparable with the field.
        /// </summary>
        [Browsable(true), NotifyParentProperty(true)]
        [ClientMethod("checkedHoverBorderColor", ClientMethodTypes.JsString)]
        [DefaultValue(typeof(Color), "#3982cc")]
        public Color CheckedHoverBorderColor
        {
            get { return _CheckedHoverBorderColor; }
            set { _CheckedHoverBorderColor = value; }
        }
        /// <summary>
        /// ColorConverter turns "#3982cc" into red 57, green 130 and blue 204; if this string
        /// changes, the DefaultValue text above must change with it, or a designer will see the
        /// untouched default as modified and write it out.
        /// </summary>
        private Color _CheckedHoverBorderColor = (Color)new System.Drawing.ColorConverter().ConvertFromInvariantString("#3982cc");

        /// <summary>
        /// Each GradientColor property is marked InnerProperty, so it persists as a nested element
        /// rather than as an attribute; its default text holds two hex values separated by a
        /// semicolon.
        /// </summary>
        [Browsable(true), NotifyParentProperty(true), PersistenceMode(PersistenceMode.InnerProperty)]
        [ClientMethod("checkedHoverColor", ClientMethodTypes.JsString)]
        [DefaultValue(typeof(GradientColor), "#cce8ff;#bde0ff")]
        public GradientColor CheckedHoverColor
        {
            get { return _CheckedHoverColor; }
            set { _CheckedHoverColor = value; }
        }
        /// <summary>
        /// GradientColorConverter parses the same "#cce8ff;#bde0ff" text as the DefaultValue above;
        /// the two strings must stay identical.
        /// </summary>
        private GradientColor _CheckedHoverColor = (GradientColor)new Dalrivex.ImageUploader.GradientColorConverter().ConvertFromInvariantString("#cce8ff;#bde0ff");

        /// <summary>
        /// Defaults to #8ab3dc, a different value from CheckedHoverBorderColor, so the checked
        /// item's border changes when the pointer moves over it.
        /// </summary>
        [Browsable(true), NotifyParentProperty(true)]
        [ClientMethod("checkedItemBorderColor", ClientMethodTypes.JsString)]
        [DefaultValue(typeof(Color), "#8ab3dc")]
        public Color CheckedItemBorderColor
        {
            get { return _CheckedItemBorderColor; }
            set { _CheckedItemBorderColor = value; }
        }
        private Color _CheckedItemBorderColor = (Color)new System.Drawing.ColorConverter().ConvertFromInvariantString("#8ab3dc");

        /// <summary>
        /// Shares its gradient default with CheckedHoverColor; only the border colors differ
        /// between the checked and checked-hover states.
        /// </summary>
        [Browsable(true), NotifyParentProperty(true), PersistenceMode(PersistenceMode.InnerProperty)]
        [ClientMethod("checkedItemColor", ClientMethodTypes.JsString)]
        [DefaultValue(typeof(GradientColor), "#cce8ff;#bde0ff")]
        public GradientColor CheckedItemColor
        {
            get { return _CheckedItemColor; }
            set { _CheckedItemColor = value; }
        }
        private GradientColor _CheckedItemColor = (GradientColor)new Dalrivex.ImageUploader.GradientColorConverter().ConvertFromInvariantString("#cce8ff;#bde0ff");

        /// <summary>
        /// Its default of #000000, red, green and blue all zero, matches SelectedTextColor.
        /// </summary>
        [Browsable(true), NotifyParentProperty(true)]
        [ClientMethod("checkedItemTextColor", ClientMethodTypes.JsString)]
        [DefaultValue(typeof(Color), "#000000")]
        public Color CheckedItemTextColor
        {
            get { return _CheckedItemTextColor; }
            set { _CheckedItemTextColor = value; }
        }
        private Color _CheckedItemTextColor = (Color)new System.Drawing.ColorConverter().ConvertFromInvariantString("#000000");

        /// <summary>
        /// Defaults to #3982cc; the inactive counterpart, InactiveCheckedSelectionBorderColor,
        /// defaults to #8ab3dc instead, the only checked-state default that differs between the two
        /// sets.
        /// </summary>
        [Browsable(true), NotifyParentProperty(true)]
        [ClientMethod("checkedSelectionBorderColor", ClientMethodTypes.JsString)]
        [DefaultValue(typeof(Color), "#3982cc")]
        public Color CheckedSelectionBorderColor
        {
            get { return _CheckedSelectionBorderColor; }
            set { _CheckedSelectionBorderColor = value; }
        }
        private Color _CheckedSelectionBorderColor = (Color)new System.Drawing.ColorConverter().ConvertFromInvariantString("#3982cc");

        /// <summary>
        /// Same gradient default as the other checked-state fills.
        /// </summary>
        [Browsable(true), NotifyParentProperty(true), PersistenceMode(PersistenceMode.InnerProperty)]
        [ClientMethod("checkedSelectionColor", ClientMethodTypes.JsString)]
        [DefaultValue(typeof(GradientColor), "#cce8ff;#bde0ff")]
        public GradientColor CheckedSelectionColor
        {
            get { return _CheckedSelectionColor; }
            set { _CheckedSelectionColor = value; }
        }
        private GradientColor _CheckedSelectionColor = (GradientColor)new Dalrivex.ImageUploader.GradientColorConverter().ConvertFromInvariantString("#cce8ff;#bde0ff");

        /// <summary>
        /// Same border default as CheckedSelectionBorderColor, so with defaults hovering over a
        /// checked selection leaves the border unchanged.
        /// </summary>
        [Browsable(true), NotifyParentProperty(true)]
        [ClientMethod("checkedSelectionHoverBorderColor", ClientMethodTypes.JsString)]
        [DefaultValue(typeof(Color), "#3982cc")]
        public Color CheckedSelectionHoverBorderColor
        {
            get { return _CheckedSelectionHoverBorderColor; }
            set { _CheckedSelectionHoverBorderColor = value; }
        }
        private Color _CheckedSelectionHoverBorderColor = (Color)new System.Drawing.ColorConverter().ConvertFromInvariantString("#3982cc");

        /// <summary>
        /// Keeps the checked gradient default; change this and its DefaultValue together.
        /// </summary>
        [Browsable(true), NotifyParentProperty(true), PersistenceMode(PersistenceMode.InnerProperty)]
        [ClientMethod("checkedSelectionHoverColor", ClientMethodTypes.JsString)]
        [DefaultValue(typeof(GradientColor), "#cce8ff;#bde0ff")]
        public GradientColor CheckedSelectionHoverColor
        {
            get { return _CheckedSelectionHoverColor; }
            set { _CheckedSelectionHoverColor = value; }
        }
        private GradientColor _CheckedSelectionHoverColor = (GradientColor)new Dalrivex.ImageUploader.GradientColorConverter().ConvertFromInvariantString("#cce8ff;#bde0ff");

        /// <summary>
        /// The default is written in upper-case hex; ColorConverter reads it the same as lower
        /// case, so the attribute and the initializer still yield equal colors.
        /// </summary>
        [Browsable(true), NotifyParentProperty(true)]
        [ClientMethod("hoverBorderColor", ClientMethodTypes.JsString)]
        [DefaultValue(typeof(Color), "#99DEFD")]
        public Color HoverBorderColor
        {
            get { return _HoverBorderColor; }
            set { _HoverBorderColor = value; }
        }
        private Color _HoverBorderColor = (Color)new System.Drawing.ColorConverter().ConvertFromInvariantString("#99DEFD");

        /// <summary>
        /// Both stops of the default are the same color, so the hover fill looks flat until someone
        /// sets two different stops.
        /// </summary>
        [Browsable(true), NotifyParentProperty(true), PersistenceMode(PersistenceMode.InnerProperty)]
        [ClientMethod("hoverColor", ClientMethodTypes.JsString)]
        [DefaultValue(typeof(GradientColor), "#edf7ff;#edf7ff")]
        public GradientColor HoverColor
        {
            get { return _HoverColor; }
            set { _HoverColor = value; }
        }
        /// <summary>
        /// Parsed from "#edf7ff;#edf7ff", which must stay identical to the DefaultValue text above.
        /// </summary>
        private GradientColor _HoverColor = (GradientColor)new Dalrivex.ImageUploader.GradientColorConverter().ConvertFromInvariantString("#edf7ff;#edf7ff");

        /// <summary>
        /// The Inactive properties repeat the checked set under separate client names, so each
        /// state can be styled on its own.
        /// </summary>
        [Browsable(true), NotifyParentProperty(true)]
        [ClientMethod("inactiveCheckedHoverBorderColor", ClientMethodTypes.JsString)]
        [DefaultValue(typeof(Color), "#3982cc")]
        public Color InactiveCheckedHoverBorderColor
        {
            get { return _InactiveCheckedHoverBorderColor; }
            set { _InactiveCheckedHoverBorderColor = value; }
        }
        private Color _InactiveCheckedHoverBorderColor = (Color)new System.Drawing.ColorConverter().ConvertFromInvariantString("#3982cc");

        /// <summary>
        /// Same default as CheckedHoverColor; setting one does not change the other.
        /// </summary>
        [Browsable(true), NotifyParentProperty(true), PersistenceMode(PersistenceMode.InnerProperty)]
        [ClientMethod("inactiveCheckedHoverColor", ClientMethodTypes.JsString)]
        [DefaultValue(typeof(GradientColor), "#cce8ff;#bde0ff")]
        public GradientColor InactiveCheckedHoverColor
        {
            get { return _InactiveCheckedHoverColor; }
            set { _InactiveCheckedHoverColor = value; }
        }
        private GradientColor _InactiveCheckedHoverColor = (GradientColor)new Dalrivex.ImageUploader.GradientColorConverter().ConvertFromInvariantString("#cce8ff;#bde0ff");


        /// <summary>
        /// Defaults to #8ab3dc, the same as CheckedItemBorderColor.
        /// </summary>
        [Browsable(true), NotifyParentProperty(true)]
        [ClientMethod("inactiveCheckedItemBorderColor", ClientMethodTypes.JsString)]
        [DefaultValue(typeof(Color), "#8ab3dc")]
        public Color InactiveCheckedItemBorderColor
        {
            get { return _InactiveCheckedItemBorderColor; }
            set { _InactiveCheckedItemBorderColor = value; }
        }
        private Color _InactiveCheckedItemBorderColor = (Color)new System.Drawing.ColorConverter().ConvertFromInvariantString("#8ab3dc");

        /// <summary>
        /// Same gradient default as CheckedItemColor.
        /// </summary>
        [Browsable(true), NotifyParentProperty(true), PersistenceMode(PersistenceMode.InnerProperty)]
        [ClientMethod("inactiveCheckedItemColor", ClientMethodTypes.JsString)]
        [DefaultValue(typeof(GradientColor), "#cce8ff;#bde0ff")]
        public GradientColor InactiveCheckedItemColor
        {
            get { return _InactiveCheckedItemColor; }
            set { _InactiveCheckedItemColor = value; }
        }
        private GradientColor _InactiveCheckedItemColor = (GradientColor)new Dalrivex.ImageUploader.GradientColorConverter().ConvertFromInvariantString("#cce8ff;#bde0ff");

        /// <summary>
        /// Here the default is #8ab3dc, not the #3982cc that CheckedSelectionBorderColor uses.
        /// </summary>
        [Browsable(true), NotifyParentProperty(true)]
        [ClientMethod("inactiveCheckedSelectionBorderColor", ClientMethodTypes.JsString)]
        [DefaultValue(typeof(Color), "#8ab3dc")]
        public Color InactiveCheckedSelectionBorderColor
        {
            get { return _InactiveCheckedSelectionBorderColor; }
            set { _InactiveCheckedSelectionBorderColor = value; }
        }
        private Color _InactiveCheckedSelectionBorderColor = (Color)new System.Drawing.ColorConverter().ConvertFromInvariantString("#8ab3dc");

        /// <summary>
        /// Same gradient default as CheckedSelectionColor.
        /// </summary>
        [Browsable(true), NotifyParentProperty(true), PersistenceMode(PersistenceMode.InnerProperty)]
        [ClientMethod("inactiveCheckedSelectionColor", ClientMethodTypes.JsString)]
        [DefaultValue(typeof(GradientColor), "#cce8ff;#bde0ff")]
        public GradientColor InactiveCheckedSelectionColor
        {
            get { return _InactiveCheckedSelectionColor; }
            set { _InactiveCheckedSelectionColor = value; }
        }
        private GradientColor _InactiveCheckedSelectionColor = (GradientColor)new Dalrivex.ImageUploader.GradientColorConverter().ConvertFromInvariantString("#cce8ff;#bde0ff");

        /// <summary>
        /// Defaults to #3982cc like the active checked-selection hover border.
        /// </summary>
        [Browsable(true), NotifyParentProperty(true)]
        [ClientMethod("inactiveCheckedSelectionHoverBorderColor", ClientMethodTypes.JsString)]
        [DefaultValue(typeof(Color), "#3982cc")]
        public Color InactiveCheckedSelectionHoverBorderColor
        {
            get { return _InactiveCheckedSelectionHoverBorderColor; }
            set { _InactiveCheckedSelectionHoverBorderColor = value; }
        }
        private Color _InactiveCheckedSelectionHoverBorderColor = (Color)new System.Drawing.ColorConverter().ConvertFromInvariantString("#3982cc");

        /// <summary>
        /// Same default as CheckedSelectionHoverColor.
        /// </summary>
        [Browsable(true), NotifyParentProperty(true), PersistenceMode(PersistenceMode.InnerProperty)]
        [ClientMethod("inactiveCheckedSelectionHoverColor", ClientMethodTypes.JsString)]
        [DefaultValue(typeof(GradientColor), "#cce8ff;#bde0ff")]
        public GradientColor InactiveCheckedSelectionHoverColor 
        { 
            get { return _InactiveCheckedSelectionHoverColor; } 
            set { _InactiveCheckedSelectionHoverColor = value; }
        }
        /// <summary>
        /// Uses the unqualified name GradientColorConverter; inside the Dalrivex.ImageUploader
        /// namespace this resolves to the same type the other initializers name in full.
        /// </summary>
        private GradientColor _InactiveCheckedSelectionHoverColor = (GradientColor)new GradientColorConverter().ConvertFromInvariantString("#cce8ff;#bde0ff");

        /// <summary>
        /// Same default as SelectionBorderColor.
        /// </summary>
        [Browsable(true), NotifyParentProperty(true)]
        [ClientMethod("inactiveSelectionBorderColor", ClientMethodTypes.JsString)]
        [DefaultValue(typeof(Color), "#bacfe3")]
        public Color InactiveSelectionBorderColor
        {
            get { return _InactiveSelectionBorderColor; }
            set { _InactiveSelectionBorderColor = value; }
        }
        private Color _InactiveSelectionBorderColor = (Color)new System.Drawing.ColorConverter().ConvertFromInvariantString("#bacfe3");

        /// <summary>
        /// Same two-stop default as SelectionColor.
        /// </summary>
        [Browsable(true), NotifyParentProperty(true), PersistenceMode(PersistenceMode.InnerProperty)]
        [ClientMethod("inactiveSelectionColor", ClientMethodTypes.JsString)]
        [DefaultValue(typeof(GradientColor), "#e5f3ff;#d8edff")]
        public GradientColor InactiveSelectionColor
        {
            get { return _InactiveSelectionColor; }
            set { _InactiveSelectionColor = value; }
        }
        private GradientColor _InactiveSelectionColor = (GradientColor)new Dalrivex.ImageUploader.GradientColorConverter().ConvertFromInvariantString("#e5f3ff;#d8edff");

        /// <summary>
        /// Stored and emitted like the other Color properties, with the tag JsString.
        /// </summary>
        [Browsable(true), NotifyParentProperty(true)]
        [ClientMethod("selectedTextColor", ClientMethodTypes.JsString)]
        [DefaultValue(typeof(Color), "#000000")]
        public Color SelectedTextColor
        {
            get { return _SelectedTextColor; }
            set { _SelectedTextColor = value; }
        }
        private Color _SelectedTextColor = (Color)new System.Drawing.ColorConverter().ConvertFromInvariantString("#000000");

        /// <summary>
        /// Defaults to #bacfe3, lighter than the #3982cc that SelectionHoverBorderColor uses.
        /// </summary>
        [Browsable(true), NotifyParentProperty(true)]
        [ClientMethod("selectionBorderColor", ClientMethodTypes.JsString)]
        [DefaultValue(typeof(Color), "#bacfe3")]
        public Color SelectionBorderColor
        {
            get { return _SelectionBorderColor; }
            set { _SelectionBorderColor = value; }
        }
        private Color _SelectionBorderColor = (Color)new System.Drawing.ColorConverter().ConvertFromInvariantString("#bacfe3");

        /// <summary>
        /// Its default "#e5f3ff;#d8edff" differs from the checked gradients; keep the attribute and
        /// the initializer in step.
        /// </summary>
        [Browsable(true), NotifyParentProperty(true), PersistenceMode(PersistenceMode.InnerProperty)]
        [ClientMethod("selectionColor", ClientMethodTypes.JsString)]
        [DefaultValue(typeof(GradientColor), "#e5f3ff;#d8edff")]
        public GradientColor SelectionColor
        {
            get { return _SelectionColor; }
            set { _SelectionColor = value; }
        }
        private GradientColor _SelectionColor = (GradientColor)new Dalrivex.ImageUploader.GradientColorConverter().ConvertFromInvariantString("#e5f3ff;#d8edff");

        /// <summary>
        /// Same default as CheckedSelectionHoverBorderColor.
        /// </summary>
        [Browsable(true), NotifyParentProperty(true)]
        [ClientMethod("selectionHoverBorderColor", ClientMethodTypes.JsString)]
        [DefaultValue(typeof(Color), "#3982cc")]
        public Color SelectionHoverBorderColor
        {
            get { return _SelectionHoverBorderColor; }
            set { _SelectionHoverBorderColor = value; }
        }
        private Color _SelectionHoverBorderColor = (Color)new System.Drawing.ColorConverter().ConvertFromInvariantString("#3982cc");

        /// <summary>
        /// Default gradient shared with the checked-state fills.
        /// </summary>
        [Browsable(true), NotifyParentProperty(true), PersistenceMode(PersistenceMode.InnerProperty)]
        [ClientMethod("selectionHoverColor", ClientMethodTypes.JsString)]
        [DefaultValue(typeof(GradientColor), "#cce8ff;#bde0ff")]
        public GradientColor SelectionHoverColor
        {
            get { return _SelectionHoverColor; }
            set { _SelectionHoverColor = value; }
        }
        private GradientColor _SelectionHoverColor = (GradientColor)new Dalrivex.ImageUploader.GradientColorConverter().ConvertFromInvariantString("#cce8ff;#bde0ff");
        #endregion Colors
        #region Items Images

        /// <summary>
        /// Read-only with no DefaultValue: the ImageFormat is created once per PaneItem and never
        /// replaced, so markup and code change its members in place through the InnerProperty
        /// element; it is still tagged JsString.
        /// </summary>
        [Browsable(true), NotifyParentProperty(true), PersistenceMode(PersistenceMode.InnerProperty)]
        [ClientMethod("descriptionAddedIconImageFormat", ClientMethodTypes.JsString)]
        public ImageFormat DescriptionAddedIconImageFormat
        {
            get { return _DescriptionAddedIconImageFormat; }
        }
        /// <summary>
        /// Created with the owning PaneItem, so the getter never returns null and each PaneItem has
        /// its own instance.
        /// </summary>
        private ImageFormat _DescriptionAddedIconImageFormat = new ImageFormat();

        /// <summary>
        /// Same read-only, set-in-place pattern as DescriptionAddedIconImageFormat.
        /// </summary>
        [Browsable(true), NotifyParentProperty(true), PersistenceMode(PersistenceMode.InnerProperty)]
        [ClientMethod("descriptionEditorIconImageFormat", ClientMethodTypes.JsString)]
        public ImageFormat DescriptionEditorIconImageFormat
        {
            get { return _DescriptionEditorIconImageFormat; }
        }
        private ImageFormat _DescriptionEditorIconImageFormat = new ImageFormat();

        /// <summary>
        /// Its own ImageFormat instance; editing it does not touch the other icon formats.
        /// </summary>
        [Browsable(true), NotifyParentProperty(true), PersistenceMode(PersistenceMode.InnerProperty)]
        [ClientMethod("imageCroppedIconImageFormat", ClientMethodTypes.JsString)]
        public ImageFormat ImageCroppedIconImageFormat
        {
            get { return _ImageCroppedIconImageFormat; }
        }
        private ImageFormat _ImageCroppedIconImageFormat = new ImageFormat();

        /// <summary>
        /// Follows the same pattern: there is no setter, so assigning a new ImageFormat will not
        /// compile.
        /// </summary>
        [Browsable(true), NotifyParentProperty(true), PersistenceMode(PersistenceMode.InnerProperty)]
        [ClientMethod("imageEditorIconImageFormat", ClientMethodTypes.JsString)]
        public ImageFormat ImageEditorIconImageFormat
        {
            get { return _ImageEditorIconImageFormat; }
        }
        private ImageFormat _ImageEditorIconImageFormat = new ImageFormat();

        /// <summary>
        /// Read-only inner property like the other icon formats.
        /// </summary>
        [Browsable(true), NotifyParentProperty(true), PersistenceMode(PersistenceMode.InnerProperty)]
        [ClientMethod("removalIconImageFormat", ClientMethodTypes.JsString)]
        public ImageFormat RemovalIconImageFormat
        {
            get { return _RemovalIconImageFormat; }
        }
        private ImageFormat _RemovalIconImageFormat = new ImageFormat();

        /// <summary>
        /// Last of the six icon formats; each is created in its own field initializer.
        /// </summary>
        [Browsable(true), NotifyParentProperty(true), PersistenceMode(PersistenceMode.InnerProperty)]
        [ClientMethod("rotationIconImageFormat", ClientMethodTypes.JsString)]
        public ImageFormat RotationIconImageFormat
        {
            get { return _RotationIconImageFormat; }
        }
        private ImageFormat _RotationIconImageFormat = new ImageFormat();

        #endregion

        /// <summary>
        /// The tooltip properties use LocDefaultValue with a resource-style key instead of
        /// DefaultValue, and their fields start null, so an unset tooltip is null here.
        /// </summary>
        [Browsable(true), NotifyParentProperty(true)]
        [ClientMethod("descriptionEditorIconTooltip", ClientMethodTypes.JsString)]
        [LocDefaultValue("paneItem_descriptionEditorIconTooltip")]
        public string DescriptionEditorIconTooltip
        {
            get { return _DescriptionEditorIconTooltip; }
            set { _DescriptionEditorIconTooltip = value; }
        }
        /// <summary>
        /// Stays null until the setter is called.
        /// </summary>
        private string _DescriptionEditorIconTooltip = null;

        /// <summary>
        /// Same key-plus-null pattern as DescriptionEditorIconTooltip.
        /// </summary>
        [Browsable(true), NotifyParentProperty(true)]
        [ClientMethod("imageCroppedIconTooltip", ClientMethodTypes.JsString)]
        [LocDefaultValue("paneItem_imageCroppedIconTooltip")]
        public string ImageCroppedIconTooltip
        {
            get { return _ImageCroppedIconTooltip; }
            set { _ImageCroppedIconTooltip = value; }
        }
        private string _ImageCroppedIconTooltip = null;

        /// <summary>
        /// Key "paneItem_imageEditorIconTooltip"; the field starts null.
        /// </summary>
        [Browsable(true), NotifyParentProperty(true)]
        [ClientMethod("imageEditorIconTooltip", ClientMethodTypes.JsString)]
        [LocDefaultValue("paneItem_imageEditorIconTooltip")]
        public string ImageEditorIconTooltip
        {
            get { return _ImageEditorIconTooltip; }
            set { _ImageEditorIconTooltip = value; }
        }
        private string _ImageEditorIconTooltip = null;

        /// <summary>
        /// Stored as given; a null or empty string is accepted without checks.
        /// </summary>
        [Browsable(true), NotifyParentProperty(true)]
        [ClientMethod("removalIconTooltip", ClientMethodTypes.JsString)]
        [LocDefaultValue("paneItem_removalIconTooltip")]
        public string RemovalIconTooltip
        {
            get { return _RemovalIconTooltip; }
            set { _RemovalIconTooltip = value; }
        }
        private string _RemovalIconTooltip = null;

        /// <summary>
        /// Same null-default tooltip pattern as the four above.
        /// </summary>
        [Browsable(true), NotifyParentProperty(true)]
        [ClientMethod("rotationIconTooltip", ClientMethodTypes.JsString)]
        [LocDefaultValue("paneItem_rotationIconTooltip")]
        public string RotationIconTooltip
        {
            get { return _RotationIconTooltip; }
            set { _RotationIconTooltip = value; }
        }
        private string _RotationIconTooltip = null;

        /// <summary>
        /// The enum default in the attribute and the initializer are both ResizeQuality.Medium; a
        /// designer persists only values other than Medium.
        /// </summary>
        [Browsable(true), NotifyParentProperty(true)]
        [ClientMethod("previewQuality", ClientMethodTypes.JsString)]
        [DefaultValue(ResizeQuality.Medium)]
        public ResizeQuality PreviewQuality
        {
            get { return _PreviewQuality; }
            set { _PreviewQuality = value; }
        }
        private ResizeQuality _PreviewQuality = ResizeQuality.Medium;

        /// <summary>
        /// The only JsObject-tagged member; read-only like the image formats, so its colors and
        /// size are edited on the existing QualityMeter and persisted as a nested element.
        /// </summary>
        [Browsable(true), NotifyParentProperty(true)]
        [ClientMethod("qualityMeter", ClientMethodTypes.JsObject)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public QualityMeter QualityMeter
        {
            get { return _QualityMeter; }
        }
        /// <summary>
        /// Calls QualityMeter's internal constructor, which this assembly can reach; each PaneItem
        /// owns exactly one meter.
        /// </summary>
        private QualityMeter _QualityMeter = new QualityMeter();

        /// <summary>
        /// JsBool flag; false in both the attribute and the field.
        /// </summary>
        [Browsable(true), NotifyParentProperty(true)]
        [ClientMethod("showFileNameInThumbnailsView", ClientMethodTypes.JsBool)]
        [DefaultValue(false)]
        public bool ShowFileNameInThumbnailsView
        {
            get { return _ShowFileNameInThumbnailsView; }
            set { _ShowFileNameInThumbnailsView = value; }
        }
        private bool _ShowFileNameInThumbnailsView = false;

        /// <summary>
        /// Single border color with a white default, persisted as an attribute like the other Color
        /// properties.
        /// </summary>
        [Browsable(true), NotifyParentProperty(true)]
        [ClientMethod("uploadIndicatorBorderColor", ClientMethodTypes.JsString)]
        [DefaultValue(typeof(Color), "#ffffff")]
        public Color UploadIndicatorBorderColor
        {
            get { return _UploadIndicatorBorderColor; }
            set { _UploadIndicatorBorderColor = value; }
        }
        private Color _UploadIndicatorBorderColor = (Color)new System.Drawing.ColorConverter().ConvertFromInvariantString("#ffffff");

        /// <summary>
        /// Both stops default to white, giving a flat fill; like the other gradients it persists as
        /// an inner element.
        /// </summary>
        [Browsable(true), NotifyParentProperty(true), PersistenceMode(PersistenceMode.InnerProperty)]
        [ClientMethod("uploadIndicatorColor", ClientMethodTypes.JsString)]
        [DefaultValue(typeof(GradientColor), "#ffffff;#ffffff")]
        public GradientColor UploadIndicatorColor
        {
            get { return _UploadIndicatorColor; }
            set { _UploadIndicatorColor = value; }
        }
        /// <summary>
        /// Must match the "#ffffff;#ffffff" DefaultValue text above.
        /// </summary>
        private GradientColor _UploadIndicatorColor = (GradientColor)new Dalrivex.ImageUploader.GradientColorConverter().ConvertFromInvariantString("#ffffff;#ffffff");
        #endregion
    }

    /// <summary>
    /// Uses the same type converter as PaneItem but no ParseChildren or PersistChildren attributes;
    /// it is reached through PaneItem.QualityMeter, whose PersistenceMode makes it a nested
    /// element.
    /// </summary>
    [TypeConverter(typeof(Dalrivex.ImageUploader.Design.EmptyStringExpandableObjectConverter))]
    public class QualityMeter
    {
        /// <summary>
        /// Internal, so outside code gets a meter only through PaneItem.QualityMeter.
        /// </summary>
        internal QualityMeter()
        { }

        /// <summary>
        /// Each meter property has a ClientMethod name, a tag and a DefaultValue that matches its
        /// field initializer.
        /// </summary>
        [Browsable(true), NotifyParentProperty(true)]
        [ClientMethod("acceptableQualityColor", ClientMethodTypes.JsString)]
        [DefaultValue(typeof(Color), "#ffc600")]
        public Color AcceptableQualityColor
        {
            get { return _AcceptableQualityColor; }
            set { _AcceptableQualityColor = value; }
        }
        private Color _AcceptableQualityColor = (Color)new System.Drawing.ColorConverter().ConvertFromInvariantString("#ffc600");

        /// <summary>
        /// Defaults to #ffffff, red, green and blue each 255.
        /// </summary>
        [Browsable(true), NotifyParentProperty(true)]
        [ClientMethod("backgroundColor", ClientMethodTypes.JsString)]
        [DefaultValue(typeof(Color), "#ffffff")]
        public Color BackgroundColor
        {
            get { return _BackgroundColor; }
            set { _BackgroundColor = value; }
        }
        private Color _BackgroundColor = (Color)new System.Drawing.ColorConverter().ConvertFromInvariantString("#ffffff");

        /// <summary>
        /// Defaults to #154575; change the attribute and the initializer together.
        /// </summary>
        [Browsable(true), NotifyParentProperty(true)]
        [ClientMethod("borderColor", ClientMethodTypes.JsString)]
        [DefaultValue(typeof(Color), "#154575")]
        public Color BorderColor
        {
            get { return _BorderColor; }
            set { _BorderColor = value; }
        }
        private Color _BorderColor = (Color)new System.Drawing.ColorConverter().ConvertFromInvariantString("#154575");

        /// <summary>
        /// Plain string tagged JsString; the default is the empty string, not null, so a designer
        /// persists it only once text is set, and the setter takes any value, null included.
        /// </summary>
        [Browsable(true), NotifyParentProperty(true)]
        [ClientMethod("formats", ClientMethodTypes.JsString)]
        [DefaultValue("")]
        public string Formats
        {
            get { return _Formats; }
            set { _Formats = value; }
        }
        private string _Formats = "";

        /// <summary>
        /// The only JsNumber-tagged member; DefaultValue(11) is an int, matching the int field, so
        /// the two compare equal and an unchanged height is not persisted.
        /// </summary>
        [Browsable(true), NotifyParentProperty(true)]
        [ClientMethod("height", ClientMethodTypes.JsNumber)]
        [DefaultValue(11)]
        public int Height
        {
            get { return _Height; }
            set { _Height = value; }
        }
        private int _Height = 11;

        /// <summary>
        /// Defaults to #5bc529, distinct from the acceptable and low quality colors.
        /// </summary>
        [Browsable(true), NotifyParentProperty(true)]
        [ClientMethod("highQualityColor", ClientMethodTypes.JsString)]
        [DefaultValue(typeof(Color), "#5bc529")]
        public Color HighQualityColor
        {
            get { return _HighQualityColor; }
            set { _HighQualityColor = value; }
        }
        private Color _HighQualityColor = (Color)new System.Drawing.ColorConverter().ConvertFromInvariantString("#5bc529");

        /// <summary>
        /// Defaults to #ececec; like every color here it is parsed from the invariant string in its
        /// initializer.
        /// </summary>
        [Browsable(true), NotifyParentProperty(true)]
        [ClientMethod("lowQualityColor", ClientMethodTypes.JsString)]
        [DefaultValue(typeof(Color), "#ececec")]
        public Color LowQualityColor
        {
            get { return _LowQualityColor; }
            set { _LowQualityColor = value; }
        }
        private Color _LowQualityColor = (Color)new System.Drawing.ColorConverter().ConvertFromInvariantString("#ececec");


}
}
