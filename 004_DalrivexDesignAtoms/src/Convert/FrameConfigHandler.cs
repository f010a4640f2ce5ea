/*
 * Turns PSD layer names and IDML spread item names into frame configuration objects. Settings come
 * from bracketed markers inside a name, such as <BG> or <PH_t>. The static regex extracts them,
 * and two case-insensitive dictionaries map each marker to a setter on a
 * TemplateConfig.FrameConfig. A marker whose full text is registered as a template shortcut is
 * merged in as a whole config instead. A second config is found by walking the frame's parent
 * chain root-first through the nested Frames dictionaries of a TemplateConfig, and IMergeUtil
 * combines the two results.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

using NLog;

using Dalrivex.DesignAtoms.ColorManagement;
using Dalrivex.DesignAtoms.Convert.Psd;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Services;

using static Dalrivex.DesignAtoms.Convert.Psd.PsdParser;

using AutoLayoutAlignItems = Dalrivex.DesignAtoms.Convert.TemplateConfig.AutoLayoutAlignItems;
using AutoLayoutAnchorPoint = Dalrivex.DesignAtoms.Model.Items.AutoLayoutSettings.AutoLayoutAnchorPoint;
using AutoLayoutOrientation = Dalrivex.DesignAtoms.Model.Items.AutoLayoutSettings.AutoLayoutOrientation;

namespace Dalrivex.DesignAtoms.Convert
{
    /// <summary>
    /// Entry points for callers: one GetConfig overload per source format, plus a check for the
    /// design placeholder marker.
    /// </summary>
    public interface IFrameConfigHandler
    {
        IIdmlFrameConfig GetConfig(GraphicsMill.Codecs.Idml.SpreadItem idmlItem);
        IPsdFrameConfig GetConfig(GraphicsMill.Codecs.Frame frame);
        /// <summary>
        /// True when the name carries a DPH marker whose value is not "f". So &lt;DPH&gt; and
        /// &lt;DPH_t&gt; count, while &lt;DPH_f&gt; does not.
        /// </summary>
        bool IsDesignPlaceholder(string name);
    }

    public class FrameConfigHandler : IFrameConfigHandler
    {
        #region Infrastructure
        /// <summary>
        /// One marker parsed out of a frame name by GetMarkers.
        /// </summary>
        protected class Marker
        {
            /// <summary>
            /// The part before the first underscore that the regex accepts, used as the lookup key
            /// in the converter dictionaries.
            /// </summary>
            public string Name;
            /// <summary>
            /// Null for a bare marker like &lt;BG&gt;, which the bool parsers read as true.
            /// </summary>
            public string Value;
            /// <summary>
            /// The marker text without its angle brackets, for example "PH_t" for &lt;PH_t&gt;.
            /// Shortcut lookup uses this text, so a shortcut can bind a specific name and value
            /// pair.
            /// </summary>
            public string FullName;
        }

        /// <summary>
        /// Base class that gives the typed handler subclasses a shared string-to-value conversion.
        /// </summary>
        protected class MarkerHandler
        {
            private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

            /// <summary>
            /// Converts raw marker text to destType and never throws. For bool, a null or empty
            /// value means true, "t"/"f" map case-insensitively, and any other text logs a warning
            /// and still yields true. Other types go through Convert.ChangeType. If that fails, the
            /// method logs and returns the type's default value, such as 0 for int, or null for
            /// reference types.
            /// </summary>
            protected static object ConvertValue(string value, Type destType)
            {
                if (destType == typeof(bool))
                {
                    if (string.IsNullOrEmpty(value))
                        return true;
                    switch (value.ToLower())
                    {
                        case "t":
                            return true;
                        case "f":
                            return false;
                        default:
                            _logger.Warn("Unexpected marker value " + value);
                            return true;
                    }
                }
                try
                {
                    // ChangeType uses the current culture, so numeric text such as "1.5" may parse
                    // differently depending on the thread culture.
                    return System.Convert.ChangeType(value, destType);
                }
                catch (Exception e)
                {
                    _logger.Warn("Unable to parse marker value " + value + ". Reason: " + e.Message);
                    return destType.IsValueType
                        ? Activator.CreateInstance(destType)
                        : null;
                }
            }
        }

        /// <summary>
        /// Holds a factory that builds a Model.Container from a marker's raw string value.
        /// </summary>
        protected class ContainerMarkerHandler : MarkerHandler
        {
            public readonly Func<string, Model.Container> CreateContainer;

            public ContainerMarkerHandler(Func<string, Model.Container> createContainer)
            {
                CreateContainer = createContainer;
            }
        }


        /// <summary>
        /// Adapts a factory that takes T: the base factory first converts the string with
        /// ConvertValue, so a bad value reaches createContainer as T's default rather than
        /// throwing.
        /// </summary>
        protected class ContainerMarkerHandlerT<T> : ContainerMarkerHandler
        {
            public ContainerMarkerHandlerT(Func<T, Model.Container> createContainer)
                : base(value => createContainer((T)ConvertValue(value, typeof(T))))
            { }
        }

        /// <summary>
        /// Holds a setter that applies a marker's raw string value to an item.
        /// </summary>
        protected class ItemMarkerHandler : MarkerHandler
        {
            public readonly Action<string, BaseItem> SetProperty;

            public ItemMarkerHandler(Action<string, BaseItem> setProperty)
            {
                SetProperty = setProperty;
            }
        }

        /// <summary>
        /// Wraps a setter typed on both value and item into the untyped base form, so handlers for
        /// different item kinds can share one collection.
        /// </summary>
        protected class ItemMarkerHandlerT<TVal, TItem> : ItemMarkerHandler
            where TItem : BaseItem
        {
            private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

            public ItemMarkerHandlerT(Action<TVal, TItem> setProperty)
                : base(ToBaseSetProperty(setProperty))
            { }

            private static Action<string, BaseItem> ToBaseSetProperty(Action<TVal, TItem> setProperty)
            {
                return (value, item) =>
                {
                    // A marker applied to an item of another type is skipped with a trace message
                    // instead of failing.
                    var typedItem = item as TItem;
                    if (typedItem == null)
                    {
                        _logger.Trace("Marker is not suitable for this item type");
                        return;
                    }
                    // Conversion happens only after the item type check passes, so unsuitable
                    // items never trigger conversion warnings.
                    var typedValue = (TVal)ConvertValue(value, typeof(TVal));
                    setProperty(typedValue, typedItem);
                };
            }
        }

        #endregion

        private readonly Logger _logger = LogManager.GetCurrentClassLogger();

        private readonly IMergeUtil _mergeUtil;

        /// <summary>
        /// Marker name to setter, for markers valid in both PSD and IDML names. Keys compare
        /// case-insensitively, so &lt;bg&gt; and &lt;BG&gt; behave the same.
        /// </summary>
        private readonly Dictionary<string, Action<string, IFrameConfig>> _commonMarkerConverters;
        /// <summary>
        /// Markers honored only when GetConfigFromFrameName runs with psdOnly set; in IDML names
        /// they are reported and skipped.
        /// </summary>
        private readonly Dictionary<string, Action<string, IPsdFrameConfig>> _psdMarkerConverters;

        private TemplateConfigShortcuts TemplateShortcuts { get; }

        /// <summary>
        /// Group 1 is the marker name and group 2 its value for the &lt;NAME_VALUE&gt; form; group
        /// 3 is the name of a bare &lt;NAME&gt;. Because \w also matches underscore and is greedy,
        /// &lt;X_Y_Z&gt; gives name "X_Y" and value "Z".
        /// </summary>
        internal static readonly Regex _markersRegex;
        static FrameConfigHandler()
        {
            // The value part may not contain invalid path characters or the angle brackets and
            // quote, which keeps one marker from running into the next.
            var prohibitedChars = new List<char>();
            prohibitedChars.AddRange(Path.GetInvalidPathChars());
            prohibitedChars.AddRange(new[] { '>', '<', '"' });
            string prohibitedCharStr = new string(prohibitedChars.Distinct().ToArray());

            // The prohibited characters are inserted directly into the negated character class of
            // the value group.
            _markersRegex = new Regex($@"<(\w+)_([^{prohibitedCharStr}]+)>|<(\w+)>",
                RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.CultureInvariant);
        }

        private readonly TemplateConfig _templateConfig;
        /// <summary>
        /// Null shortcuts or config are replaced with empty instances, so later lookups need no
        /// null checks on them.
        /// </summary>
        public FrameConfigHandler(
                    IMergeUtil mergeUtil,
                    IGmColorConverter gmColorConverter,
                    TemplateConfigShortcuts templateConfigShortcuts,
                    TemplateConfig templateConfig)
        {
            _mergeUtil = mergeUtil;
            this.TemplateShortcuts = templateConfigShortcuts ?? new TemplateConfigShortcuts();
            this._templateConfig = templateConfig ?? new TemplateConfig();
            // The template config receives the shortcuts, merge utility and color converter before
            // any frame lookup runs against it.
            this._templateConfig.SetShortcuts(this.TemplateShortcuts, mergeUtil, gmColorConverter);

            // Each entry assigns a single property from the marker value, so when a marker
            // repeats, the later one in the name wins. ORWS and VSAR both set
            // ViolationSettings.AllowRegion, so whichever comes last decides it.
            _commonMarkerConverters = new Dictionary<string, Action<string, IFrameConfig>>(StringComparer.OrdinalIgnoreCase)
            {
                ["BG"] = (value, frameConfig) => frameConfig.Background = ParseBoolMarkerValue(value),
                ["FG"] = (value, frameConfig) => frameConfig.Foreground = ParseBoolMarkerValue(value),
                ["R"] = (value, frameConfig) => frameConfig.Region = ParseBoolMarkerValue(value),

                ["PH"] = (value, frameConfig) =>
                {
                    // PH sets two properties from one value. A bare <PH> yields Placeholder true
                    // and PlaceholderType null, because the enum parse of a null value fails.
                    frameConfig.Placeholder = ParseBoolMarkerValue(value);
                    frameConfig.PlaceholderType = ParseEnumMarkerValue<PsdParser.PlaceholderType>(value);
                },
                ["PCVA"] = (value, frameConfig) => frameConfig.PlaceholderContentVerticalAlign = ParseEnumMarkerValue<PlaceholderItem.VerticalContentAlignment>(value),
                ["PCHA"] = (value, frameConfig) => frameConfig.PlaceholderContentHorizontalAlign = ParseEnumMarkerValue<PlaceholderItem.HorizontalContentAlignment>(value),
                ["LC"] = (value, frameConfig) => frameConfig.Locked = ParseBoolMarkerValue(value),

                ["MAD"] = (value, frameConfig) => frameConfig.ManipulationPermissions.AllowDelete = ParseBoolMarkerValue(value),
                ["MAMH"] = (value, frameConfig) => frameConfig.ManipulationPermissions.AllowMoveHorizontal = ParseBoolMarkerValue(value),
                ["MAMV"] = (value, frameConfig) => frameConfig.ManipulationPermissions.AllowMoveVertical = ParseBoolMarkerValue(value),
                ["MAR"] = (value, frameConfig) => frameConfig.ManipulationPermissions.AllowRotate = ParseBoolMarkerValue(value),
                ["MADND"] = (value, frameConfig) => frameConfig.ManipulationPermissions.AllowDragAndDrop = ParseBoolMarkerValue(value),
                ["MRE"] = (value, frameConfig) => ParseResizeMarkers("MRE", value, frameConfig),
                ["MRC"] = (value, frameConfig) => ParseResizeMarkers("MRC", value, frameConfig),

                //VisualizationPermissions
                ["VNP"] = (value, frameConfig) => frameConfig.VisualizationPermissions.NoPrint = ParseBoolMarkerValue(value),
                ["VNS"] = (value, frameConfig) => frameConfig.VisualizationPermissions.NoShow = ParseBoolMarkerValue(value),

                //TextPermissions
                ["TACT"] = (value, frameConfig) => frameConfig.TextPermissions.AllowChangeText = ParseBoolMarkerValue(value),
                ["TACF"] = (value, frameConfig) => frameConfig.TextPermissions.AllowChangeFont = ParseBoolMarkerValue(value),
                ["TACFS"] = (value, frameConfig) => frameConfig.TextPermissions.AllowChangeFontSize = ParseBoolMarkerValue(value),
                ["TACFC"] = (value, frameConfig) => frameConfig.TextPermissions.AllowChangeFontColor = ParseBoolMarkerValue(value),
                ["TACA"] = (value, frameConfig) => frameConfig.TextPermissions.AllowChangeTextAlignment = ParseBoolMarkerValue(value),
                ["TACBIU"] = (value, frameConfig) => frameConfig.TextPermissions.AllowChangeTextBIU = ParseBoolMarkerValue(value),

                ["FR"] = (value, frameConfig) => frameConfig.Frame = ParseBoolMarkerValue(value),
                ["PACM"] = (value, frameConfig) => frameConfig.IsCoverMode = ParseBoolMarkerValue(value),
                ["FSCS"] = (value, frameConfig) => frameConfig.FixedStubContentSize = ParseBoolMarkerValue(value),

                ["TAESH"] = (value, frameConfig) => frameConfig.TextPermissions.AllowChangeShadow = ParseBoolMarkerValue(value),
                ["TAEST"] = (value, frameConfig) => frameConfig.TextPermissions.AllowChangeStroke = ParseBoolMarkerValue(value),
                ["TATF"] = (value, frameConfig) => frameConfig.TextPermissions.AllowTextFormatting = ParseBoolMarkerValue(value),
                ["TACSTC"] = (value, frameConfig) => frameConfig.TextPermissions.AllowChangeStrokeColor = ParseBoolMarkerValue(value),
                ["TPH"] = (value, frameConfig) => frameConfig.TextPlaceholder = ParseBoolMarkerValue(value),
                ["CTC"] = (value, frameConfig) => frameConfig.CheckTextCrop = ParseBoolMarkerValue(value),

                ["TACCC"] = (value, frameConfig) => frameConfig.PathBoundedTextPermissions.AllowChangeColumnCount = ParseBoolMarkerValue(value),

                //PlaceholderPermissions
                ["PAEC"] = (value, frameConfig) => frameConfig.PlaceholderPermissions.AllowEditContent = ParseBoolMarkerValue(value),
                ["PSSB"] = (value, frameConfig) => frameConfig.PlaceholderPermissions.ShowSelectButton = ParseBoolMarkerValue(value),

                ["PLID"] = (value, frameConfig) => frameConfig.PlaceholderLinkId = value,

                //ItemPermissions
                ["OIAZC"] = (value, frameConfig) => frameConfig.ItemPermissions.AllowZOrderChange = ParseBoolMarkerValue(value),
                ["ROLC"] = (value, frameConfig) => frameConfig.ItemPermissions.AllowRemoveOnLayoutChange = ParseBoolMarkerValue(value),
                ["LACO"] = (value, frameConfig) => frameConfig.ItemPermissions.AllowOpacityChange = ParseBoolMarkerValue(value),

                //ImagePermissions
                ["IACI"] = (value, frameConfig) => frameConfig.ImagePermissions.AllowChangeImage = ParseBoolMarkerValue(value),
                ["IAEI"] = (value, frameConfig) => frameConfig.ImagePermissions.AllowEditImage = ParseBoolMarkerValue(value),
                ["IAKOC"] = (value, frameConfig) => frameConfig.ImagePermissions.AllowKeepOverlayColor = ParseBoolMarkerValue(value),

                //ShapePermissions
                ["SACBW"] = (value, frameConfig) => frameConfig.ShapePermissions.AllowChangeBorderWidth = ParseBoolMarkerValue(value),
                ["SACFC"] = (value, frameConfig) => frameConfig.ShapePermissions.AllowChangeFillColor = ParseBoolMarkerValue(value),
                ["SACBC"] = (value, frameConfig) => frameConfig.ShapePermissions.AllowChangeBorderColor = ParseBoolMarkerValue(value),

                //Text wrapping
                ["TWM"] = (value, frameConfig) => frameConfig.TextWrappingMode = ParseEnumMarkerValue<TextWrappingMode>(value),

                //Image gallery
                ["IASF"] = (value, frameConfig) => frameConfig.ImageAllowedGallerySubfolder = value,

                //AllowedTabs
                ["AT"] = (value, frameConfig) => frameConfig.AllowedTabs = ParseStringListValue(value),

                //ImageEffect
                ["IE"] = (value, frameConfig) => frameConfig.ImageEffect = ParseEnumMarkerValue<ImageEffect>(value),

                //PlaceholderResizeMode
                ["PHRM"] = (value, frameConfig) => frameConfig.PlaceholderResizeMode = ParseEnumMarkerValue<PlaceholderItem.ResizeMode>(value),

                //TextVerticalAlignment
                ["TVA"] = (value, frameConfig) => frameConfig.TextVerticalAlignment = ParseEnumMarkerValue<TextVerticalAlignment>(value),

                //RichTextCharacterLimit
                ["TCL"] = (value, frameConfig) => frameConfig.RichTextCharacterLimit = ParseIntMarkerValue(value),

                //TextMaxLineLength
                ["TMLL"] = (value, frameConfig) => frameConfig.TextMaxLineLength = ParseIntMarkerValue(value),

                //TextMaxLineCount
                ["TMLC"] = (value, frameConfig) => frameConfig.TextMaxLineCount = ParseIntMarkerValue(value),

                //FrontendPermissions
                ["OID"] = (value, frameConfig) => frameConfig.FrontendPermissions.DisplayInObjectInspector = ParseBoolMarkerValue(value),

                //ThemeBinding
                ["THMB"] = (value, frameConfig) => frameConfig.ThemeBinding = ParseThemeMarkerTHMB(value, frameConfig.ThemeBinding),
                ["STYLE"] = (value, frameConfig) => frameConfig.ThemeBinding = ParseThemeMarker(value, frameConfig.ThemeBinding),

                //TextShrinkMode
                ["TSM"] = (value, frameConfig) => frameConfig.TextShrinkMode = ParseEnumMarkerValue<ShrinkMode>(value),

                //OverflowStrategy
                ["TOS"] = (value, frameConfig) => frameConfig.OverflowStrategy = ParseEnumMarkerValue<OverflowStrategy>(value),

                ["BPH"] = (value, frameConfig) =>
                {
                    // BPH always turns the frame into a stub placeholder, whatever value it
                    // carries.
                    frameConfig.Placeholder = true;
                    frameConfig.PlaceholderType = PsdParser.PlaceholderType.Stub;
                    // Hyphens become underscores before a case-insensitive lookup, so "qr-code" is
                    // looked up as "qr_code". A bare <BPH> picks AZTEC. An unknown name makes
                    // Enum.Parse throw.
                    frameConfig.BarcodePlaceholderType = value != null
                        ? Enum.Parse(typeof(WritableBarcodeFormat), value.Replace("-", "_"), true) as WritableBarcodeFormat?
                        : WritableBarcodeFormat.AZTEC;
                },

                //BarcodePermissions
                ["BACT"] = (value, frameConfig) => frameConfig.BarcodePermissions.AllowChangeBarcodeType = ParseBoolMarkerValue(value),
                ["BACC"] = (value, frameConfig) => frameConfig.BarcodePermissions.AllowChangeBarcodeContent = ParseBoolMarkerValue(value),
                ["BACCL"] = (value, frameConfig) => frameConfig.BarcodePermissions.AllowChangeBarcodeColor = ParseBoolMarkerValue(value),

                //IsVariable
                ["VAR"] = (value, frameConfig) => frameConfig.IsVariable = ParseBoolMarkerValue(value),

                //ImageFillColor
                ["IFC"] = (value, frameConfig) => frameConfig.ImageFillColor = !String.IsNullOrWhiteSpace(value)
                    ? ColorUtils.ParseWebColor(value)
                    : null,

                //Shape Rasterization
                ["SR"] = (value, frameConfig) => frameConfig.RasterizeShape = ParseBoolMarkerValue(value),

                //Group
                ["GR"] = (value, frameConfig) => frameConfig.Group = ParseGroupMarkerValue(value),

                //Group item permissions
                ["GARC"] = (value, frameConfig) => frameConfig.GroupItemPermissions.AllowReplaceContent = ParseBoolMarkerValue(value),

                //ArchedText
                ["ART"] = (value, frameConfig) => frameConfig.ArchedText = ParseBoolMarkerValue(value),

                //TextBend
                ["ARTB"] = (value, frameConfig) => frameConfig.TextBend = ParseFloatMarkerValue(value),

                //Autolayout
                ["AGRA"] = (value, frameConfig) => frameConfig.AutoLayoutAlignItems = ParseAutoLayoutAlignItemsMarkerValue(value),
                ["AGRO"] = (value, frameConfig) => frameConfig.AutoLayoutOrientation = ParseAutoLayoutOrientationMarkerValue(value),
                ["AGRM"] = (value, frameConfig) => frameConfig.AutoLayoutMargin = ParseIntMarkerValue(value),
                ["AGRAP"] = (value, frameConfig) => frameConfig.AutoLayoutAnchorPoint = ParseAutoLayoutAnchorPointMarkerValue(value),

                //RichText
                ["RT"] = (value, frameConfig) => frameConfig.RichTextMode = ParseBoolAndAutoEnum(value),

                // Violation settings
                ["ORWS"] = (value, frameConfig) => frameConfig.ViolationSettings.AllowRegion = ParseBoolMarkerValue(value),
                ["VSAR"] = (value, frameConfig) => frameConfig.ViolationSettings.AllowRegion = ParseBoolMarkerValue(value),
                ["VSASL"] = (value, frameConfig) => frameConfig.ViolationSettings.AllowSafetyLines = ParseBoolMarkerValue(value),
                ["VSAIQ"] = (value, frameConfig) => frameConfig.ViolationSettings.AllowImageQuality = ParseBoolMarkerValue(value),
                ["VSAS"] = (value, frameConfig) => frameConfig.ViolationSettings.AllowShape = ParseBoolMarkerValue(value),
                ["VSATC"] = (value, frameConfig) => frameConfig.ViolationSettings.AllowTextCrop = ParseBoolMarkerValue(value),
                ["VSABA"] = (value, frameConfig) => frameConfig.ViolationSettings.AllowBleedArea = ParseBoolMarkerValue(value),
                ["VSAIT"] = (value, frameConfig) => frameConfig.ViolationSettings.AllowInPlaceText = ParseBoolMarkerValue(value),
            };

            // PSD-only setters. They write PSD-specific properties, so they take IPsdFrameConfig.
            _psdMarkerConverters = new Dictionary<string, Action<string, IPsdFrameConfig>>(StringComparer.OrdinalIgnoreCase)
            {
                ["BGIMG"] = (value, frameConfig) =>
                {
                    frameConfig.BackgroundImage = value;
                    // Naming a background image also marks the frame as background.
                    frameConfig.Background = true;
                },
                ["MVI"] = (value, frameConfig) =>
                {
                    // MVI accepts either a number or a bool. A number is read as a 1-based index:
                    // <MVI_3> stores MviFirstItemIndex 2 and sets MultiValueItem.
                    var intValue = ParseIntMarkerValue(value);
                    if (intValue != null)
                    {
                        frameConfig.MviFirstItemIndex = intValue.Value - 1;
                        frameConfig.MultiValueItem = true;
                    }
                    else
                    {
                        // Non-numeric values such as "f", or a bare <MVI>, fall back to the bool
                        // reading and leave the index unchanged.
                        frameConfig.MultiValueItem = ParseBoolMarkerValue(value);
                    }
                },
                ["MVIKT"] = (value, frameConfig) => frameConfig.MultiValueItemKeepTransformation = ParseBoolMarkerValue(value),
                ["PBT"] = (value, frameConfig) => frameConfig.PathBoundedText = ParseBoolMarkerValue(value),
                ["TCC"] = (value, frameConfig) => frameConfig.TextColumnCount = ParseIntMarkerValue(value),
                ["AST"] = (value, frameConfig) => frameConfig.AutoScaledText = ParseBoolMarkerValue(value),
                ["RVC"] = (value, frameConfig) => frameConfig.RasterizeVectorContentInSmartFrame = ParseBoolMarkerValue(value),
                ["CN"] = (value, frameConfig) =>
                {
                    // A bare <CN> has a null value, so it also throws here and aborts config
                    // building for the frame.
                    if (String.IsNullOrWhiteSpace(value))
                        throw new TemplateParseException($"The CN marker must have a non-empty value!");
                    frameConfig.ContainerName = value;
                },
                ["TFP"] = (value, frameConfig) => frameConfig.TextureFilePath = value,
                ["PSC"] = (value, frameConfig) => frameConfig.PreviewSpotColor = value,
                ["TK"] = (value, frameConfig) => frameConfig.TranslationKey = value,
                ["COC"] = (value, frameConfig) => frameConfig.ContainerOutputColor = value,
            };
        }

        public bool IsDesignPlaceholder(string name)
        {
            var markers = GetMarkersOrdered(name);
            return FindMarker(markers, "DPH") != null;
        }

        /// <summary>
        /// Builds a PSD frame's config from its own name's markers and from the template config
        /// entry matched by its layer path.
        /// </summary>
        public IPsdFrameConfig GetConfig(GraphicsMill.Codecs.Frame frame)
        {
            var psdFrame = frame as GraphicsMill.Codecs.Psd.PsdFrame;
            var psdSpotChannel = frame as GraphicsMill.Codecs.Psd.PsdSpotChannel;
            // Only layer frames and spot channels carry names. Any other frame type gives a null
            // name, no markers and no template path match.
            var frameName = psdFrame?.Name ?? psdSpotChannel?.Name;
            // psdOnly is true so the PSD-only marker table is consulted.
            var configFromFrameName = GetConfigFromFrameName(frameName, psdOnly: true);
            var framePath = new List<string>() { frameName };
            // Only layer frames walk parents. Each ancestor name is inserted at the front, so the
            // path reads root first: ["Group", "Child", "Layer"].
            if (psdFrame != null)
            {
                var curPsdFrame = psdFrame;
                while (curPsdFrame?.Parent != null)
                {
                    curPsdFrame = curPsdFrame.Parent;
                    framePath.Insert(0, curPsdFrame.Name);
                }
            }
            var configFromTemplateConfig = GetConfigFromTemplateConfig(framePath);

            // Both configs go to the merge utility, which decides how the name-based and
            // template-based settings combine; the template side may be null when no path matched.
            return _mergeUtil.Merge(configFromFrameName, configFromTemplateConfig);
        }

        /// <summary>
        /// IDML counterpart of the PSD overload. It differs by leaving psdOnly false, so PSD-only
        /// markers in the name are warned about and ignored.
        /// </summary>
        public IIdmlFrameConfig GetConfig(GraphicsMill.Codecs.Idml.SpreadItem idmlItem)
        {
            var configFromFrameName = GetConfigFromFrameName(idmlItem?.Name);
            var framePath = new List<string>() { idmlItem?.Name  };
            var curSpreadItem = idmlItem;
            // Builds the root-first ancestor path the same way as for PSD layers. A null item
            // gives the path [null], which matches nothing.
            while (curSpreadItem?.Parent != null)
            {
                curSpreadItem = curSpreadItem.Parent;
                framePath.Insert(0, curSpreadItem.Name);
            }
            var configFromTemplateConfig = GetConfigFromTemplateConfig(framePath);

            return _mergeUtil.Merge(configFromFrameName, configFromTemplateConfig);
        }

        /// <summary>
        /// Applies markers in the order from GetMarkersOrdered to a fresh FrameConfig. The result
        /// is passed to both common and PSD setters, so it must satisfy both config interfaces.
        /// </summary>
        internal TemplateConfig.FrameConfig GetConfigFromFrameName(string frameName, bool psdOnly = false)
        {
            var result = new TemplateConfig.FrameConfig();

            foreach (var marker in GetMarkersOrdered(frameName))
            {
                // A shortcut is matched on the full marker text and replaces normal handling of
                // that marker, even if its name is also a known converter key.
                if (this.TemplateShortcuts != null && this.TemplateShortcuts.ContainsMarker(marker.FullName))
                {
                    // Merge returns the config to continue with, so result is reassigned rather
                    // than mutated.
                    result = _mergeUtil.Merge(result, TemplateShortcuts.GetConfig(marker.FullName));
                    continue;
                }

                Action<string, IFrameConfig> commonConverter;
                Action<string, IPsdFrameConfig> psdConverter;

                // Common markers are checked first, so a name present in both tables is always
                // treated as common.
                if (_commonMarkerConverters.ContainsKey(marker.Name))
                {
                    commonConverter = _commonMarkerConverters[marker.Name];
                    commonConverter(marker.Value, result);
                }
                else if (_psdMarkerConverters.ContainsKey(marker.Name))
                {
                    if (psdOnly)
                    {
                        psdConverter = _psdMarkerConverters[marker.Name];
                        psdConverter(marker.Value, result);
                    }
                    else
                    {
                        _logger.WarnExt($"Psd-only marker {marker.Name} in non-psd template!");
                    }
                }
                else
                {
                    // Unknown markers are only logged; the frame still gets a config from the
                    // markers that were recognized.
                    _logger.WarnExt($"Unknown marker {marker.Name}!");
                }
            }

            return result;
        }

        /// <summary>
        /// Descends the template's nested Frames dictionaries one path level at a time and returns
        /// the deepest match. Lookup stops at the first level with no matching name, so a frame
        /// without its own entry gets its closest matched ancestor's config. If even the root level
        /// misses, the result is null.
        /// </summary>
        private TemplateConfig.FrameConfig GetConfigFromTemplateConfig(List<string> framePath)
        {
            TemplateConfig.FrameConfig result = null;

            foreach (var frameNames in framePath.Select(GetNames))
            {
                // The first level searches the template's top-level Frames; each later level
                // searches the Frames of the previous match.
                var frameConfigDict = result == null ? _templateConfig.Frames : result.Frames;
                // Candidates are tried in GetNames order. For "Photo <PH> " the lookup tries the
                // raw text, then "Photo <PH>", then "Photo", so template keys may be written with
                // or without markers.
                var foundName = frameNames.FirstOrDefault(fn => frameConfigDict.ContainsKey(fn));
                // Also reached when the level's name is null or whitespace, since GetNames then
                // yields nothing.
                if (foundName == null)
                    break;
                result = frameConfigDict[foundName];
            }

            return result;
        }

        /// <summary>
        /// Lazily yields lookup candidates for one path level, which may repeat when trimming or
        /// marker removal changes nothing.
        /// </summary>
        private static IEnumerable<string> GetNames(string frameName)
        {
            if (String.IsNullOrWhiteSpace(frameName))
                yield break;

            yield return frameName;
            yield return frameName.Trim();
            // Stripping every marker lets a template entry keyed by the plain name match a layer
            // that carries markers.
            yield return _markersRegex.Replace(frameName, "").Trim();
        }

        /// <summary>
        /// Markers not in the common table sort first: shortcuts, PSD-only and unknown markers.
        /// Common markers follow, so their direct assignments overwrite earlier values for the same
        /// property. OrderBy is stable, so within each group the order in the name is kept.
        /// </summary>
        private IEnumerable<Marker> GetMarkersOrdered(string frameName)
        {
            var markers = GetMarkers(frameName).OrderBy(x => _commonMarkerConverters.ContainsKey(x.Name));
            // Materialized so the ordering and the regex run once, even if the caller enumerates
            // twice.
            return markers.ToList();
        }

        private static IEnumerable<Marker> GetMarkers(string frameName)
        {
            // A null name is treated as empty, so it yields no markers instead of failing.
            frameName = frameName ?? "";
            foreach (Match match in _markersRegex.Matches(frameName))
            {
                var groups = match.Groups;

                if (!groups[0].Success)
                    continue;

                var result = new Marker();
                // Trim removes the surrounding brackets, for example <PH_t> becomes "PH_t".
                result.FullName = groups[0].Value.Trim('<', '>');
                // Group 3 only succeeds for the bare form, so Value stays null there.
                if (groups[3].Success)
                {
                    result.Name = groups[3].Value;
                }
                else
                {
                    result.Name = groups[1].Value;
                    result.Value = groups[2].Value;
                }

                yield return result;
            }
        }

        /// <summary>
        /// Returns the first marker with the given name, ignoring case. A value of "f" counts as
        /// absent, and later markers with the same name are not consulted.
        /// </summary>
        private static Marker FindMarker(IEnumerable<Marker> markers, string name)
        {
            var result = markers.FirstOrDefault(m => m.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase));
            if (result != null && result.Value != null && result.Value.Equals("f", StringComparison.InvariantCultureIgnoreCase))
            {
                return null;
            }
            return result;
        }

        /// <summary>
        /// Any value except "f", ignoring case, is true, including null from a bare marker and text
        /// like "no" or "0".
        /// </summary>
        private static bool ParseBoolMarkerValue(string value)
        {
            return value == null || !value.Equals("f", StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// "autolayout" enables auto layout and "f" disables grouping. Anything else, including a
        /// bare &lt;GR&gt;, means True.
        /// </summary>
        private static TemplateConfig.Group ParseGroupMarkerValue(string value)
        {
            if (String.Equals(value, "autolayout", StringComparison.InvariantCultureIgnoreCase))
                return TemplateConfig.Group.AutoLayout;

            if (String.Equals(value, "f", StringComparison.InvariantCultureIgnoreCase))
                return TemplateConfig.Group.False;

            return TemplateConfig.Group.True;
        }

        /// <summary>
        /// Several spellings map to each alignment, so "left", "top" and "start" all give Start. A
        /// bare marker leaves the setting null.
        /// </summary>
        private static AutoLayoutAlignItems? ParseAutoLayoutAlignItemsMarkerValue(string value)
        {
            switch (value?.ToLower())
            {
                case null:
                    return null;
                case "left":
                case "top":
                case "start":
                    return AutoLayoutAlignItems.Start;
                case "right":
                case "bottom":
                case "end":
                    return AutoLayoutAlignItems.End;
                case "center":
                case "middle":
                    return AutoLayoutAlignItems.Center;
                case "none":
                    return AutoLayoutAlignItems.None;
                case "auto":
                    return AutoLayoutAlignItems.Auto;
                default:
                    // Unrecognized text throws out of the marker setter, which ends config
                    // building for the whole frame.
                    throw new GraphicsMill.UnexpectedException("Unexpected AutoLayoutAlignItems value: " + value);
            }
        }

        /// <summary>
        /// Accepts only start, center and end, ignoring case; a bare marker gives null and any
        /// other text throws.
        /// </summary>
        private static AutoLayoutAnchorPoint? ParseAutoLayoutAnchorPointMarkerValue(string value)
        {
            switch (value?.ToLower())
            {
                case null:
                    return null;
                case "start":
                    return AutoLayoutAnchorPoint.Start;
                case "center":
                    return AutoLayoutAnchorPoint.Center;
                case "end":
                    return AutoLayoutAnchorPoint.End;
                default:
                    throw new GraphicsMill.UnexpectedException("Unexpected AutoLayoutAnchorPoint value: " + value);
            }
        }

        /// <summary>
        /// Accepts vertical or horizontal, ignoring case; a bare marker gives null and other text
        /// throws.
        /// </summary>
        private static AutoLayoutOrientation? ParseAutoLayoutOrientationMarkerValue(string value)
        {
            switch (value?.ToLower())
            {
                case null:
                    return null;
                case "vertical":
                    return AutoLayoutOrientation.Vertical;
                case "horizontal":
                    return AutoLayoutOrientation.Horizontal;
                default:
                    throw new GraphicsMill.UnexpectedException("Unexpected AutoLayoutOrientation value: " + value);
            }
        }

        /// <summary>
        /// Returns null for null or unparsable values rather than throwing.
        /// </summary>
        private static TEnum? ParseEnumMarkerValue<TEnum>(string value) where TEnum : struct
        {
            // The struct constraint cannot require an enum, so the check happens at run time.
            if (!typeof(TEnum).IsEnum)
            {
                throw new ArgumentException("TEnum must be an enumerated type");
            }

            TEnum enumVal;
            // Enum.TryParse ignores case here. It also accepts numeric text, so "2" yields the
            // value 2 even when no member has that value.
            if (Enum.TryParse<TEnum>(value, true, out enumVal))
                return enumVal;
            else
                return null;
        }

        /// <summary>
        /// Parses with the invariant culture, so "1.5" gives 1.5 on every machine; a null or
        /// malformed value gives null.
        /// </summary>
        private static float? ParseFloatMarkerValue(string value)
        {
            if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out float result))
                return result;
            else
                return null;
        }

        /// <summary>
        /// Uses the current culture, and returns null for a bare marker or non-numeric text.
        /// </summary>
        private static int? ParseIntMarkerValue(string value)
        {
            if (int.TryParse(value, out int result))  
                return result;
            else
                return null;
        }

        /// <summary>
        /// Splits on commas without trimming or dropping empty entries, so "a, b" gives "a" and "
        /// b".
        /// </summary>
        private static List<string> ParseStringListValue(string value)
        {
            return value.Split(',').ToList();
        }
        /// <summary>
        /// Three-way parse: "f" gives False, any text naming a member (ignoring case) gives that
        /// member, and everything else, including a bare marker, gives True.
        /// </summary>
        public static BooleanAndAuto ParseBoolAndAutoEnum(string value)
        {
            // The "f" check runs before the enum lookup, so "f" never reaches TryParse.
            if (ParseBoolMarkerValue(value) == false)
                return BooleanAndAuto.False;

            BooleanAndAuto result;
            if (Enum.TryParse<BooleanAndAuto>(value, true, out result))
                return result;

            return BooleanAndAuto.True;
        }

        /// <summary>
        /// Resize grip settings for the MRE and MRC markers. The callers pass the marker name as a
        /// fixed uppercase literal, so the case-sensitive switch matches whatever case the name
        /// used.
        /// </summary>
        private static void ParseResizeMarkers(string marker, string value, IFrameConfig frameConfig)
        {
            // Created on demand so that edge and corner settings from separate markers land on the
            // same object.
            if (frameConfig.ManipulationPermissions.ResizeGrips == null)
                frameConfig.ManipulationPermissions.ResizeGrips = new TemplateConfig.ResizeGripsPermissions();
            switch (marker)
            {
                case "MRE":
                    frameConfig.ManipulationPermissions.ResizeGrips.Edge = ParseBoolMarkerValue(value);
                    break;
                case "MRC":
                    List<string> vs = new List<string>();
                    // Each character of the value is checked: 'a' adds Arbitrary and 'p' adds
                    // Proportional, each once, in first-seen order. <MRC_pa> gives [Proportional,
                    // Arbitrary]. Other letters are ignored, and a bare <MRC> gives an empty
                    // array.
                    foreach (var cValue in value?.ToLower() ?? "")
                    {
                        if (cValue == 'a' && !vs.Contains(ResizeGripsPermissions.Arbitrary))
                        {
                            vs.Add(ResizeGripsPermissions.Arbitrary);
                        }

                        if (cValue == 'p' && !vs.Contains(ResizeGripsPermissions.Proportional))
                        {
                            vs.Add(ResizeGripsPermissions.Proportional);
                        }
                    }
                    // Assigned rather than appended, so a later MRC marker replaces the corner
                    // list.
                    frameConfig.ManipulationPermissions.ResizeGrips.Corner = vs.ToArray();
                    break;
                default:
                    throw new InvalidOperationException("Unknown Marker " + marker); 
            }
        }

        /// <summary>
        /// Adds comma-separated style names to the existing binding instead of replacing it, so
        /// several STYLE markers accumulate.
        /// </summary>
        private TemplateConfig.ThemeBinding ParseThemeMarker(string styles, TemplateConfig.ThemeBinding themeBinding)
        {
            themeBinding = themeBinding ?? new TemplateConfig.ThemeBinding();
            themeBinding.Styles = JoinStyles(styles, themeBinding.Styles);
            return themeBinding;
        }

        /// <summary>
        /// Reads "key:value" pairs separated by semicolons, for example "img:a;text:b" sets Img to
        /// "a" and Text to "b". It updates the binding that is passed in, so repeated THMB markers
        /// combine.
        /// </summary>
        private TemplateConfig.ThemeBinding ParseThemeMarkerTHMB(string value, TemplateConfig.ThemeBinding themeBinding)
        {
            var active = themeBinding ?? new TemplateConfig.ThemeBinding();
            if (!String.IsNullOrEmpty(value))
            {
                foreach (var item in value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (String.IsNullOrEmpty(item)) continue;
                    // Only the text between the first and second colon is used as the value.
                    var pair = item.Split(':');
                    switch (pair[0].ToLower())
                    {
                        case "img": active.Img = pair[1]; break;
                        case "text": active.Text = pair[1]; break;
                        case "stroke": active.Stroke = pair[1]; break;
                        case "shadow": active.Shadow = pair[1]; break;
                        case "line": active.Line = pair[1]; break;
                        case "altline": active.Altline = pair[1]; break;
                        case "border": active.Border = pair[1]; break;
                        case "fill": active.Fill = pair[1]; break;
                        case "horizontal": active.Horizontal = pair[1]; break;
                        case "vertical": active.Vertical = pair[1]; break;
                        case "barcode": active.Barcode = pair[1]; break;
                        // The styles key joins into the existing list, like the STYLE marker.
                        case "styles":
                            active.Styles = JoinStyles(pair[1], active.Styles);
                            break;
                        default:
                            // Unknown keys are logged and skipped, and the remaining pairs still
                            // apply.
                            _logger.Warn("Unsupported theme binding '{0}'", item);
                            break;
                    }
                }
            }
            return active;
        }

        /// <summary>
        /// Splits on commas and drops empty entries, so "a,,b" gives ["a","b"].
        /// </summary>
        private string[] JoinStyles(string styles, string[] toJoin)
        {
            var themeStyles = styles.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (toJoin == null) return themeStyles;
            var currentStyles = toJoin.ToList();
            currentStyles.AddRange(themeStyles);
            // Existing styles come first and Distinct keeps first occurrences. Joining "b,c" into
            // ["a","b"] gives ["a","b","c"]; the comparison is case-sensitive.
            return currentStyles.Distinct().ToArray();
        }
    }
}
