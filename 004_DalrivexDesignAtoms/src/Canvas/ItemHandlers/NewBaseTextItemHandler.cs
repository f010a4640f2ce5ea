/*
 * Base for text item handlers that lay out and draw text through a TextViewer, with derived
 * classes supplying the measuring and drawing positions. The control points are kept equal to the
 * measured box, which is recomputed on every property change of the item. Draw paints the fill,
 * then the text, then the border inside the clipping path. A viewer is built for each measure or
 * draw: fonts are loaded into it and default styles are written from the item's settings. Writing
 * those styles may append colors to the item's palette so the styles can refer to them by index.
 */
using System;
using System.Linq;
using System.Drawing;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Canvas;
using Dalrivex.DesignAtoms.Model.Color;
using Dalrivex.DesignAtoms.GmConverters;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.TextWhizz;
using Brush = Dalrivex.GraphicsMill.AdvancedDrawing.Brush;
using Color = Dalrivex.GraphicsMill.Color;
using SolidBrush = Dalrivex.GraphicsMill.AdvancedDrawing.SolidBrush;
using Graphics = Dalrivex.GraphicsMill.AdvancedDrawing.Graphics;
using Pen = Dalrivex.GraphicsMill.AdvancedDrawing.Pen;
using PointF = System.Drawing.PointF;
using RectangleF = System.Drawing.RectangleF;
using Dalrivex.DesignAtoms.ColorManagement;
using Dalrivex.DesignAtoms.Model.Math;
using System.IO;
using Dalrivex.DesignAtoms.Convert;
using Dalrivex.DesignAtoms.Exceptions;
using System.Collections.Generic;
using System.Text;
using Dalrivex.DesignAtoms.Services.Logger;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.DesignAtoms.Services;
using Dalrivex.DesignAtoms.Common;
using RenderingConfig = Dalrivex.DesignAtoms.Configuration.RenderingConfig;
using IColorManagement = Dalrivex.DesignAtoms.ColorManagement.IColorManagement;
using IGmColorConverter = Dalrivex.DesignAtoms.ColorManagement.IGmColorConverter;

namespace Dalrivex.DesignAtoms.Canvas.ItemHandlers
{
    public abstract class NewBaseTextItemHandler : BaseRectangleItemHandler
    {
        private readonly IFontService _fontService;
        private readonly IGmColorConverter _gmColorConverter;

        /// <summary>
        /// UpdateControlPoints runs here, so the derived GetBounds override executes before the
        /// derived constructor body and can rely only on state that the base constructors have set.
        /// </summary>
        protected NewBaseTextItemHandler(IConfiguration configuration, IFileCache fileCache, IColorManagement colorManagement, ILogger ccLogger, IFontService fontService, IGmColorConverter gmColorConverter, BaseTextItem item) : base(configuration, fileCache, colorManagement, ccLogger, gmColorConverter, item)
        {
            this._fontService = fontService;
            this._gmColorConverter = gmColorConverter;
            this.UpdateControlPoints();
            // Any property change triggers a full re-measure, which builds a new viewer and
            // reloads its fonts; Dispose removes this subscription.
            item.PropertyChanged += this.UpdateControlPointsHandler;
        }

        public new BaseTextItem Item => base.Item as BaseTextItem;
        public override bool IsEmpty => TextUtils.IsEmpty(this.Item.Text);

        protected abstract RectangleF GetBounds();

        protected abstract RectangleF RenderForMeasure(TextViewer viewer, Graphics graphics, Color[] palette, float dpi);

        protected abstract void Render(TextViewer viewer, float dpi, Graphics graphics, Color[] palette);

        private void UpdateControlPointsHandler(object sender, EventArgs e)
        {
            this.UpdateControlPoints();
        }

        /// <summary>
        /// The control points are the top-left and bottom-right corners of the measured box.
        /// </summary>
        private void UpdateControlPoints()
        {
            var rectangleF = this.GetBounds();
            this.ControlPoints = new[]
            {
                new Model.Math.PointF(rectangleF.Left, rectangleF.Top),
                new Model.Math.PointF(rectangleF.Right, rectangleF.Bottom)
            };
        }

