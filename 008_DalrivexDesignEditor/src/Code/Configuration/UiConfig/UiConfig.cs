/*
 * Defines the editor's UI configuration tree and how its layers are filled in and combined.
 * SpUiConfig.GetDefault seeds a config with defaults from the nested GetDefault methods; the
 * config is either a plain one or one supplied by the caller's factory. SpUiConfig.Merge passes
 * the non-null layers to an IMergeUtil and then rebuilds FontList with FontList.Merge.
 * FontListConverter lets the JSON value for FontList be either a plain array of names or an
 * object. The remaining classes hold settings with nullable members and static defaults for
 * violation warnings, quality meter, safety lines, canvas, snap lines, grid and rulers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using Dalrivex.DesignAtoms.Services;
using Dalrivex.DesignEditor.Code.Configuration.ItemConfig;
using Dalrivex.GraphicsMill;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using NLog;

namespace Dalrivex.DesignEditor.Code.Configuration.UiConfig
{
    /// <summary>
    /// A read-only converter: CanWrite is false, so Json.NET writes FontList by its default rules
    /// and does not call WriteJson.
    /// </summary>
    public class FontListConverter : JsonConverter
    {
        private readonly NLog.Logger _logger = LogManager.GetCurrentClassLogger();

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// An object token is loaded as a JObject and converted to FontList, with a warning logged
        /// when it has a systemFonts member. Any other token is read as a list of strings into
        /// SingleFontList, leaving AppFonts null. Example: ["FontA","FontB"] gives a SingleFontList
        /// with those two names.
        /// </summary>
        public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
        {
            var list = new FontList();
            if(reader.TokenType == JsonToken.StartObject)
            {
                var obj = JObject.Load(reader);
                if(obj.GetValue("systemFonts") != null)
                {
                    _logger.Warn("fontList.systemFonts is deprecated");
                }
                list = (FontList)obj.ToObject(typeof(FontList));
            }
            else
            {
                list.SingleFontList = serializer.Deserialize<List<string>>(reader);
            }
            return list;
        }

        public override bool CanConvert(System.Type objectType)
        {
            return objectType == typeof(FontList);
        }

        public override bool CanRead => true;

        public override bool CanWrite => false;
    }
    
    public class ViolationWarningsSettingsConfig
    {
        /// <summary>
        /// Only the safety-line and region warning flags are left null; the other warning flags are
        /// false, and Tolerance is 0.001.
        /// </summary>
        public static ViolationWarningsSettingsConfig GetDefault()
        {
            return new ViolationWarningsSettingsConfig
            {
                QualityMeter = QualityMeterConfig.GetDefault(),
                SafetyLines = SafetyLinesConfig.GetDefault(),
                SafetyLineViolationWarningEnabled = null,
                RegionViolationWarningEnabled = null,
                TextCropViolationWarningEnabled = false,
                ShapeViolationsEnabled = false,
                BleedViolationWarningEnabled = false,
                InPlaceNotSupportedWarningEnabled = false,
                Tolerance = 0.001f
            };
        }

        public QualityMeterConfig QualityMeter;

        public SafetyLinesConfig SafetyLines;

        public bool? SafetyLineViolationWarningEnabled;

        public bool? RegionViolationWarningEnabled;

        public bool? TextCropViolationWarningEnabled;

        public bool? ShapeViolationsEnabled;
        
        public bool? BleedViolationWarningEnabled;
        
        public bool? InPlaceNotSupportedWarningEnabled;
        
        public float? Tolerance;
    }

    public class QualityMeterConfig
    {
        public static QualityMeterConfig GetDefault()
        {
            return new QualityMeterConfig
            {
                QualityLevels = QualityLevelsConfig.GetDefault(),
                Enabled = null
            };
        }

        public QualityLevelsConfig QualityLevels;
        
        public bool? Enabled;
    }

    public class QualityLevelsConfig
    {
        public static QualityLevelsConfig GetDefault()
        {
            return new QualityLevelsConfig
            {
                Warning = 100f,
                Bad = 100f
            };
        }

        public float? Warning;

        public float? Bad;

    }

    public class SafetyLinesConfig
    {
        public static SafetyLinesConfig GetDefault()
        {
            return new SafetyLinesConfig
            {
                Enabled = null,
                Mode = SafetyLineMode.PartiallyInsideAny
            };
        }

        public bool? Enabled;

        /// <summary>
        /// StringEnumConverter makes Mode read and write as the enum member's name rather than its
        /// number.
        /// </summary>
        [JsonConverter(typeof (StringEnumConverter))]
        public SafetyLineMode? Mode;
    }
    
    /// <summary>
    /// Field-based settings layered on DesignAtoms.Configuration.UiConfig. Most members are
    /// nullable or reference types, and GetDefault fills in only some of them.
    /// </summary>
    public class SpUiConfig : DesignAtoms.Configuration.UiConfig
    {
        public Dictionary<string, object> UserInfo;
        
        /// <summary>
        /// PerSurfaceConfiguration and ProductThemes start as empty dictionaries rather than null,
        /// and GetDefault does not touch them.
        /// </summary>
        public Dictionary<string, object> PerSurfaceConfiguration = new Dictionary<string, object>();

        public string DefaultLanguage;

        public Dictionary<string, JObject> Translations;

        public CanvasConfig Canvas;
        
        public GridConfig Grid;

        public ViolationWarningsSettingsConfig ViolationWarningsSettings;

        public DesignAtoms.Configuration.WatermarkConfig Watermark;

        public StubImagesConfig StubImages;

        public string AlignToSafetyLineName;

        public Mode? InitialMode;

        public bool? CanvasOnlyMode;

        public bool? LoadUserInfoButtonEnabled;

        public bool? ImageEditorEnabled;

        public bool? AutoLoadUserInfo;

        public bool? DeleteItemConfirmationEnabled;

        public bool? SpellCheckEnabled;
        
        public string VariableItemsMaskSymbol;
        
        public bool? RevertProductConfirmationEnabled;

        public bool? RestoreProductOnReloadEnabled;

        public UploaderType? UploaderType;

        public bool? EnableTrace;

        public GroupsMode? CreateGroupsAs;

        public bool? AutoImageUploadModeEnabled;

        /// <summary>
        /// FontListConverter is used only when reading this field; see its ReadJson for the
        /// accepted shapes.
        /// </summary>
        [JsonConverter(typeof(FontListConverter))]
        public FontList FontList;

        public FontListMode? FontListMode;

        public JObject AssetSources;

        public JObject Widgets;
        
        public JObject ThemeConfiguration;

        public Dictionary<string, DesignAtoms.Configuration.ProductThemeConfig> ProductThemes = new Dictionary<string, DesignAtoms.Configuration.ProductThemeConfig>();

        public DefaultItemsConfig DefaultItemsConfig;

        public string DefaultProductTheme;
        
        public string InlineStyle;

        /// <summary>
        /// Uses the factory's instance when it returns one, otherwise a plain SpUiConfig, then
        /// overwrites a fixed set of fields and casts to T. When T is a subclass, the factory must
        /// return a non-null instance, because casting a plain SpUiConfig to a subclass throws
        /// InvalidCastException. Fields outside that set, such as UserInfo, Translations,
        /// AssetSources and Widgets, keep whatever the factory put there.
        /// </summary>
        public static T GetDefault<T>(Func<T> factory = null) where T : SpUiConfig
        {
            SpUiConfig config = factory?.Invoke();
            if (config == null)
            {
                config = new SpUiConfig();
            }

            config.DefaultLanguage = "en";
            config.Canvas = CanvasConfig.GetDefault();
            config.Grid = GridConfig.GetDefault();
            config.ViolationWarningsSettings = ViolationWarningsSettingsConfig.GetDefault();
            config.Watermark = new DesignAtoms.Configuration.WatermarkConfig();
            config.StubImages = StubImagesConfig.GetDefault();
            config.AlignToSafetyLineName = "bleed";
            config.InitialMode = Mode.Simple;
            config.CanvasOnlyMode = false;
            config.LoadUserInfoButtonEnabled = false;
            config.ImageEditorEnabled = true;
            config.AutoLoadUserInfo = false;
            config.DeleteItemConfirmationEnabled = false;
            config.SpellCheckEnabled = false;
            config.VariableItemsMaskSymbol = "%"; 
            config.RevertProductConfirmationEnabled = true;
            config.RestoreProductOnReloadEnabled = false;
            config.UploaderType = Dalrivex.DesignEditor.Code.Configuration.UiConfig.UploaderType.Gallery;
            // The default font list is an empty SingleFontList rather than null, so a merge that
            // includes this layer has a non-null font list to work with.
            config.FontList = new FontList { SingleFontList = new List<string>() };
            config.FontListMode = Dalrivex.DesignEditor.Code.Configuration.UiConfig.FontListMode.Advanced;
            config.DefaultItemsConfig = new DefaultItemsConfig();
            config.CreateGroupsAs = GroupsMode.Base;
            return (T)config;
        }

        /// <summary>
        /// Params form of the enumerable overload below.
        /// </summary>
        public static SpUiConfig Merge(IMergeUtil mergeUtil, params SpUiConfig[] configs)
        {
            return Merge(mergeUtil, (IEnumerable<SpUiConfig>)configs);
        }

        /// <summary>
        /// Null layers are dropped and the rest are turned into an array once, because configs is
        /// enumerated again for the font lists. After mergeUtil builds the result, its FontList is
        /// replaced by FontList.Merge over the layers' own FontList values in the same order, so
        /// whatever mergeUtil produced for that field is discarded. If every layer's FontList is
        /// null, result.FontList becomes null.
        /// </summary>
        public static SpUiConfig Merge(IMergeUtil mergeUtil, IEnumerable<SpUiConfig> configs)
        {
            configs = configs.Where(c => c != null).ToArray();
            var result = mergeUtil.Merge(configs);
            if (result != null)
            {
                result.FontList = FontList.Merge(configs.Select(c => c.FontList));
            }
            return result;
        }
    }

    /// <summary>
    /// Two alternative lists of font names; ReadJson fills SingleFontList when the JSON is an
    /// array.
    /// </summary>
    public class FontList
    {
        public IList<string> SingleFontList;
        public IList<string> AppFonts;

        public static FontList Merge(params FontList[] lists)
        {
            return Merge((IEnumerable<FontList>)lists);
        }

        /// <summary>
        /// Nulls are dropped, and if none remain the result is null. Aggregate without a seed uses
        /// the first remaining list as the accumulator, so that instance is changed in place and
        /// returned. For each later list, a non-null SingleFontList replaces the accumulator's and
        /// clears AppFonts; otherwise a non-null AppFonts replaces the accumulator's and clears
        /// SingleFontList; a list with both null changes nothing. Example: A{Single=[a]},
        /// B{AppFonts=[x]}, C{} gives A with AppFonts [x] and SingleFontList null.
        /// </summary>
        public static FontList Merge(IEnumerable<FontList> lists)
        {
            lists = lists.Where(l => l != null).ToArray();
            if (!lists.Any())
            {
                return null;
            }

            return lists.Aggregate((acc, current) =>
            {
                if (current.SingleFontList != null)
                {
                    acc.AppFonts = null;
                    acc.SingleFontList = current.SingleFontList;
                }
                else if (current.AppFonts != null)
                {
                    acc.SingleFontList = null;
                    if (current.AppFonts != null)
                    {
                        acc.AppFonts = current.AppFonts;
                    }
                }
                return acc;
            });
        }
    }

    public class FontData
    {
        public string PostScriptName;
        public string Style;
        public string Family;
        public bool Default;

        /// <summary>
        /// Copies just these four fields from FontService.ExtendedFontData.
        /// </summary>
        public FontData(FontService.ExtendedFontData extendedFontData)
        {
            PostScriptName = extendedFontData.PostScriptName;
            Style = extendedFontData.Style;
            Family = extendedFontData.Family;
            Default = extendedFontData.Default;
        }
    }

    public class CanvasConfig
    {
        /// <summary>
        /// Zoom runs from 0.01 to 16 in steps of 0.25, and HistorySize and PaddingPct are both 10.
        /// Style, FloatingItemToolbarEnabled and SnapLinesVisible stay null, as do members not set
        /// here, such as ContainerColor, Color, GridVisible and ListSettings. Nested configs are
        /// built fresh on each call.
        /// </summary>
        public static CanvasConfig GetDefault()
        {
            return new CanvasConfig
            {
                Style = null,
                ShadowEnabled = true,
                PaddingPct = 10, 
                PinchZoomEnabled = true,
                CanvasItemHoverEnabled = false,
                MaskedPlaceholderUnderscoreEnabled = true,
                Rulers = RulersConfig.GetDefault(),
                Zoom = new RangeConfig { Max = 16, Min = 0.01f, Step = 0.25f },
                SnapLines = SnapLinesConfig.GetDefault(),
                Rotation = RotationConfig.GetDefault(),
                FloatingItemToolbarEnabled = null,
                SuppressOutOfRegionManipulation = true,
                ViolationWarningButtonsEnabled = false,
                QualityChangeContainersEnabled = false,
                AutoItemSelectionEnabled = false,
                HistorySize = 10,
                SnapLinesVisible = null,
                TextEditor = TextEditorMode.Default,
                MockupMarginWorkaroundEnabled = true
            };
        }

        public StyleConfig Style;
        public bool? MockupMarginWorkaroundEnabled;
        public string ContainerColor;
        public string Color;
        public bool? ShadowEnabled;
        public int? PaddingPct;
        public bool? PinchZoomEnabled;
        public bool? MaskedPlaceholderUnderscoreEnabled;
        public bool? CanvasItemHoverEnabled;
        public RulersConfig Rulers;
        public RangeConfig Zoom;
        public SnapLinesConfig SnapLines;
        public RotationConfig Rotation;
        public bool? SuppressOutOfRegionManipulation;
        public bool? ViolationWarningButtonsEnabled;
        public bool? QualityChangeContainersEnabled;
        public bool? FloatingItemToolbarEnabled;
        public bool? AutoItemSelectionEnabled;
        public bool? MultipleObjectsUpdateOptimizationEnabled;
        public bool? AutoPlaceholderEditModeEnabled;
        public bool? GridVisible;
        public bool? SafetyLinesVisible;
        public bool? SnapLinesVisible;
        public bool? SnapLinesPrintAreaVisible;
        public bool? SnapLinesSafetyLinesVisible;
        public bool? SnapLinesItemsVisible;
        /// <summary>
        /// FloatingToolbar, PrintZone and Handlers are typed dynamic, so whatever JSON shape
        /// arrives is kept without a fixed schema.
        /// </summary>
        public dynamic FloatingToolbar;
        public dynamic PrintZone;
        public dynamic Handlers;
        public int? HistorySize;
        public TextEditorMode? TextEditor;
        public ListSettingsConfig ListSettings;
    }

    public class SnapLinesConfig
    {
        public SnapItemConfiguration Items;
        public SnapElementConfiguration PrintArea;
        public SnapElementConfiguration SafetyLines;
        public SnapElementConfiguration Region;
        public SnapElementConfiguration Grid;

        /// <summary>
        /// Each of the five slots gets its own instance, so changing one slot's settings never
        /// affects another.
        /// </summary>
        public static SnapLinesConfig GetDefault()
        {
            return new SnapLinesConfig
            {
                Items = SnapItemConfiguration.GetDefault(),
                PrintArea = SnapElementConfiguration.GetDefault(),
                SafetyLines = SnapElementConfiguration.GetDefault(),
                Region = SnapElementConfiguration.GetDefault(),
                Grid = SnapElementConfiguration.GetDefault(),
            };
        }
    }

    public class SnapElementConfiguration
    {
        public bool? Enabled;
        public string Color;
        public float? Tolerance;
        public int? Priority;
        public bool? InitialValue;

        public static SnapElementConfiguration GetDefault()
        {
            return new SnapElementConfiguration
            {
                Enabled = true,
                Color = "rgb(255,0,255)",
                Tolerance = 5,
                Priority = 0,
                InitialValue = true
            };
        }
    }

    public class SnapItemConfiguration : SnapElementConfiguration
    {
        public bool? IncludeLocked;

        /// <summary>
        /// Hides the base GetDefault with new, so the base defaults are copied field by field and
        /// IncludeLocked is set to false. A call through the SnapElementConfiguration name still
        /// returns the base type.
        /// </summary>
        public new static SnapItemConfiguration GetDefault()
        {
            var baseDefaults = SnapElementConfiguration.GetDefault();
            return new SnapItemConfiguration
            {
                Enabled = baseDefaults.Enabled,
                Color = baseDefaults.Color,
                Tolerance = baseDefaults.Tolerance,
                Priority = baseDefaults.Priority,
                InitialValue = baseDefaults.InitialValue,
                IncludeLocked = false
            };
        }
    }

    public class GridConfig
    {
        public string HorizontalColor;
        public string VerticalColor;
        public float? StepX;
        public float? StepY;
        public float? LineWidthPx;
        public bool? Enabled;

        /// <summary>
        /// Every member is set, so a default grid has no null members.
        /// </summary>
        public static GridConfig GetDefault()
        {
            return new GridConfig
            {
              HorizontalColor = "black",
              VerticalColor = "black",
              StepX = 1,
              StepY = 1,
              LineWidthPx = 1,
              Enabled = true
            };
        }
    }

    public class RulersConfig
    {
        /// <summary>
        /// StringEnumConverter on the enum type makes Unit read and write as the member name, such
        /// as "Cm". Numbering starts at 1, so the value 0 matches no member.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum UnitProperty
        {
            Mm = 1,
            Inch,
            Cm,
            Point,
            Custom
        }

        public static RulersConfig GetDefault()
        {
            return new RulersConfig
            {
                Enabled = true,
                Unit = UnitProperty.Cm,
                CustomUnitScale = 1f,
                Origin = new PointF(0f, 0f)
            };
        }

        public bool? Enabled;
        public UnitProperty? Unit;
        public float? CustomUnitScale;

        /// <summary>
        /// Origin is a non-nullable PointF, so it always has a value and stays at (0,0) when the
        /// JSON leaves it out; reading and writing go through PointFConverter.
        /// </summary>
        [JsonConverter(typeof (DesignAtoms.Serialization.Json.PointFConverter))]
        public PointF Origin;
    }
}
