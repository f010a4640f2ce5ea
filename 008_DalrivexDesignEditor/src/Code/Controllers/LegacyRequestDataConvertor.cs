/*
 * Converts a legacy iframe request, whose settings are packed into a query parameter string, into
 * the current RequestData shape. User, token, state and example fields are copied across directly.
 * GetConfig rebuilds the editor configuration as a JSON tree. GetProductDefinition turns legacy
 * surface templates and safety lines into a ProductDefinition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrivex.DesignEditor.Code.IframeApiModel;
using Newtonsoft.Json.Linq;

namespace Dalrivex.DesignEditor.Code.Controllers
{
    public static class LegacyRequestDataConvertor
    {
        public static RequestData Convert(LegacyRequestData value)
        {
            var result = new RequestData();
            // All later fields come from this deserialized object rather than from value.
            var parameters = QueryParameters.Deserialize(value.QueryParameters);
            result.UserId = parameters.UserId;
            result.UserInfo = parameters.UserInfo;
            result.TokenId = parameters.TokenId;
            result.ProductDefinition = GetProductDefinition(parameters.surfaceTemplates, parameters.SafetyLines);
            result.ConfigFromApi = GetConfig(parameters);
            if (parameters.State != null)
            {
                // The single legacy state becomes a one-element array. With no state, States keeps
                // its default.
                result.States = new[] { parameters.State };
            }
            result.ExampleName = parameters.ExampleName;

            return result;
        }

        private static JObject GetConfig(QueryParameters parameters)
        {
            // The canvas, rendering and widgets sections are always created, even if empty. Each
            // is fetched back after Add so that later writes go into the tree that is returned.
            var config = new JObject();
            config.Add("canvas", new JObject());
            var canvas = config.GetValue("canvas") as JObject;
            config.Add("rendering", new JObject());
            var rendering = config.GetValue("rendering") as JObject;
            config.Add("widgets", new JObject());
            var widgets = config.GetValue("widgets") as JObject;

            if (parameters.CustomStyle != null)
            {
                config.Add("customStyle", parameters.CustomStyle);
            }
            if (parameters.InitialMode.HasValue)
            {
                config.Add("initialMode", parameters.InitialMode.ToString());
            }
            // The explicit InitialMode wins. SimpleModeEnabled is only a fallback, mapping true to
            // "Simple" and false to "Advanced".
            if (config["initialMode"] == null)
            {
                if (parameters.SimpleModeEnabled.HasValue)
                {
                    config.Add("initialMode", parameters.SimpleModeEnabled.Value ? "Simple" : "Advanced");
                }
            }
            if (parameters.Lang != null)
            {
                config.Add("defaultLanguage", parameters.Lang);
            }
            if (parameters.Grid != null)
            {
                // The abbreviated legacy grid fields are renamed to the current keys; every key is
                // written once a grid is present.
                config.Add("grid", new JObject());
                var grid = config.GetValue("grid") as JObject;
                grid.Add("horizontalColor", parameters.Grid.Hc);
                grid.Add("verticalColor", parameters.Grid.Vc);
                grid.Add("stepX", parameters.Grid.Sx);
                grid.Add("stepY", parameters.Grid.Sy);
                grid.Add("lineWidthPx", parameters.Grid.Gwh);
                grid.Add("enabled", parameters.Grid.E);
            }
            if (parameters.ContentShadow.HasValue)
            {
                canvas.Add("shadowEnabled", parameters.ContentShadow);
            }
            if (parameters.CanvasOutsideBackColor != null)
            {
                canvas.Add("containerColor", parameters.CanvasOutsideBackColor);
            }
            if (parameters.CanvasColor != null)
            {
                canvas.Add("color", parameters.CanvasColor);
            }
            if (parameters.Rulers != null)
            {
                // The ruler origin becomes a nested object with X and Y keys under canvas.rulers.
                canvas.Add("rulers", new JObject());
                var rulers = canvas.GetValue("rulers") as JObject;
                rulers.Add("enabled", parameters.Rulers.e);
                rulers.Add("unit", parameters.Rulers.u);
                rulers.Add("origin", new JObject());
                var origin = rulers.GetValue("origin") as JObject;
                origin.Add("X", parameters.Rulers.o.X);
                origin.Add("Y", parameters.Rulers.o.Y);
            }
            if (parameters.PrintColorSpace.HasValue)
            {
                rendering.Add("hiResOutputColorSpace", parameters.PrintColorSpace.ToString());
            }
            if (parameters.RenderFileFormat.HasValue)
            {
                rendering.Add("hiResOutputFileFormat", parameters.RenderFileFormat.ToString());
            }
            // The DPI is stored as text, so 300 becomes "300", matching the string values written
            // for the enum settings above.
            if (parameters.RenderDpi.HasValue)
            {
                rendering.Add("hiResOutputDpi", parameters.RenderDpi.ToString());
            }
            // The FinishButton, ObjectInspector and ColorPicker objects exist in every config;
            // only their inner keys depend on the legacy values.
            widgets.Add("FinishButton", new JObject());
            var fb = widgets.GetValue("FinishButton") as JObject;
            if (parameters.FinishButtonMode != null)
            {
                fb.Add("mode", parameters.FinishButtonMode.ToString());
            }
            widgets.Add("ObjectInspector", new JObject());
            var insp = widgets.GetValue("ObjectInspector") as JObject;
            if (parameters.BackgroundButtonEnabled.HasValue)
            {
                insp.Add("bgItemEnabled", parameters.BackgroundButtonEnabled);
            }
            if (parameters.VariableItemsEnabled.HasValue)
            {
                insp.Add("variableItemsEnabled", parameters.VariableItemsEnabled);
            }
            if (parameters.IsAllowDnD.HasValue)
            {
                insp.Add("dndEnabled", parameters.IsAllowDnD);
            }
            widgets.Add("ColorPicker", new JObject());
            var colPic = widgets.GetValue("ColorPicker") as JObject;
            if (parameters.IsShowColorPickerPaletteOnly.HasValue)
            {
                colPic.Add("showPaletteOnly", parameters.IsShowColorPickerPaletteOnly);
            }
            if (parameters.ColorPickerPalette != null)
            {
                // Each palette entry is wrapped in its own JArray, so the palette is written as an
                // array of arrays.
                var data = new JArray();
                foreach (var item in parameters.ColorPickerPalette)
                {
                    data.Add(new JArray(item));
                }
                colPic.Add("palette", data);
            }
            if (parameters.Theme != null)
            {
                config.Add("theme", parameters.Theme);
            }
            return config;
        }

        /// <summary>
        /// Returns null when there are no surface templates, leaving the product definition unset.
        /// Otherwise it builds one surface per template, in input order.
        /// </summary>
        private static ProductDefinition GetProductDefinition(DesignAtoms.Convert.SurfaceTemplate[] surfaceTemplates, DesignAtoms.Model.SafetyLine[] safetyLines)
        {
            if (surfaceTemplates == null)
            {
                return null;
            }

            var result = new ProductDefinition();

            if (safetyLines != null)
            {
                result.DefaultSafetyLines = new List<DesignAtoms.Model.SafetyLine>(safetyLines);
            }

            var surfaceTemplateDefinitions = new SurfaceTemplate[surfaceTemplates.Length];
            for (var i = 0; i < surfaceTemplates.Length; i++)
            {
                var t = surfaceTemplates[i];
                surfaceTemplateDefinitions[i] = new SurfaceTemplate
                {
                    FoldingLines = t.FoldingLines,
                    Mockup = new MockupTemplate(),
                    Spines = t.Spines,
                };

                if (t.MockupFileNameUp != null)
                {
                    surfaceTemplateDefinitions[i].Mockup.Up = t.MockupFileNameUp;
                }

                if (t.MockupFileNameDown != null)
                {
                    surfaceTemplateDefinitions[i].Mockup.Down = t.MockupFileNameDown;
                }

                // The preview mockup count is the longer of the two name lists. For example, 3
                // down names and 1 up name give 3 mockups, with Up set only on the first and left
                // at its default on the others.
                var previewMockupsCount = 0;
                if (t.PreviewMockupsFileNamesDown != null)
                {
                    previewMockupsCount = t.PreviewMockupsFileNamesDown.Count;
                }

                if (t.PreviewMockupsFileNamesUp != null)
                {
                    previewMockupsCount = Math.Max(previewMockupsCount, t.PreviewMockupsFileNamesUp.Count);
                }

                var previewMockups = new List<MockupTemplate>(previewMockupsCount);
                for (var iMockup = 0; iMockup < previewMockupsCount; iMockup++)
                {
                    previewMockups.Add(new MockupTemplate()
                    {
                        Down = t.PreviewMockupsFileNamesDown?.ElementAtOrDefault(iMockup),
                        Up = t.PreviewMockupsFileNamesUp?.ElementAtOrDefault(iMockup)
                    });
                }
                surfaceTemplateDefinitions[i].PreviewMockups = previewMockups;

                // A surface needs either a design file or a print area with an area value. Missing
                // both gives a 400 through the thrown response exception.
                if (string.IsNullOrWhiteSpace(t.DesignFilename) && (t.PrintArea == null || !t.PrintArea.Area.HasValue))
                {
                    throw ControllerHelper.CreateHttpResponseException("Design filename and print area cannot be undefined together.", System.Net.HttpStatusCode.BadRequest);
                }

                BasePrintAreaDefinition printArea;
                // A design file takes priority and keeps only the print area location. Otherwise,
                // the check above guarantees that Area has a value, so the .Value read cannot
                // fail.
                if (t.DesignFilename != null)
                {
                    printArea = new PrintAreaTemplate()
                    {
                        DesignFile = t.DesignFilename,
                        DesignLocation = t.PrintArea?.Location,
                    };
                }
                else
                {
                    printArea = new PrintAreaDefinition()
                    {
                        Bounds = (t.PrintArea?.Area).Value,
                    };
                }
                // Per-template safety lines go on the print area. The legacy global safety lines
                // were set earlier as the product defaults.
                printArea.SafetyLines = t.SafetyLines;
                surfaceTemplateDefinitions[i].PrintAreas = new[]
                {
                    printArea
                };
            }
            result.Surfaces = surfaceTemplateDefinitions;

            return result;
        }
    }
}