        internal override void Draw(RenderingContext renderingContext, Graphics graphics, GraphicsMill.IImageParams destImageParams, IRenderingColorSettings colorSettings, IColorProfilesProvider profilesProvider, bool rasterizeVectorLayers, RenderingConfig.CompressionType? pdfCompression, bool isPreview, bool isSingleColorTargetContainer, bool isPdfRenderDeviceProfileEnabled)
        {
            // Output counts as PDF exactly when a PDF compression value is present.
            var renderOnPdf = pdfCompression.HasValue;
            var path = this.GetDrawingPath(graphics.DpiX);

            this.DrawClippingPath(graphics, () =>
            {
                // The fill color is converted to the destination space with the item opacity; a
                // transparent result skips the fill entirely.
                var gmColor = this.GetDestinationColor(this._gmColorConverter.ToGmColor(this.Item.FillColor, profilesProvider), profilesProvider, colorSettings, PixelFormatConverter.ToModel(destImageParams.PixelFormat), this.Item.Opacity, renderOnPdf);
                if (!gmColor.IsTransparent)
                {
                    graphics.Overprint = this.Item.OverprintFill;
                    graphics.FillPath(new SolidBrush(gmColor), path);
                    graphics.Overprint = false;
                }

                graphics.Overprint = this.Item.OverprintText;
                // Text goes over the fill and the border is drawn last, so the stroke lies on top;
                // each Overprint flag is reset to false right after its call.
                this.DrawTextWhizz(graphics, colorSettings, PixelFormatConverter.ToModel(destImageParams.PixelFormat), profilesProvider, renderOnPdf);
                graphics.Overprint = false;
                this.RenderStroke(graphics, path, colorSettings, PixelFormatConverter.ToModel(destImageParams.PixelFormat), profilesProvider, renderOnPdf);
            });
        }

        private float[] NormalizeDash(float[] dash)
        {
            // Example: a null pattern stays null, [4,2] is returned as is, and the odd-length
            // [3,1,2] is repeated to [3,1,2,3,1,2] so that dashes and gaps pair up.
            if (dash == null)
                return null;
            if (dash.Length % 2 == 0)
                return dash;
            var source = new List<float>();
            source.AddRange(dash);
            source.AddRange(dash);

            return source.ToArray();
        }

        private void RenderStroke(Graphics graphics, GraphicsMill.AdvancedDrawing.Path path, IRenderingColorSettings colorSettings, PixelFormat destinationPixelFormat, IColorProfilesProvider profilesProvider, bool renderOnPdf)
        {
            if (this.Item.BorderWidth <= 0)
                return;

            // With FixedBorderWidth the width is already in pixels; otherwise it is in points and
            // is converted at the graphics DPI, e.g. 4 pt at 144 dpi gives 8 px.
            float points = this.Item.FixedBorderWidth ? this.Item.BorderWidth : Model.Math.Utils.ConvertPointsToPixels(graphics.DpiX, this.Item.BorderWidth);

            // The contour is offset by half the pixel width before stroking.
            path.OffsetContour(points / 2);
            // The pen width goes the other way, into points: a fixed 4 px at 144 dpi becomes 2 pt,
            // while a non-fixed width is used unchanged.
            float borderWidth = this.Item.FixedBorderWidth ? Model.Math.Utils.ConvertPixelsToPoints(graphics.DpiX, this.Item.BorderWidth) : this.Item.BorderWidth;

            var dashs = GraphicsUtils.NormalizeDash(this.Item.Dash);

            this.RenderStrokePart(graphics, path, borderWidth, this._gmColorConverter.ToGmColor(this.Item.BorderColor, profilesProvider), dashs, colorSettings, profilesProvider, destinationPixelFormat, renderOnPdf);
            // Dashed borders take two passes: first the main color with the normalized pattern,
            // then AltBorderColor with the pattern that GetAltDash derives from it.
            if (this.Item.Dash?.Length > 0)
            {
                var altDashs = GraphicsUtils.GetAltDash(dashs);

                this.RenderStrokePart(graphics, path, borderWidth, this._gmColorConverter.ToGmColor(this.Item.AltBorderColor, profilesProvider), altDashs, colorSettings, profilesProvider, destinationPixelFormat, renderOnPdf);
            }
        }

