/*
 * Turns the query string of an editor request into one object of editor settings, which can also
 * travel as JSON through Serialize and Deserialize. The constructor reads plain values directly
 * and decodes JSON-valued parameters into the nested params classes, whose terse fields mirror the
 * query keys; those classes then convert themselves into DesignAtoms model objects or fill
 * UiConfig grid and ruler settings. Surfaces come from the "surfaces" JSON or, failing that, from
 * design and mockup folders or single file parameters. Page-wide values are copied onto each
 * surface lacking its own before the templates are built. Most malformed JSON values are logged
 * and skipped, leaving the field null.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Web.Script.Serialization;
using Dalrivex.DesignAtoms.Convert;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Serialization.Json;
using Dalrivex.DesignAtoms.Serialization.Json.Product;
using Dalrivex.DesignEditor.Code.Configuration;
using UiConfig = Dalrivex.DesignEditor.Code.Configuration.UiConfig;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.Codecs;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using NLog;
using RgbColorConverter = Dalrivex.DesignAtoms.Serialization.Json.RgbColorConverter;

namespace Dalrivex.DesignEditor.Code
{
    /// <summary>
    /// The public fields form the JSON shape, and nullable ones stay null when the query omits
    /// them, so "not given" stays distinct from false or zero.
    /// </summary>
    public class QueryParameters
    {
        private readonly NLog.Logger _logger = LogManager.GetCurrentClassLogger();
        
        /// <summary>
        /// The camel-case resolver is used when decoding surfaces, foldingLines, spines and grid;
        /// safetyLines, rulers, userInfo and colorPickerPalette are decoded with Json.NET defaults.
        /// </summary>
        private readonly JsonSerializerSettings _serializerSettings = new JsonSerializerSettings()
        {
            ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver()
        };

        public string UserId;
        public string TokenId;
        public string State;
        public string Lang;
        public SurfaceTemplate[] surfaceTemplates;
        public SafetyLine[] SafetyLines;
        public bool? ContentShadow;
        public bool? IsAllowDnD;
        public bool? BackgroundButtonEnabled;
        public bool? RotateButtonEnabled;
        public bool? SimpleModeEnabled;
        public bool? IsShowColorPickerPaletteOnly;

        public bool? VariableItemsEnabled;
        public bool? FFPopupCompatibilityEnabled;
        [JsonConverter(typeof(StringEnumConverter))]
        public UiConfig.Mode? InitialMode;
        public string FinishButtonMode;
        public string CanvasOutsideBackColor;
        public string CanvasColor;
        public string Header;
        public string CustomStyle;

        [JsonConverter(typeof(StringEnumConverter))]
        public ColorSpace? PrintColorSpace;
        [JsonConverter(typeof(FileFormatConverter))]
        public FileFormat? RenderFileFormat;
        public float? RenderDpi;
        public GridParams Grid;
        public RulersParams Rulers;
        public string[][] ColorPickerPalette;
        public Dictionary<string, object> UserInfo;
        public string ExampleName;
        /// <summary>
        /// Non-nullable, so an absent or unparseable iframeApi value becomes false.
        /// </summary>
        public bool IframeApi;
        public string Theme;

        /// <summary>
        /// Converting a query parameters to json object
        /// </summary>
        public string Serialize()
        {
            // Only RgbColorConverter is passed here, while Deserialize also adds MarginConverter;
            // fields marked with StringEnumConverter are written as enum names rather than
            // numbers.
            return JsonConvert.SerializeObject(this, Formatting.None, new RgbColorConverter());
        }

        public static QueryParameters Deserialize(string data)
        {
            return JsonConvert.DeserializeObject<QueryParameters>(data, new RgbColorConverter(), new MarginConverter());
        }

        /// <summary>
        /// One editor surface: D becomes the design file, M the mockup, Pm a preview mockup, Dl and
        /// Pa the print area location and area, W and H the size, and Sl, Fl and S its safety
        /// lines, folding lines and spines.
        /// </summary>
        public class SurfaceParams
        {
            public string D;
            public string M;
            public string Pm;
            public bool? Fme;
            public PointF? Dl;
            public RectangleF? Pa;
            public float? W;
            public float? H;
            public SafetyLineParams[] Sl;
            public FoldingLineParams[] Fl;
            public SpineParams[] S;

            public SurfaceTemplate CreatesSurfaceTemplate()
            {
                var result = new SurfaceTemplate
                {
                    DesignFilename = D,
                    PrintArea = new PrintAreaTemplate()
                    {
                        Location = Dl,
                        Area = Pa
                    }
                };

                // With Fme true, the mockup and preview go into the "up" slots; false and null
                // both select the "down" slots.
                if (Fme.HasValue && Fme.Value)
                {
                    result.MockupFileNameUp = M;
                    if (!string.IsNullOrWhiteSpace(Pm))
                    {
                        result.PreviewMockupsFileNamesUp.Add(Pm);
                    }
                }
                else
                {
                    result.MockupFileNameDown = M;
                    if (!string.IsNullOrWhiteSpace(Pm))
                    {
                        result.PreviewMockupsFileNamesDown.Add(Pm);
                    }
                }

                // Size is set only when both sides are positive, so W = 200 with H missing or 0
                // leaves Size unset.
                if (W.HasValue && W.Value > 0 && H.HasValue && H.Value > 0)
                {
                    result.Size = new SizeF(W.Value, H.Value);
                }

                // Null or empty arrays add nothing, leaving the template's lists as constructed.
                if (Sl != null && Sl.Length != 0)
                {
                    result.SafetyLines.AddRange(Sl.Select(safetyLine => safetyLine.CreateSafetyLine()));
                }

                if (Fl != null && Fl.Length != 0)
                {
                    result.FoldingLines.AddRange(Fl.Select(foldingLines => foldingLines.CreateFoldingLine()));
                }

                if (S != null && S.Length != 0)
                {
                    result.Spines.AddRange(S.Select(spines => spines.CreateSpine()));
                }

                return result;
            }
        }

        public class PenSettings
        {
            public float? W;
            public float? Ds;
            public string C;
            public string Ac;

            /// <summary>
            /// Each pen property is copied only when supplied, so omitted ones keep the
            /// SurfaceTemplate.Pen defaults; C and Ac are web color strings parsed by
            /// ColorUtils.ParseWebColor.
            /// </summary>
            public SurfaceTemplate.Pen CreatePen()
            {
                var pen = new SurfaceTemplate.Pen();

                if (W != null)
                {
                    pen.Width = (float)W;
                }

                if (Ds != null)
                {
                    pen.DashStep = (float)Ds;
                }

                if (!string.IsNullOrWhiteSpace(C))
                {
                    pen.Color = new DesignAtoms.Model.Color.RgbColor(DesignAtoms.ColorUtils.ParseWebColor(C));
                }

                if (!string.IsNullOrWhiteSpace(Ac))
                {
                    pen.AltColor = new DesignAtoms.Model.Color.RgbColor(DesignAtoms.ColorUtils.ParseWebColor(Ac));
                }
                return pen;
            }

        }

        public class FoldingLineParams
        {
            public bool? Iv;
            public string M;
            public float? B;
            public PenSettings P;

            public SurfaceTemplate.FoldingLine CreateFoldingLine()
            {
                var foldingLine = new SurfaceTemplate.FoldingLine();
                if (Iv != null)
                {
                    foldingLine.IsVertical = (bool)Iv;
                }

                if (!string.IsNullOrWhiteSpace(M))
                {
                    // Parsed with the invariant culture, so the decimal mark is a dot regardless
                    // of server locale.
                    var margin = DesignAtoms.Convert.Unit.Unit.Parse(M, CultureInfo.InvariantCulture);

                    // Pixel and percentage margins are kept; any other unit is converted to points,
                    // e.g. "2.7mm" becomes about 7.65 points.
                    var type = margin.Type;
                    if (type != DesignAtoms.Convert.Unit.UnitType.Pixel && type != DesignAtoms.Convert.Unit.UnitType.Percentage)
                    {
                        // Factors are points per unit: inch 72, cm about 28.35, mm about 2.835,
                        // pica 12; Point and any unit not listed keep their number, e.g. "0.5in"
                        // becomes 36 points.
                        var pointsPerUnit = type == DesignAtoms.Convert.Unit.UnitType.Inch ? 72 : type == DesignAtoms.Convert.Unit.UnitType.Cm ? 72 / 2.54
                            : type == DesignAtoms.Convert.Unit.UnitType.Mm ? 72 / 25.4 : type == DesignAtoms.Convert.Unit.UnitType.Pica ? 12 : 1;
                        margin = new DesignAtoms.Convert.Unit.Unit(margin.Value * pointsPerUnit, DesignAtoms.Convert.Unit.UnitType.Point);
                    }

                    foldingLine.Margin = margin;
                }

                if (B != null)
                {
                    foldingLine.Bleed = (float)B;
                }

                if (P != null)
                {
                    foldingLine.Pen = P.CreatePen();
                }

                return foldingLine;
            }

        }

        public class SpineParams : FoldingLineParams
        {
            public float? W;
            public string Fc;

            public SurfaceTemplate.Spine CreateSpine()
            {
                // A folding line is built first to parse the inherited Iv, M, B and P fields,
                // including the margin's unit conversion, and those four results are then copied
                // onto the spine.
                var foldingLine = CreateFoldingLine();
                var spine = new SurfaceTemplate.Spine
                {
                    IsVertical = foldingLine.IsVertical,
                    Margin = foldingLine.Margin,
                    Bleed = foldingLine.Bleed,
                    Pen = foldingLine.Pen
                };
                // Spine width is set only when given; Fc is a web color for the fill.
                if (W != null)
                {
                    spine.Width = (float)W;
                }

                if (!string.IsNullOrWhiteSpace(Fc))
                {
                    spine.FillColor = new DesignAtoms.Model.Color.RgbColor(DesignAtoms.ColorUtils.ParseWebColor(Fc));
                }

                return spine;
            }
        }

        public class SafetyLineParams
        {
            public string n;
            public float? m;
            public string c;
            public string ac;
            public float? s;
            public float? w;

            /// <summary>
            /// Each field is applied only when present, so { c: "red" } gives a red line with every
            /// other property at SafetyLine defaults; m goes through Margin's explicit conversion
            /// from float.
            /// </summary>
            public SafetyLine CreateSafetyLine()
            {
                var safetyLine = new SafetyLine();

                if (!string.IsNullOrWhiteSpace(n))
                {
                    safetyLine.Name = n;
                }

                if (m != null)
                {
                    safetyLine.Margin = (Margin)m.Value;
                }

                if (!string.IsNullOrWhiteSpace(c))
                {
                    safetyLine.Color = new DesignAtoms.Model.Color.RgbColor(DesignAtoms.ColorUtils.ParseWebColor(c));
                }

                if (!string.IsNullOrWhiteSpace(ac))
                {
                    safetyLine.AltColor = new DesignAtoms.Model.Color.RgbColor(DesignAtoms.ColorUtils.ParseWebColor(ac));
                }

                if (s != null)
                {
                    safetyLine.StepPx = (float)s;
                }

                if (w != null)
                {
                    safetyLine.WidthPx = (float)w;
                }

                return safetyLine;
            }

        }

        public class GridParams
        {
            public string Hc;
            public string Vc;
            public float? Sx;
            public float? Sy;
            public float? Gwh;
            public bool? E;

            /// <summary>
            /// Overwrites only the properties whose source field is non-null and keeps the rest of
            /// the passed config; an empty string for Hc or Vc still overwrites, since the check is
            /// for null, not blank.
            /// </summary>
            public void FillGridConfig(UiConfig.GridConfig config)
            {
                if (Hc != null)
                {
                    config.HorizontalColor = Hc;
                }

                if (Vc != null)
                {
                    config.VerticalColor = Vc;
                }

                if (Sx != null)
                {
                    config.StepX = Sx.Value;
                }

                if (Sy != null)
                {
                    config.StepY = Sy;
                }

                if (Gwh != null)
                {
                    config.LineWidthPx = Gwh.Value;
                }

                if (E != null)
                {
                    config.Enabled = E;
                }
            }
        }

        public class RulersParams
        {
            public bool? e;
            public string u;

            /// <summary>
            /// Non-nullable, read through PointFConverter, so an absent origin arrives as (0, 0).
            /// </summary>
            [JsonConverter(typeof(PointFConverter))]
            public PointF o;

            public float? c;

            /// <summary>
            /// Fills the given config in place and returns that same instance.
            /// </summary>
            public UiConfig.RulersConfig FillRulersConfig(UiConfig.RulersConfig rulersConfig)
            {
                if (e != null)
                {
                    rulersConfig.Enabled = e;
                }

                UiConfig.RulersConfig.UnitProperty unitProperty;
                // The unit name is matched ignoring case; an unrecognized name keeps the existing
                // unit.
                if (!string.IsNullOrWhiteSpace(u) &&
                    Enum.TryParse(u, true, out unitProperty))
                {
                    rulersConfig.Unit = unitProperty;
                }

                // PointF.IsEmpty is true at (0, 0), so an origin of exactly 0,0 never overrides
                // the configured one.
                if (!o.IsEmpty)
                {
                    rulersConfig.Origin = o;
                }

                if (c != null)
                {
                    rulersConfig.CustomUnitScale = c;
                }

                return rulersConfig;
            }
        }

        /// <summary>
        /// Used by Json.NET in Deserialize; every field keeps its default.
        /// </summary>
        public QueryParameters()
        {
        }

        /// <summary>
        /// Reads surfaces and their page-wide defaults first, then UI flags and colors, enums,
        /// userInfo, the palette, rulers, grid and render DPI. Folder errors from GetTemplateFiles
        /// and a bad userInfo propagate as ArgumentException; other bad JSON values are only
        /// logged.
        /// </summary>
        public QueryParameters(NameValueCollection query, ISpConfiguration configuration)
        {
            if (query == null)
            {
                throw new ArgumentNullException("query");
            }

            UserId = query["userId"];
            // "stateId" is read only when "state" is absent.
            State = query["state"] ?? query["stateId"];
            Lang = query["lang"];

            IframeApi = ParseBool(query["iframeApi"], false);
            Theme = query["theme"];

            //json suppoted
            var surfacesStr = query["surfaces"];
            List<SurfaceParams> surfaces = null;

            if (!string.IsNullOrEmpty(surfacesStr))
            {
                try
                {
                    // A failed parse leaves surfaces null, which the fallback below treats like an
                    // absent parameter; JsonException is logged at trace level, anything else as a
                    // warning.
                    surfaces = JsonConvert.DeserializeObject<List<SurfaceParams>>(surfacesStr, _serializerSettings);
                }
                catch (JsonException exception)
                {
                    _logger.Trace(exception, "Unable deserialize surfaces value");
                }
                catch (System.Exception exception)
                {
                    _logger.Warn(exception, "Incorrect surfaces value");
                }
            }
            // if 'surfaces' parameter not specified or unable deserialize surfaces param
            if (surfaces == null || surfaces.Count == 0)
            {
                var designFiles = GetTemplateFiles(query, configuration.DesignFolderPath, "designFolder", "design");
                var mockupFiles = GetTemplateFiles(query, configuration.MockupFolderPath, "mockupFolder", "mockup");
                var previewMockupFiles = GetTemplateFiles(query, configuration.MockupFolderPath, "previewMockupFolder", "previewMockup");

                var designCount = designFiles != null ? designFiles.Length : 0;
                var mockupCount = mockupFiles != null ? mockupFiles.Length : 0;
                var previewMockupCount = previewMockupFiles != null ? previewMockupFiles.Length : 0;

                // The longest list sets the surface count, and shorter lists yield null past their
                // end: 3 designs with 1 mockup give 3 surfaces, the last two with no mockup.
                var maxCount = Math.Max(Math.Max(designCount, mockupCount), previewMockupCount);

                surfaces = new List<SurfaceParams>(maxCount);
                for (var i = 0; i < maxCount; i++)
                {
                    surfaces.Add(new SurfaceParams
                    {
                        D = designFiles != null ? designFiles.ElementAtOrDefault(i) : null,
                        M = mockupFiles != null ? mockupFiles.ElementAtOrDefault(i) : null,
                        Pm = previewMockupFiles != null ? previewMockupFiles.ElementAtOrDefault(i) : null
                    });
                }
            }

            // Page-wide default for each surface's Fme, false unless the value parses as true.
            var foregroundMockupEnabled = ParseBool(query["foregroundMockupEnabled"], false);

            var designLocation = query["designLocation"];
            PointF? designLocation_ = null;
            if (!string.IsNullOrEmpty(designLocation))
            {
                try
                {
                    // Any failure leaves designLocation_ null and is logged, so surfaces keep
                    // their own location or none.
                    designLocation_ = new JavaScriptSerializer().Deserialize<PointF>(designLocation);
                }
                catch (JsonException exception)
                {
                    _logger.Trace(exception, "Unable deserialize designLocation value");
                }
                catch (System.Exception exception)
                {
                    _logger.Warn(exception, "Incorrect designLocation value");
                }
            }

            var printArea_ = query["printArea"];
            RectangleF? printArea = null;
            if (!string.IsNullOrEmpty(printArea_))
            {
                try
                {
                    // Same handling as designLocation: on failure printArea stays null and no
                    // default is applied.
                    printArea = new JavaScriptSerializer().Deserialize<RectangleF>(printArea_);
                }
                catch (JsonException exception)
                {
                    _logger.Trace(exception, "Unable deserialize printArea value");
                }
                catch (System.Exception exception)
                {
                    _logger.Warn(exception, "Incorrect printArea value");
                }
            }

            var safetyLines = query["safetyLines"];
            var safetyLines_ = new List<SafetyLineParams>();
            if (!string.IsNullOrEmpty(safetyLines))
            {
                try
                {
                    safetyLines_.AddRange(JsonConvert.DeserializeObject<SafetyLineParams[]>(safetyLines));
                }
                catch (JsonException exception)
                {
                    _logger.Trace(exception, "Unable deserialize safetyLines value");
                }
                catch (System.Exception exception)
                {
                    _logger.Warn(exception, "Incorrect safetyLines value");
                }
            }

            // Appends one red safety line with zero margin after any lines from safetyLines, so
            // surfaces without their own lines inherit it too.
            if (ParseBool(query["visiblePrintAreaEnabled"], false))
            {
                safetyLines_.Add(new SafetyLineParams()
                {
                    c = "red",
                    m = 0
                });
            }

            // The page-wide list is converted here on its own; surfaces build their own SafetyLine
            // objects from the same params.
            SafetyLines = safetyLines_.Select(safetyLine => safetyLine.CreateSafetyLine()).ToArray();

            var foldingLines = query["foldingLines"];
            var foldingLines_ = new List<FoldingLineParams>();
            if (!string.IsNullOrEmpty(foldingLines))
            {
                try
                {
                    foldingLines_.AddRange(JsonConvert.DeserializeObject<FoldingLineParams[]>(foldingLines, _serializerSettings));
                }
                catch (JsonException exception)
                {
                    _logger.Trace(exception, "Unable deserialize foldingLines value");
                }
                catch (System.Exception exception)
                {
                    _logger.Warn(exception, "Incorrect foldingLines value");
                }
            }

            var spines = query["spines"];
            var spines_ = new List<SpineParams>();
            if (!string.IsNullOrEmpty(spines))
            {
                try
                {
                    spines_.AddRange(JsonConvert.DeserializeObject<SpineParams[]>(spines, _serializerSettings));
                }
                catch (JsonException exception)
                {
                    _logger.Trace(exception, "Unable deserialize spines value");
                }
                catch (System.Exception exception)
                {
                    _logger.Warn(exception, "Incorrect spines value");
                }
            }

            // Defaults fill only gaps: a surface whose JSON gave "sl": [] keeps an empty list,
            // since only null is replaced. This loop has to finish before the templates are built
            // after it.
            foreach (var surface in surfaces)
            {
                if (surface.Fme == null)
                {
                    surface.Fme = foregroundMockupEnabled;
                }
                if (surface.Dl == null && designLocation_ != null)
                {
                    surface.Dl = designLocation_;
                }
                if (surface.Pa == null && printArea != null)
                {
                    surface.Pa = printArea;
                }
                if (surface.Sl == null)
                {
                    surface.Sl = safetyLines_.ToArray();
                }
                if (surface.Fl == null)
                {
                    surface.Fl = foldingLines_.ToArray();
                }
                if (surface.S == null)
                {
                    surface.S = spines_.ToArray();
                }
            }
            surfaceTemplates = surfaces.Select(s => s.CreatesSurfaceTemplate()).ToArray();

            Header = query["header"];
            CustomStyle = query["customStyle"];
            // ParseNullableBool keeps a missing or unparseable flag as null, so these settings
            // stay unset instead of being forced to false.
            BackgroundButtonEnabled = ParseNullableBool(query["backgroundButtonEnabled"]);
            RotateButtonEnabled = ParseNullableBool(query["rotateButtonEnabled"]);
            SimpleModeEnabled = ParseNullableBool(query["simpleModeEnabled"]);
            IsAllowDnD = ParseNullableBool(query["isAllowDnD"]);
            ContentShadow = ParseNullableBool(query["contentShadow"]);
            IsShowColorPickerPaletteOnly = ParseNullableBool(query["isShowColorPickerPaletteOnly"]);
            VariableItemsEnabled = ParseNullableBool(query["variableItemsEnabled"]);
            FFPopupCompatibilityEnabled = ParseNullableBool(query["FFPopupCompatibilityEnabled"]);

            FinishButtonMode = query["finishButton"];

            CanvasOutsideBackColor = query["canvasOutsideBackColor"];
            CanvasColor = query["canvasColor"];

            ColorSpace colorSpace;
            // Enum.TryParse ignores case and also accepts numeric strings; the enum's zero value
            // is dropped along with failed parses, so the query can never select it.
            if (Enum.TryParse(query["printColorSpace"], true, out colorSpace) && colorSpace != default(ColorSpace))
            {
                PrintColorSpace = colorSpace;
            }

            UiConfig.Mode mode;
            // Unlike the color space, any parsed mode, including the zero value, is kept.
            if (Enum.TryParse(query["initialMode"], true, out mode))
            {
                InitialMode = mode;
            }

            var renderExt = query["RenderExt"];
            if (!string.IsNullOrWhiteSpace(renderExt))
            {
                // "jpg" extension was valid for file formats enumeration before (4.2)
                if (string.Equals(renderExt, "jpg", StringComparison.InvariantCultureIgnoreCase))
                {
                    renderExt = "jpeg";
                }
                FileFormat renderFileFormat;
                // Same zero-value rule as PrintColorSpace; "JPG" also becomes "jpeg" because the
                // comparison ignores case.
                if (Enum.TryParse(renderExt, true, out renderFileFormat) &&
                    renderFileFormat != default(FileFormat))
                {
                    RenderFileFormat = renderFileFormat;
                }
            }

            var userInfo = query["userInfo"];
            if (!string.IsNullOrEmpty(userInfo))
            {
                try
                {
                    UserInfo = JsonConvert.DeserializeObject<Dictionary<string, object>>(userInfo);
                }
                catch (System.Exception exception)
                {
                    // Only these two exception types become an ArgumentException for the caller;
                    // any other failure, including Json.NET's own JsonException, leaves UserInfo
                    // null without logging.
                    if (exception is ArgumentException || exception is InvalidOperationException)
                    {
                        throw new ArgumentException("Incorrect userInfo value");
                    }
                }
            }

            var colorPickerPalette = query["colorPickerPalette"];
            if (!string.IsNullOrEmpty(colorPickerPalette))
            {
                try
                {
                    // Expects an array of string arrays, e.g. [["#ff0000","#00ff00"],["#0000ff"]];
                    // other shapes are logged and leave the palette null.
                    ColorPickerPalette = JsonConvert.DeserializeObject<string[][]>(colorPickerPalette);
                }
                catch (JsonException exception)
                {
                    _logger.Trace(exception, "Unable deserialize colorPickerPalette value");
                }
                catch (System.Exception exception)
                {
                    _logger.Warn(exception, "Incorrect colorPickerPalette value");
                }
            }

            var rulers = query["rulers"];
            if (!string.IsNullOrWhiteSpace(rulers))
            {
                try
                {
                    // Kept as params rather than applied; FillRulersConfig merges it into a
                    // RulersConfig.
                    Rulers = JsonConvert.DeserializeObject<RulersParams>(rulers);
                }
                catch (JsonException exception)
                {
                    _logger.Trace(exception, "Unable deserialize rulers value");
                }
                catch (System.Exception exception)
                {
                    _logger.Warn(exception, "Incorrect rulers value");
                }
            }

            var grid = query["grid"];
            if (!string.IsNullOrWhiteSpace(grid))
            {
                try
                {
                    // Kept as params rather than applied; FillGridConfig merges it into a
                    // GridConfig.
                    Grid = JsonConvert.DeserializeObject<GridParams>(grid, _serializerSettings);
                }
                catch (JsonException exception)
                {
                    _logger.Trace(exception, "Unable deserialize grid value");
                }
                catch (System.Exception exception)
                {
                    _logger.Warn(exception, "Incorrect grid value");
                }
            }

            // Invariant culture with NumberStyles.Number: "96.5" parses as 96.5 on any server,
            // "1,200" as 1200 since group separators are allowed, and a missing or invalid value
            // gives null.
            RenderDpi = ParseNullableFloat(query["RenderDpi"]);
        }

        /// <summary>
        /// With a folder parameter, lists every file in that subfolder of folderPath as the folder
        /// parameter combined with the file name without extension, ordered by ExplorerComparer;
        /// files differing only by extension give duplicate entries. Without it, returns the single
        /// parameter and its "_page2" variant with blanks dropped, so zero to two entries.
        /// </summary>
        private static string[] GetTemplateFiles(NameValueCollection query, string folderPath, string folderParamName, string singleTemplateParamName)
        {
            var folderParam = query[folderParamName];

            if (!string.IsNullOrWhiteSpace(folderParam))
            {
                var folderPath_ = Path.Combine(folderPath, folderParam);

                // Containment is checked before existence, so a parameter like "..\other" is
                // refused even when that folder exists; the message names only the parameter, not
                // the resolved path.
                if (!IsWithinFolder(folderPath, folderPath_))
                {
                    throw new ArgumentException(string.Format("Folder {0} not found", folderParam));
                }

                if (!Directory.Exists(folderPath_))
                {
                    throw new ArgumentException(string.Format("Folder {0} not found", folderPath_));
                }

                return
                    Directory.EnumerateFiles(folderPath_)
                        .Select(Path.GetFileNameWithoutExtension)
                        .OrderBy(f => f, ExplorerComparer.Instance)
                        .Select(f => Path.Combine(folderParam, f))
                        .ToArray();
            }

            return new[] { query[singleTemplateParamName], query[singleTemplateParamName + "_page2"] }
                .Where(f => !string.IsNullOrWhiteSpace(f))
                .ToArray();
        }

        /// <summary>
        /// Compares absolute paths with exactly one trailing separator on each, so base
        /// "C:\data\design" accepts itself and "C:\data\design\cards" but not the sibling
        /// "C:\data\design2". Case is ignored, and an empty basePath stands for the current
        /// directory.
        /// </summary>
        private static bool IsWithinFolder(string basePath, string path)
        {
            var separators = new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            var baseFull = Path.GetFullPath(string.IsNullOrEmpty(basePath) ? "." : basePath)
                .TrimEnd(separators) + Path.DirectorySeparatorChar;
            var full = Path.GetFullPath(path).TrimEnd(separators) + Path.DirectorySeparatorChar;
            return full.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// bool.TryParse accepts only "true" or "false", ignoring case and surrounding whitespace;
        /// "1", "yes" or null return defaultValue.
        /// </summary>
        public static bool ParseBool(string strBool, bool defaultValue)
        {
            bool result;
            if (!bool.TryParse(strBool, out result))
            {
                return defaultValue;
            }
            return result;
        }

        public static bool? ParseNullableBool(string strBool)
        {
            bool result;
            if (!bool.TryParse(strBool, out result))
            {
                return null;
            }
            return result;
        }


        public static float? ParseNullableFloat(string strFloat)
        {
            float result;
            if (!float.TryParse(strFloat, NumberStyles.Number, CultureInfo.InvariantCulture, out result))
            {
                return null;
            }
            return result;
        }
    }
}