        private void RenderStrokePart(Graphics graphics, GraphicsMill.AdvancedDrawing.Path path, float borderWidth, Color color, float[] dash, IRenderingColorSettings colorSettings, IColorProfilesProvider profilesProvider, PixelFormat destinationPixelFormat, bool renderOnPdf)
        {
            // A missing or transparent color skips this pass, so a dashed border without an
            // alternate color draws only the main dashes.
            if (color is null)
                return;
            if (color.IsTransparent)
                return;

            using (var pen = new Pen(this.GetDestinationColor(color, profilesProvider, colorSettings, destinationPixelFormat, this.Item.Opacity, renderOnPdf), borderWidth))
            {
                if (this.Item.Dash != null && this.Item.Dash.Length != 0)
                {
                    // GetActualDash adjusts the pattern for the width mode and the DPI, and the
                    // result is then made even-length.
                    pen.DashPattern = this.NormalizeDash(this.GetActualDash(dash, this.Item.FixedBorderWidth, graphics.DpiX));
                }
                graphics.Overprint = this.Item.OverprintStroke;
                graphics.DrawPath(pen, path);
                graphics.Overprint = false;
            }
        }

        protected virtual RectangleF GetBlackBox(float dpi = 72f)
        {
            // Measuring needs a Graphics but no real output, so a 1 by 1 bitmap supplies one. The
            // viewer is built before the palette because building it can append colors to the
            // palette.
            using (var viewer = this.GetViewer(dpi))
            using (var bitmap = new GraphicsMill.Bitmap(1, 1, GraphicsMill.PixelFormat.Format32bppArgb))
            using (var graphics = bitmap.GetAdvancedGraphics())
            {
                var renderingColorSettings = new RenderingColorSettings(null, null, this._colorManagement.Srgb);
                // The measuring palette uses sRGB, 64-bit ARGB, no preloaded profiles and non-PDF
                // mode.
                var colorPalette = GetColorPalette(renderingColorSettings, Model.Color.PixelFormat.Format64bppArgb,
                    ColorProfilesPreloader.Empty, false);
                return this.RenderForMeasure(viewer, graphics, colorPalette, dpi);
            }
        }

        protected TextViewer GetViewer(float dpi = 72f)
        {
            // Keys are compared ignoring case, so names that differ only in case are loaded once;
            // each value is the name AddFont reports for the loaded data.
            var dictionary = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
            var viewer = new TextViewer(dpi);

            var itemFonts = TextUtils.GetItemFonts(this.Item, this._fontService);
            var fallbackFonts = this.GetFallbackFonts();

            foreach (var str in itemFonts.Union(fallbackFonts))
            {
                if (!dictionary.ContainsKey(str))
                {
                    // The font stream is fetched by blocking on the async call; names with no
                    // stream are skipped, and SetDefaultStyles then uses the requested name for
                    // them.
                    using (Stream source = this._fontService.GetFontStreamByPostscriptNameAsync(str).Result)
                    {
                        if (source != null)
                        {
                            string postscriptName = viewer.AddFont(source);
                            dictionary.Add(str, postscriptName);
                        }
                    }
                }
            }

            // Fallback fonts are registered by their configured names after all fonts have been
            // loaded.
            foreach (string name in fallbackFonts)
                viewer.AddFallbackFont(name);

            this.SetDefaultStyles(viewer, dictionary);

            return viewer;
        }

        private IReadOnlyList<string> GetFallbackFonts()
        {
            // Example: "A; ,B" splits into "A", " " and "B", and the blank entry is dropped;
            // entries are not trimmed, so "A; B" yields "A" and " B".
            if (string.IsNullOrEmpty(this._configuration.PreferredFallbackFonts))
                return new List<string>();

            return this._configuration.PreferredFallbackFonts.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Where(x => !string.IsNullOrWhiteSpace(x)).ToList();
        }

        protected string GetTextForRendering(bool enableScale = false, float? scale = null)
        {
            return this.Item.Text;
        }

        public virtual PointF GetRotationCenter(float dpi)
        {
            // Default rotation center: the center of the item rectangle, converted from points to
            // pixels at dpi.
            return Model.Math.Utils.ConvertPointsToPixels(dpi, this.Rectangle).Center.ToPointF();
        }

        private void DrawTextWhizz(Graphics graphics, IRenderingColorSettings colorSettings, PixelFormat destinationPixelFormat, IColorProfilesProvider profilesProvider, bool renderOnPdf)
        {
            var dpiX = graphics.DpiX;
            var rotationCenter = this.GetRotationCenter(dpiX);
            var previewScale = this.Item.PreviewScale;

            // Rotation is applied only when Angle differs from zero beyond the tolerance, and it
            // is undone in reverse order after rendering so the transform is back to its start for
            // the stroke.
            if (!Model.Math.Utils.EqualsOfFloatNumbers(this.Angle, 0d, Model.Math.Utils.DefaultTolerance))
            {
                graphics.Transform.RotateAt((float)this.Angle, rotationCenter);
            }

            // Render positions are divided by PreviewScale, and this scale cancels that; e.g. a
            // point at 100 px with scale 2 is passed as 50 and drawn at 100.
            graphics.Transform.Scale(previewScale, previewScale);
            using (var textViewer = this.GetViewer(dpiX))
            {
                // The palette is read after GetViewer because GetViewer may have appended the text
                // and pen colors that the styles refer to by index.
                var colorPalette = this.GetColorPalette(colorSettings, destinationPixelFormat, profilesProvider, renderOnPdf);
                this.Render(textViewer, dpiX, graphics, colorPalette);
            }

            graphics.Transform.Scale(1f / previewScale, 1f / previewScale);

            if (!Model.Math.Utils.EqualsOfFloatNumbers(this.Angle, 0d, Model.Math.Utils.DefaultTolerance))
            {
                graphics.Transform.RotateAt(-(float)this.Angle, rotationCenter);
            }
        }

        protected Color[] GetColorPalette(IRenderingColorSettings colorSettings, PixelFormat destinationPixelFormat, IColorProfilesProvider profilesProvider, bool renderOnPdf)
        {
            // Each palette entry is converted to a destination color with the item opacity, and
            // the order is kept so the style indexes still match.
            return this.Item.ColorPalette.Select(color => this.GetDestinationColor(this._gmColorConverter.ToGmColor(color, profilesProvider), profilesProvider, colorSettings, destinationPixelFormat, this.Item.Opacity, renderOnPdf)).ToArray();
        }

        private void SetDefaultStyles(TextViewer viewer, Dictionary<string, string> fontPsNamesMap)
        {
            var sbBase = new StringBuilder();
            // Paragraph-level settings go into the p style and character-level settings into the
            // span style; the span holds the fixed text 1.
            sbBase.Append("alignment:" + JustificationConverter.FromModelToTextWhizzString(this.Item.Alignment) + ";");

            // Indents and spacing are written only for items implementing IBoundedTextItem whose
            // ParagraphSettings is set; numbers use the invariant culture so the decimal separator
            // is a dot.
            var paragrapthSettings = (this.Item as IBoundedTextItem)?.ParagraphSettings;
            if (paragrapthSettings!=null)
            {
                sbBase.Append("first-line-indent:" + paragrapthSettings.FirstLineIndent.ToString(System.Globalization.CultureInfo.InvariantCulture) + "pt;");
                sbBase.Append("space-after:" + paragrapthSettings.SpaceAfter.ToString(System.Globalization.CultureInfo.InvariantCulture) + "pt;");
                sbBase.Append("space-before:" + paragrapthSettings.SpaceBefore.ToString(System.Globalization.CultureInfo.InvariantCulture) + "pt;");
                sbBase.Append("left-indent:" + paragrapthSettings.LeftIndent.ToString(System.Globalization.CultureInfo.InvariantCulture) + "pt;");
                sbBase.Append("right-indent:" + paragrapthSettings.RightIndent.ToString(System.Globalization.CultureInfo.InvariantCulture) + "pt;");
            }

            var sbDerived = new StringBuilder();

            // The name reported when the font was loaded is used, or the item's own PostScript
            // name if it was not loaded, and it is written in lower case.
            string fontPsName = fontPsNamesMap.ContainsKey(this.Item.Font.PostScriptName)
                ? fontPsNamesMap[this.Item.Font.PostScriptName]
                : this.Item.Font.PostScriptName;
            sbDerived.Append("font-name:" + fontPsName.ToLowerInvariant() + ";");
            var value = this.Item.Font.Size;
            sbDerived.Append("font-size:" + value.ToString(System.Globalization.CultureInfo.InvariantCulture) + "pt;");
            // Booleans are written as lowercase true or false.
            sbDerived.Append("bold:" + this.Item.Font.FauxBold.ToString().ToLowerInvariant() + ";");
            sbDerived.Append("italic:" + this.Item.Font.FauxItalic.ToString().ToLowerInvariant() + ";");
            sbDerived.Append("all-caps:" + this.Item.Font.AllCaps.ToString().ToLowerInvariant() + ";");
            sbDerived.Append("underline:" + this.Item.Underline.ToString().ToLowerInvariant() + ";");
            sbDerived.Append("leading:" + this.Item.Leading.ToString(System.Globalization.CultureInfo.InvariantCulture) + "pt;");
            sbDerived.Append("tracking:" + this.Item.Tracking.ToString(System.Globalization.CultureInfo.InvariantCulture) + ";");
            sbDerived.Append("baseline-shift:" + this.Item.BaselineShift.ToString(System.Globalization.CultureInfo.InvariantCulture) + "pt;");
            sbDerived.Append("vert-scale:" + this.Item.VerticalScale.ToString(System.Globalization.CultureInfo.InvariantCulture) + ";");
            sbDerived.Append("horz-scale:" + this.Item.HorizontalScale.ToString(System.Globalization.CultureInfo.InvariantCulture) + ";");

            foreach (var openTypeFeature in this.Item.Font.OpenTypeFeatures)
                sbDerived.Append(string.Format("ot:{0},{1};", openTypeFeature.Tag.ToString().ToLowerInvariant(), openTypeFeature.Value));
            // If the text color is not yet in the palette it is appended, which changes the item's
            // own palette; e.g. with two entries it is added at index 2.
            int index = this.Item.ColorPalette.IndexOf(this.Item.Color);
            if (index == -1)
            {
                this.Item.ColorPalette.Add(this.Item.Color);
                index = this.Item.ColorPalette.Count - 1;
            }
            sbDerived.Append(string.Format("color:{0};", index));

            var strokeSettings = this.Item.Stroke;
            if (strokeSettings != null)
            {
                // The stroke color is found or appended in the same way, and its width is written
                // in points.
                int num = this.Item.ColorPalette.FindIndex(x => Equals(x, strokeSettings.Color));
                if (num == -1)
                {
                    this.Item.ColorPalette.Add(strokeSettings.Color);
                    num = this.Item.ColorPalette.Count - 1;
                }
                sbDerived.Append(string.Format("pen-color:{0};", num));
                sbDerived.Append("pen-width:" + strokeSettings.Size.ToString(System.Globalization.CultureInfo.InvariantCulture) + "pt;");
            }

            try
            {
                viewer.SetDefaultStyles(string.Format("<p style=\"{0}\"><span style=\"{1}\">1</span></p>", sbBase, sbDerived));
            }
            catch (ApplicationException ex)
            {
                // An ApplicationException whose message is Arial becomes a MissingFontException
                // naming the item's font; any other ApplicationException is logged and rethrown.
                if (ex.Message == "Arial")
                    throw new MissingFontException("The font '" +
                                                   this.Item.Font.PostScriptName + "' used in the TextItem (" + this.Name + ") is missing.", ex)
                    {
                        MissingFonts = new MissingFontsCollection {
                        this.Item.Font.PostScriptName
                    }
                    };
                _logger.ErrorExt(ex, "Exception in SetDefaultStyles Message: " + ex.Message, null, "SetDefaultStyles");
                throw;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The handler unsubscribes only when managed resources are being disposed.
            if (disposing)
                this.Item.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(this.UpdateControlPointsHandler);
            base.Dispose(disposing);
        }
    }
}
