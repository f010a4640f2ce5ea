/*
 * Handles text items on the canvas. It holds the item's text formatting, measures the text's black
 * box with the graphics library to build the rectangular path, and draws the text with fill,
 * stroke and shadow inside a clipping path. Formatting setters clear ValidRect only when a value
 * really changes, and reading Bounds or ControlPoints calls UpdateSize, which re-measures while
 * the rectangle is invalid. OnTransformChanged folds user transforms into the item through the
 * abstract ApplyTransform, and _handlingTransformChanged makes it ignore events raised by the
 * handler's own Transform edits. All text objects come from CreateText, which cleans the string,
 * rewrites rich-text colors, and retries when glyphs are missing or markup is invalid.
 */
using Dalrivex.DesignAtoms.Canvas;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Exceptions;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.ColorManagement;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Model.Color;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Model.Math;
using Dalrivex.DesignAtoms.Model.Math.ExtensionMethods;
using Dalrivex.DesignAtoms.Services;
using Dalrivex.DesignAtoms.Services.Logger;
using Dalrivex.DesignAtoms.Services.Statistics;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Color = System.Drawing.Color;
using GmColor = Dalrivex.GraphicsMill.Color;
using Graphics = Dalrivex.GraphicsMill.AdvancedDrawing.Graphics;
using PointF = Dalrivex.DesignAtoms.Model.Math.PointF;
using StrokeSettings = Dalrivex.DesignAtoms.Model.Items.StrokeSettings;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Text;
using System.Web;
using Dalrivex.DesignAtoms.GmConverters;
using RenderingConfig = Dalrivex.DesignAtoms.Configuration.RenderingConfig;
using ShadowSettings = Dalrivex.DesignAtoms.Model.Items.ShadowSettings;
using FontSettings = Dalrivex.DesignAtoms.Model.Items.FontSettings;

namespace Dalrivex.DesignAtoms.Canvas.ItemHandlers
{
    /// <summary>
    /// Base for text handlers: subclasses supply ApplyTransform, the drawing rotation center and
    /// CreateAdvancedText, while this class owns measuring, caching inputs, drawing and transform
    /// handling shared by all of them.
    /// </summary>
    public abstract class BaseTextItemHandler : RectangleItemHandler
    {
        /// <summary>
        /// Font sizes at or below this value count as invalid in CreateGmFont, which then
        /// substitutes this size and blanks the text instead of building a real font.
        /// </summary>
        private const float MinimalFontSize = 0.1f;
        private readonly IUnsupportedGlyphService _unsupportedGlyphService;
        private readonly IColorPreviewService _colorPreviewService;
        protected readonly IFontService _fontService;
        /// <summary>
        /// Starts as a NullMethodMeasurer and can be replaced through MethodMeasurer; every use
        /// goes through ?. so a null value set there is also tolerated.
        /// </summary>
        protected IMethodMeasurer _methodMeasurer;
        public TextImageData CurrentTextImage;
        /// <summary>
        /// Re-entrancy guard: true while this handler itself changes Transform (in UpdateSize or
        /// OnTransformChanged), so OnTransformChanged returns early for those events instead of
        /// applying them to the item again.
        /// </summary>
        protected bool _handlingTransformChanged;

        protected internal abstract void ApplyTransform(Transform transform);

        protected internal abstract PointF GetDrawingRotationCenter(float dpi = 72);

        protected abstract GraphicsMill.AdvancedDrawing.Text CreateAdvancedText(string text, Graphics graphics,
            bool isVector, GraphicsMill.AdvancedDrawing.FontRegistry fontRegistry);

        protected BaseTextItemHandler(IConfiguration configuration, IFileCache fileCache,
            IColorManagement colorManagement, ILogger ccLogger, IFontService fontService,
            IUnsupportedGlyphService unsupportedGlyphService, IGmColorConverter gmColorConverter,
            IColorPreviewService colorPreviewService, BaseTextItem item)
            : base(configuration, fileCache, colorManagement, ccLogger, gmColorConverter, RectangleF.Empty, item)
        {
            _fontService = fontService;
            _unsupportedGlyphService = unsupportedGlyphService;
            _colorPreviewService = colorPreviewService;
            _methodMeasurer = new NullMethodMeasurer();

            // All resize grips are switched off; the rectangle is produced by measuring the text
            // in UpdateSize, not by dragging edges or corners.
            Permissions.ResizeGrips.Edge = false;
            Permissions.ResizeGrips.CornerArbitrary = false;
            Permissions.ResizeGrips.CornerProportional = false;
        }

        /// <summary>
        /// Hides the base Item with a cast; the constructor only accepts a BaseTextItem, so this is
        /// normally non-null.
        /// </summary>
        public new BaseTextItem Item => base.Item as BaseTextItem;
        internal IMethodMeasurer MethodMeasurer
        {
            set { _methodMeasurer = value; }
        }

        protected internal virtual int RenderingMargin => 1;
        public double ActualAngle { get; set; }

        protected internal TextMode TextMode { get; set; }

        public bool PreventUpdate { get; set; }

        protected internal bool ValidRect { get; set; }

        /// <summary>
        /// Rich text is recognized solely by the stored text being valid XML according to
        /// TextUtils; it is re-evaluated on every read.
        /// </summary>
        protected internal bool IsFormatted => TextUtils.IsValidXml(Text);

        public bool CheckTextCrop
        {
            get { return Item.CheckTextCrop; }
            set { Item.CheckTextCrop = value; }
        }

        public virtual string Text
        {
            get
            {
                // Returns the stored text with palette color indices in span styles replaced by
                // real color values, so callers see renderable markup rather than Item.Text as
                // stored.
                return GetTextWithColors();
            }
            set
            {
                // ValidRect stays true only if it was already true and the new value equals the
                // old one; any real change forces the next UpdateSize to measure again.
                ValidRect = ValidRect && Item.Text == value;
                Item.Text = value;
            }
        }

        /// <summary>
        /// Walks span styles through TextUtils.ProcessSpanStyles and resolves palette indices. For
        /// example, with a three-entry palette a "color" value of "2" becomes the XML color of
        /// entry 2, while "5", "-1" or "abc" leave that style untouched and report no change.
        /// </summary>
        private string GetTextWithColors()
        {
            var text = Item.Text;
            var palette = Item.ColorPalette;

            // With an empty palette there is nothing to resolve, so the raw text is returned as
            // is.
            if (!palette.Any())
            {
                return text;
            }

            Func<Dictionary<string, string[]>, bool> updateStyles = styles =>
            {
                Func<string, bool> updateStyle = prefix =>
                {
                    var colorStyleName = prefix + "color";
                    if (styles.ContainsKey(colorStyleName))
                    {
                        // Rejects non-numeric and out-of-range indices; valid indices run from 0
                        // to palette.Count - 1.
                        if (!int.TryParse(styles[colorStyleName][0], out var colorIndex) || colorIndex < 0 || palette.Count <= colorIndex)
                        {
                            return false;
                        }

                        // The palette entry is converted with the empty profiles preloader, so no
                        // profile data is supplied for this conversion.
                        var color = palette[colorIndex].ToGmColor(Dalrivex.DesignAtoms.ColorManagement.ColorProfilesPreloader.Empty);
                        styles[colorStyleName] = new[] {ColorUtils.ConvertToGmXmlColor(color)};
                        // Spot colors also need ink styles: the ink name, a solidity of 1 and the
                        // ink's alternative color, written under the same prefix as the color.
                        if (color is GraphicsMill.SpotColor)
                        {
                            var spotColor = color as GraphicsMill.SpotColor;
                            styles[prefix + "ink-name"] = new[] {spotColor.Ink.Name};
                            styles[prefix + "ink-solidity"] = new[] {"1"};
                            styles[prefix + "ink-color"] =
                                new[] {ColorUtils.ConvertToGmXmlColor(spotColor.Ink.AlternativeColor)};
                        }

                        return true;
                    }

                    return false;
                };

                // The empty prefix handles the fill style "color" and "pen-" handles the stroke
                // style "pen-color"; both calls run before combining, so a span can have both
                // rewritten.
                var updatedFillColor = updateStyle(string.Empty);
                var updatedStrokeColor = updateStyle("pen-");

                // True when either the fill or the stroke color was rewritten for this span.
                return updatedFillColor || updatedStrokeColor;
            };

            return TextUtils.ProcessSpanStyles(text, updateStyles);
        }

        public IFontSettings Font => Item.Font;

        public bool Underline
        {
            get { return Item.Underline; }
            set
            {
                ValidRect = ValidRect && Item.Underline == value;
                Item.Underline = value;
            }
        }

        public TextAlignment Alignment
        {
            get { return Item.Alignment; }
            set
            {
                ValidRect = ValidRect && Item.Alignment == value;
                Item.Alignment = value;
            }
        }

        public float Tracking
        {
            get { return Item.Tracking; }
            set
            {
                // Float properties are compared through EqualsOfFloatNumbers on doubles instead of
                // ==, so the rectangle stays valid when the new value counts as equal under that
                // comparison.
                ValidRect = ValidRect && ((double) Item.Tracking).EqualsOfFloatNumbers(value);
                Item.Tracking = value;
            }
        }

        public float Leading
        {
            get { return Item.Leading; }
            set
            {
                ValidRect = ValidRect && ((double) Item.Leading).EqualsOfFloatNumbers(value);
                Item.Leading = value;
            }
        }

        public virtual float VerticalScale
        {
            // The public value is the stored scale times PreviewScale; the setter divides by
            // PreviewScale. With PreviewScale 2, setting 3 stores 1.5 and reading gives 3 again.
            get { return Item.VerticalScale * Item.PreviewScale; }
            set
            {
                // A zero scale is replaced by 1 before dividing, so this setter never stores a
                // zero scale.
                value = 0D.EqualsOfFloatNumbers(value) ? 1 : value;
                value = value / Item.PreviewScale;
                ValidRect = ValidRect && ((double) Item.VerticalScale).EqualsOfFloatNumbers(value);
                Item.VerticalScale = value;
            }
        }


        /// <summary>
        /// Same preview-scale round trip as VerticalScale: stored value times PreviewScale on read,
        /// value divided by PreviewScale on write, zero replaced by 1.
        /// </summary>
        public virtual float HorizontalScale
        {
            get { return Item.HorizontalScale * Item.PreviewScale; }
            set
            {
                value = 0D.EqualsOfFloatNumbers(value) ? 1 : value;
                value = value / Item.PreviewScale;
                ValidRect = ValidRect && ((double) Item.HorizontalScale).EqualsOfFloatNumbers(value);
                Item.HorizontalScale = value;
            }
        }

        public StrokeSettings Stroke
        {
            get { return Item.Stroke; }
            set
            {
                // Static object.Equals handles null on either side; the result depends on how
                // StrokeSettings defines equality.
                ValidRect = ValidRect && Equals(Item.Stroke, value);
                Item.Stroke = value;
            }
        }

        /// <summary>
        /// A stroke counts as set only when it exists and its size is not zero; a null stroke is
        /// treated as size 0.
        /// </summary>
        public bool IsStrokeSet => !((double) (Stroke?.Size ?? 0f)).EqualsOfFloatNumbers(0);

        public ShadowSettings Shadow
        {
            get { return Item.Shadow; }
            set
            {
                ValidRect = ValidRect && Equals(Item.Shadow, value);
                Item.Shadow = value;
            }
        }

        /// <summary>
        /// Reading control points first refreshes the measured rectangle, so callers never get
        /// points from an invalid size.
        /// </summary>
        public override PointF[] ControlPoints
        {
            get
            {
                UpdateSize();
                return base.ControlPoints;
            }
            set => base.ControlPoints = value;
        }

        /// <summary>
        /// Like ControlPoints, Bounds re-measures first; Draw relies on this to get the current
        /// clipping area.
        /// </summary>
        public override RectangleF Bounds
        {
            get
            {
                UpdateSize();
                return base.Bounds;
            }
        }

        public float PreviewScale
        {
            get { return Item.PreviewScale; }
            set { Item.PreviewScale = value; }
        }

        /// <summary>
        /// Emptiness is judged on the raw Item.Text, not on the palette-resolved Text.
        /// </summary>
        public override bool IsEmpty => TextUtils.IsEmpty(Item.Text);

        public GmColor GetTextColor(IColorProfilesProvider profilesProvider)
        {
            return Item.Color.ToGmColor(profilesProvider);
        }

        /// <summary>
        /// Rebuilds Path from measured text: measures at screen DPI, rotates the rectangle by Angle
        /// around the drawing rotation center, scales back to 72 DPI, and clears the transform that
        /// is now baked in.
        /// </summary>
        public virtual void UpdateSize()
        {
            using (_methodMeasurer?.MeasureMethodPart("UpdateSize"))
            {
                // Skips work when the rectangle is already valid; PreventUpdate, set for the whole
                // run, also makes nested calls (for example a Bounds read during measuring) return
                // at once instead of recursing.
                if (ValidRect || PreventUpdate)
                    return;
                PreventUpdate = true;
                try
                {
                // Multiplication binds tighter than ??, so this is 96 times the canvas zoom when a
                // canvas exists and 72 otherwise; a zoom of 1.5 gives 144 DPI.
                float dpi = 96 * Canvas?.Zoom ?? 72f;
                var drawingRotationCenter = GetDrawingRotationCenter(dpi);
                // The measured rectangle is built unrotated first; rotation is applied separately
                // so it turns around the subclass's rotation center.
                var rect = new RotatedRectangleF(MeasureText(dpi), 0);
                // An empty measurement cannot be rotated meaningfully, so the zero-sized rectangle
                // is simply centered on the rotation center.
                if (rect.IsEmpty)
                {
                    rect.Center = drawingRotationCenter;
                }
                else
                {
                    rect.RotateAt(Angle, drawingRotationCenter);
                }

                // Converts back to 72 DPI units; at 144 DPI both axes are scaled by 0.5. At
                // exactly 72 DPI no scaling is needed.
                if (!72D.EqualsOfFloatNumbers(dpi))
                {
                    rect.Scale(72 / dpi, 72 / dpi);
                }

                // The new path is a plain rectangle taken from the rotated rectangle via
                // ToRectangleF.
                Path = Path.CreateRectanglePath(rect.ToRectangleF());
                try
                {
                    // The guard stops OnTransformChanged from treating any event raised by Clear
                    // as a user transform.
                    _handlingTransformChanged = true;
                    Transform.Clear();
                }
                finally
                {
                    _handlingTransformChanged = false;
                }

                // Records the angle the path was built for; OnTransformChanged subtracts it to
                // find only the new rotation.
                ActualAngle = Angle;
                ValidRect = true;
                }
                finally
                {
                    // PreventUpdate is reset whether or not measuring succeeds.
                    PreventUpdate = false;
                }
            }
        }

        #region MouseMove

        /// <summary>
        /// Turns a user transform into item changes: it subtracts the rotation already baked into
        /// the path, makes sure the rectangle was measured at that angle, applies the rest through
        /// ApplyTransform, then clears Transform and marks the size invalid.
        /// </summary>
        protected internal override void OnTransformChanged(object sender, EventArgs e)
        {
            using (_methodMeasurer?.MeasureMethodPart("Transform_TransformChanged"))
            {
                if (_handlingTransformChanged)
                {
                    return;
                }

                try
                {
                    _handlingTransformChanged = true;
                    base.OnTransformChanged(sender, e);

                    // Works on a copy whose angle is the difference from ActualAngle; with
                    // ActualAngle 30 and Transform.Angle 45 only a 15 degree rotation remains to
                    // apply.
                    var currentTransform = Transform.Clone();
                    currentTransform.Update(null, null, null, null, Transform.Angle - ActualAngle);

                    // Nothing left to apply after removing the known rotation; the finally block
                    // still resets the guard.
                    if (currentTransform.IsEmpty)
                    {
                        return;
                    }

                    if (!ValidRect)
                    {
                        //     as current font bounds is not valid, rotate time is not correct measured
                        //      force to measure text bounds with 0 angle

                        var targetTransform = Transform.Clone();
                        // Temporarily sets an identity scale and offset at ActualAngle so
                        // UpdateSize measures the pre-transform bounds, then restores the user's
                        // transform from the saved clone.
                        Transform.Update(1, 1, 0, 0, ActualAngle);
                        UpdateSize();
                        Transform.Copy(targetTransform);
                    }


                    // After the item absorbs the transform, Transform is cleared and ActualAngle
                    // is read from it afterwards, and ValidRect is dropped so the next read
                    // re-measures the changed item.
                    ApplyTransform(currentTransform);
                    Transform.Clear();

                    ActualAngle = Transform.Angle;
                    ValidRect = false;
                }
                finally
                {
                    _handlingTransformChanged = false;
                }
            }
        }

        /// <summary>
        /// Scales font size and a non-zero leading by the factor, clamps them to the canvas limits
        /// and rounds to one decimal; 12 pt scaled by 1.5 gives 18 pt. Leading 0 stays 0, and rich
        /// text has its inline sizes scaled too.
        /// </summary>
        protected internal void ScaleItem(float scale)
        {
            // Without a canvas all limits are null, and the values are passed to ScaleFloat
            // unchanged.
            var min = this.Canvas?.MinFontSize;
            var max = this.Canvas?.MaxFontSize;
            var minLeading = this.Canvas?.MinLeading;
            var maxLeading = this.Canvas?.MaxLeading;

            Item.Font.Size = Item.Font.Size.ScaleFloat(scale, min, max).RoundFloat(1);
            if (!((double) Item.Leading).EqualsOfFloatNumbers(0))
            {
                Item.Leading = Item.Leading.ScaleFloat(scale, minLeading, maxLeading).RoundFloat(1);
            }


            if (IsFormatted)
            {
                Item.Text = TextUtils.ScaleTextFontSize(Item.Text, scale, min, max);
            }
        }

        /// <summary>
        /// Only vector masks are transformed; the center defaults to ControlCenter when none is
        /// passed.
        /// </summary>
        protected virtual void UpdateMask(Transform transform, PointF controlCenter = null)
        {
            if (Item.Mask?.VectorMask != null)
            {
                controlCenter = controlCenter ?? ControlCenter;
                Item.Mask.VectorMask = GetTransformedVectorMask(transform, controlCenter);
            }
        }

        #endregion

        #region Draw

        /// <summary>
        /// Draws the shape and then the text inside the item's clipping path. Reading Bounds
        /// triggers UpdateSize, and a zero or negative width or height draws nothing.
        /// </summary>
        internal override void Draw(RenderingContext renderingContext, Graphics graphics,
            GraphicsMill.IImageParams destImageParams,
            IRenderingColorSettings colorSettings, IColorProfilesProvider profilesProvider,
            bool rasterizeVectorLayers, RenderingConfig.CompressionType? pdfCompression, bool isPreview, bool isSingleColorTargetContainer,
            bool isPdfRenderDeviceProfileEnabled)
        {
            using (_methodMeasurer?.MeasureMethodPart("Draw"))
            {
                var clippingPath = Bounds;
                if (clippingPath.Width <= 0 || clippingPath.Height <= 0)
                {
                    return;
                }

                // A non-null PDF compression setting is what marks this as PDF output for text
                // color handling.
                var renderOnPdf = pdfCompression != null;

                DrawClippingPath(graphics, () =>
                {
                    DrawShape(renderingContext, graphics, destImageParams, colorSettings, profilesProvider,
                        rasterizeVectorLayers, false, isPreview, isSingleColorTargetContainer);

                    DrawText(graphics, colorSettings, destImageParams.PixelFormat.ToModel(), profilesProvider,
                        renderOnPdf);
                });
            }
        }

        internal void DrawText(Graphics graphics,
            IRenderingColorSettings colorSettings, PixelFormat destinationPixelFormat,
            IColorProfilesProvider profilesProvider, bool renderOnPdf)
        {
            // Null, empty or whitespace-only text draws nothing and skips creating a font
            // registry.
            if (string.IsNullOrEmpty(Text?.Trim()))
            {
                return;
            }

            // Fill transparency comes from the item color; the stroke counts as transparent when
            // no stroke is set or its color is transparent. If both are transparent nothing
            // visible would be drawn.
            bool fillColorTransparent = GetTextColor(profilesProvider).IsTransparent,
                strokeColorTransparent = !IsStrokeSet || Item.Stroke.Color.ToGmColor(profilesProvider).IsTransparent;

            if (fillColorTransparent && strokeColorTransparent)
            {
                return;
            }

            // The font registry lives only for this draw and is disposed after the text is drawn.
            using (var fontRegistry = _fontService.GetFontRegistry())
            {
                using (_methodMeasurer?.MeasureMethodPart("DrawText"))
                {
                    using (var text = CreateText(graphics, fontRegistry, colorSettings, destinationPixelFormat,
                            renderOnPdf: renderOnPdf))
                    {
                        // The fill brush uses the destination color for the current settings,
                        // pixel format and item Opacity.
                        text.Brush = new GraphicsMill.AdvancedDrawing.SolidBrush(GetDestinationColor(
                            GetTextColor(profilesProvider), profilesProvider, colorSettings,
                            destinationPixelFormat, Opacity, renderOnPdf));

                        ApplyStroke(text, profilesProvider, colorSettings, destinationPixelFormat, renderOnPdf);
                        // The item Angle is passed so ApplyShadow adds it to the shadow's own
                        // angle when computing the offset.
                        ApplyShadow(text, profilesProvider, colorSettings, destinationPixelFormat, (float) Angle,
                            renderOnPdf);
                        // The rotation center is computed at the graphics' horizontal DPI so it
                        // matches the drawing surface's units.
                        var rotationCenter = GetDrawingRotationCenter(graphics.DpiX).ToPointF();
                        // Rotation is appended to the text transform only for non-zero angles.
                        if (!(Angle).EqualsOfFloatNumbers(0))
                        {
                            text.Transform.RotateAt((float) Angle, rotationCenter, MatrixOrder.Append);
                        }

                        // Overprint is enabled only for this text and reset to false afterwards.
                        graphics.Overprint = Item.OverprintText;
                        graphics.DrawText(text);
                        graphics.Overprint = false;
                    }
                }
            }
        }

        /// <summary>
        /// Runs the given creator and handles FontFallbackException. It logs and finds the failing
        /// symbol index; when substitution or glyph removal is enabled, the service probes the text
        /// with non-vector creation and the text is rebuilt through CreateText from the handler's
        /// Text with renderOnPdf false. Otherwise a GlyphNotFoundException carrying the text and
        /// index is thrown.
        /// </summary>
        private GraphicsMill.AdvancedDrawing.Text CallCreateAdvancedText(string text,
            Graphics graphics, bool isVector, GraphicsMill.AdvancedDrawing.FontRegistry fontRegistry,
            Func<string, Graphics, bool, GraphicsMill.AdvancedDrawing.FontRegistry, GraphicsMill.AdvancedDrawing.Text>
                createAdvancedText,
            IRenderingColorSettings colorSettings = null,
            PixelFormat? destinationPixelFormat = null)
        {
            try
            {
                return createAdvancedText(text, graphics, isVector, fontRegistry);
            }
            catch (GraphicsMill.AdvancedDrawing.FontFallbackException e)
            {
                _logger.ErrorExt(e, $"{nameof(GraphicsMill.AdvancedDrawing.FontFallbackException)} in {nameof(CallCreateAdvancedText)}");

                var textExceptionIndex = _unsupportedGlyphService.GetSymbolFromException(e);

                if (_configuration.FontSubstitutionEnabled || _configuration.NotFoundGlyphRemovalEnabled)
                {
                    _unsupportedGlyphService.FindAllMissingGlyphs(textExceptionIndex, text,
                        checkText => createAdvancedText(checkText, graphics, false, fontRegistry));
                    return CreateText(graphics, fontRegistry, colorSettings, destinationPixelFormat, createAdvancedText,
                        renderOnPdf: false);
                }

                _logger.ErrorExt(e, $"Unable to render symbol in text");
                throw new GlyphNotFoundException(e, text, textExceptionIndex);
            }
        }

        /// <summary>
        /// Builds the font for the current settings. When Font.Size fails the size check it logs a
        /// warning, uses a copy of the settings with MinimalFontSize and sets the caller's text to
        /// empty; a size of 0.05 therefore renders no text.
        /// </summary>
        protected GraphicsMill.AdvancedDrawing.Font CreateGmFont(Graphics graphics,
            GraphicsMill.AdvancedDrawing.FontRegistry fontRegistry, bool isVector, ref string text)
        {
            IFontSettings fontSettings;

            if (!IsCorrectFontSize(Font.Size))
            {
                _ccLogger.Warning(
                    $"Wrong font size {Font.Size} in text object [{Name}]");
                fontSettings = new FontSettings(Font) { Size = MinimalFontSize };
                text = "";
            }
            else
            {
                fontSettings = Font;
            }

            // CreateFont takes the PostScript name from Font but the size from fontSettings, so
            // the substituted minimal size is used.
            return CreateFont(graphics, fontSettings, isVector, fontRegistry);
        }

        /// <summary>
        /// Central factory for drawing and measuring text. It defaults the creator and text, strips
        /// discarded symbols and trailing whitespace, applies opacity and color conversion to rich
        /// text, creates the text object, then adds All Caps and user OpenType features.
        /// </summary>
        protected GraphicsMill.AdvancedDrawing.Text CreateText(Graphics graphics,
            GraphicsMill.AdvancedDrawing.FontRegistry fontRegistry,
            IRenderingColorSettings colorSettings = null,
            PixelFormat? destinationPixelFormat = null,
            Func<string, Graphics, bool, GraphicsMill.AdvancedDrawing.FontRegistry, GraphicsMill.AdvancedDrawing.Text>
                createAdvancedText = null,
            string text = null,
            bool renderOnPdf = false)
        {
            using (_methodMeasurer?.MeasureMethodPart("CreateText"))
            {
                if (createAdvancedText == null)
                {
                    createAdvancedText = CreateAdvancedText;
                }

                if (text == null)
                {
                    text = Text;
                }

                try
                {
                    // Trailing whitespace is trimmed after symbol removal, so it is not part of
                    // the text passed to the creator.
                    text = _unsupportedGlyphService.RemoveDiscardedSymbolsFromText(text, fontRegistry).TrimEnd();

                    if (IsFormatted)
                    {
                        // Opacity is folded into rich-text colors only for the normal rendering
                        // type; other rendering types keep the colors as written.
                        text = IsNormalRenderingType() ? ApplyOpacityToRichText(text, Opacity) : text;
                        text = ConvertColorsInRichText(text, colorSettings, destinationPixelFormat,
                            false, renderOnPdf);
                    }


                    // renderOnPdf doubles as the isVector flag for the creator.
                    var advancedText =
                        CallCreateAdvancedText(text, graphics, renderOnPdf, fontRegistry, createAdvancedText, colorSettings);
                    // All Caps is done with two OpenType features, capitals to lowercase and then
                    // lowercase to uppercase, added before the font's own features.
                    if (Font.AllCaps)
                    {
                        advancedText.CharStyle.OpenTypeFeatures.Add(
                            new GraphicsMill.AdvancedDrawing
                                .OpenTypeFeature(GraphicsMill.AdvancedDrawing.OpenTypeFeatureTag
                                    .CapitalToLowerCaseCharacters));
                        advancedText.CharStyle.OpenTypeFeatures.Add(
                            new GraphicsMill.AdvancedDrawing
                                .OpenTypeFeature(GraphicsMill.AdvancedDrawing.OpenTypeFeatureTag
                                    .LowerToUpperCaseCharacters));
                    }

                    foreach (var fontSettingsOpenTypeFeature in Font.OpenTypeFeatures)
                    {
                        advancedText.CharStyle.OpenTypeFeatures.Add(
                            OpenTypeFeatureConverter.ToGm(fontSettingsOpenTypeFeature));
                    }
                    
                    return advancedText;
                }
                catch (GraphicsMill.GMException e)
                {
                    // Only markup errors (unknown tag, bad style value, unknown style name) get
                    // the fallback: the handler's Text is HTML-encoded so its markup becomes
                    // literal characters. Every other GMException is rethrown.
                    if (e is GraphicsMill.AdvancedDrawing.UnknownTagException
                        || e is GraphicsMill.AdvancedDrawing.InvalidStyleValueException
                        || e is GraphicsMill.AdvancedDrawing.UnknownStyleNameException)
                    {
                        _logger.ErrorExt(e, "GMException in CreateText");
                        _logger.WarnExt(
                            "Invalid rich text value in text itemHandler (Name - " + Name + ", Id - " + UniqueId + ")");
                        var normalizedNwText = _unsupportedGlyphService.RemoveDiscardedSymbolsFromText(Text);
                        return CallCreateAdvancedText(HttpUtility.HtmlEncode(normalizedNwText), graphics, renderOnPdf,
                            fontRegistry, createAdvancedText, colorSettings);
                    }

                    throw;
                }
            }
        }

        /// <summary>
        /// Returns the text unchanged when opacity is 1. Otherwise each span with a color style
        /// gets two values: the RGB color as 8-digit hexadecimal ARGB, and an RGBA value built with
        /// the given opacity.
        /// </summary>
        private static string ApplyOpacityToRichText(string text, float opacity)
        {

            if (((double) opacity).EqualsOfFloatNumbers(1))
            {
                return text;
            }

            bool ApplyOpacity(Dictionary<string, string[]> styles)
            {
                var colorStyleName = XmlConstants.WhizzwigRichText.Color;
                if (styles.ContainsKey(colorStyleName))
                {
                    var color = ColorUtils.ParseGmXmlColor(styles, XmlConstants.WhizzwigRichText.ElementPrefix);
                    var hexColor = color.ToRgbColor().ToArgb().ToString("X8");
                    var rgbaColorValue = color.ToRgbColor().ToRgbaColor(opacity);
                    styles[colorStyleName] = new[] {hexColor, rgbaColorValue};
                    return true;
                }

                return false;
            }

            return TextUtils.ProcessSpanStyles(text, ApplyOpacity);
        }

        /// <summary>
        /// Assigns the registry to the graphics before creating the font, and passes the graphics'
        /// horizontal and vertical DPI to the font service.
        /// </summary>
        private GraphicsMill.AdvancedDrawing.Font CreateFont(Graphics graphics,
            IFontSettings fontSettings, bool isVector, GraphicsMill.AdvancedDrawing.FontRegistry fontRegistry)
        {
            using (var measurer = _methodMeasurer?.MeasureMethodPart("CreateFont"))
            {
                graphics.FontRegistry = fontRegistry;
                using (measurer?.MeasureMethodPart("_CreateFont_"))
                {
                    return _fontService.CreateFont(fontRegistry, Font.PostScriptName, fontSettings.Size, graphics.DpiX,
                        graphics.DpiY);
                }
            }
        }

        /// <summary>
        /// Strictly greater: a size of exactly MinimalFontSize is treated as wrong.
        /// </summary>
        private bool IsCorrectFontSize(float fonSize)
        {
            return fonSize > MinimalFontSize;
        }

        /// <summary>
        /// Center and Right pass through; every other alignment value maps to Left.
        /// </summary>
        protected GraphicsMill.AdvancedDrawing.TextAlignment GetBasicTextAlignment(
            GraphicsMill.AdvancedDrawing.TextAlignment alignment)
        {
            switch (alignment)
            {
                case GraphicsMill.AdvancedDrawing.TextAlignment.Center:
                    return alignment;
                case GraphicsMill.AdvancedDrawing.TextAlignment.Right:
                    return alignment;
                default:
                    return GraphicsMill.AdvancedDrawing.TextAlignment.Left;
            }
        }


        /// <summary>
        /// Reports cropping as false when CheckTextCrop is on and null when it is off; this
        /// implementation never reports true and measures with the normal overload.
        /// </summary>
        protected internal virtual RectangleF MeasureText(out bool? textCropped, float dpi = 72, bool includeMargins = true)
        {
            textCropped = Item.CheckTextCrop ? false : (bool?)null;
            return MeasureText(dpi, includeMargins);
        }

        #endregion

        #region Common

        /// <summary>
        /// Public entry for measuring; createAdvancedText lets callers measure with a different
        /// text factory, and withShadowAndStroke controls whether those effects enlarge the box.
        /// </summary>
        protected internal virtual RectangleF MeasureText(float dpi = 72, bool includeMargins = true,
            Func<string, Graphics, bool, GraphicsMill.AdvancedDrawing.FontRegistry, GraphicsMill.AdvancedDrawing.Text>
                createAdvancedText = null, bool withShadowAndStroke = true)
        {
            return MeasureTextImpl(dpi, includeMargins, createAdvancedText, withShadowAndStroke);
        }

        /// <summary>
        /// Measures on a 1x1 transparent bitmap. The scale is dpi divided by TargetDpi, or 1 when
        /// TargetDpi is null, and the bitmap DPI becomes TargetDpi. With dpi 150 and TargetDpi 300,
        /// scale is 0.5, glyphs are laid out at 300 DPI, and the box is multiplied by 0.5 back into
        /// 150 DPI pixels.
        /// </summary>
        private RectangleF MeasureTextImpl(float dpi, bool includeMargins,
            Func<string, Graphics, bool, GraphicsMill.AdvancedDrawing.FontRegistry, GraphicsMill.AdvancedDrawing.Text>
                createAdvancedText, bool withShadowAndStroke)
        {
            using (_methodMeasurer?.MeasureMethodPart("MeasureText"))
            {
                // No text yields an empty rectangle without creating any graphics objects.
                if (Text == null)
                {
                    return RectangleF.Empty;
                }

                var scale = dpi / TargetDpi ?? 1f;
                using (var bitmap = new GraphicsMill.Bitmap(1, 1, GraphicsMill.PixelFormat.Format32bppArgb,
                           GraphicsMill.RgbColor.Transparent))
                {
                    bitmap.DpiX = dpi / scale;
                    bitmap.DpiY = dpi / scale;


                    using (var graphics = bitmap.GetAdvancedGraphics())
                    {
                        using (var fontRegistry = _fontService.GetFontRegistry())
                        {
                            GraphicsMill.AdvancedDrawing.Text CreateTextForMeasure() => CreateText(graphics,
                                fontRegistry,
                                createAdvancedText: createAdvancedText);
                            try
                            {
                                using (var text = CreateTextForMeasure())
                                {
                                    // A black brush gives the glyphs an opaque fill for measuring;
                                    // stroke and shadow use the empty profiles preloader because
                                    // only their geometry matters here.
                                    text.Brush =
                                        new GraphicsMill.AdvancedDrawing.SolidBrush(GraphicsMill.RgbColor.Black);

                                    if (withShadowAndStroke)
                                    {
                                        ApplyStroke(text, Dalrivex.DesignAtoms.ColorManagement.ColorProfilesPreloader.Empty);
                                        ApplyShadow(text, Dalrivex.DesignAtoms.ColorManagement.ColorProfilesPreloader.Empty); 
                                    }

                                    var bounds = text.GetBlackBox(fontRegistry, graphics.DpiX, graphics.DpiY);

                                    // An empty black box is returned as is, without margins.
                                    if (bounds.IsEmpty)
                                    {
                                        return bounds;
                                    }

                                    // The shadow area is the black box moved by the shadow offsets
                                    // and grown by twice the shadow size on each side, converted
                                    // from points to pixels, then united with the text box. At 72
                                    // DPI an offset of 3 pt moves it 3 px and a size of 2 grows
                                    // each side by 4 px.
                                    if (text.Effect is GraphicsMill.AdvancedDrawing.Effects.Shadow shadow &&
                                        withShadowAndStroke)
                                    {
                                        var shadowBounds = text.GetBlackBox(fontRegistry, graphics.DpiX, graphics.DpiY);
                                        shadowBounds.Offset(
                                            graphics.DpiX.ConvertPointsToPixelsFloat(shadow.OffsetX),
                                            graphics.DpiY.ConvertPointsToPixelsFloat(shadow.OffsetY));
                                        shadowBounds.Inflate(
                                            graphics.DpiX.ConvertPointsToPixelsFloat(shadow.Size * 2),
                                            graphics.DpiY.ConvertPointsToPixelsFloat(shadow.Size * 2));
                                        bounds = System.Drawing.RectangleF.Union(bounds, shadowBounds);
                                    }

                                    // The margin is added after scaling, once on each side. Bounds
                                    // 10,20 sized 100x30 at scale 1 with margin 1 become 9,19
                                    // sized 102x32.
                                    var margin = includeMargins ? RenderingMargin : 0;

                                    return new RectangleF(bounds.X * scale - margin, bounds.Y * scale - margin,
                                        bounds.Width * scale + margin * 2, bounds.Height * scale + margin * 2);
                                }
                            }
                            catch (GraphicsMill.AdvancedDrawing.FontFallbackException e)
                            {
                                // Same fallback as CallCreateAdvancedText: missing glyphs are
                                // probed against Text with non-vector creation and black-box
                                // measuring, then MeasureText runs again with the same DPI and
                                // margins but the default creator and shadow and stroke included.
                                _logger.ErrorExt(e, nameof(GraphicsMill.AdvancedDrawing.FontFallbackException));

                                var textExceptionIndex = _unsupportedGlyphService.GetSymbolFromException(e);

                                if (_configuration.FontSubstitutionEnabled ||
                                    _configuration.NotFoundGlyphRemovalEnabled)
                                {
                                    _unsupportedGlyphService.FindAllMissingGlyphs(textExceptionIndex, Text,
                                    checkText =>
                                    {
                                        var text = (createAdvancedText ?? CreateAdvancedText)(checkText, graphics, false, fontRegistry);
                                        text.Brush =
                                            new GraphicsMill.AdvancedDrawing.SolidBrush(GraphicsMill.RgbColor.Black);
                                        text.GetBlackBox(fontRegistry, graphics.DpiX, graphics.DpiY);
                                    });

                                    return MeasureText(dpi, includeMargins);
                                }

                                _logger.ErrorExt(e, "Unable to render symbol in text");
                                throw new GlyphNotFoundException(e, "text", textExceptionIndex);
                            }
                            catch (System.Runtime.InteropServices.SEHException e)
                            {
                                // Native SEH failures are logged together with the text value and
                                // rethrown unchanged.
                                _logger.ErrorExt(e, $"SEH exception in Measure Text, value: '{Text}'");
                                throw;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gives a pixel length of 15 times the largest font size in the text; with a 20 pt maximum
        /// that is 300 pt, or 600 px at 144 DPI.
        /// </summary>
        protected int CalcMaxSideLengthOfCharBoundsPx(float dpi)
        {
            var maxFontSize = TextUtils.GetMaxFontSize(this, IsFormatted);
            return (int)dpi.ConvertPointsToPixels(15 * maxFontSize);
        }

        /// <summary>
        /// Measured rectangle at the given DPI, rotated around the drawing rotation center only
        /// when Angle is non-zero.
        /// </summary>
        private RotatedRectangleF GetDrawingRectangle(float dpi = 72)
        {
            var rect = new RotatedRectangleF(MeasureText(dpi), 0);
            if (!(Angle).EqualsOfFloatNumbers(0))
            {
                rect.RotateAt(Angle, GetDrawingRotationCenter(dpi));
            }

            return rect;
        }


        /// <summary>
        /// Widens the drawing rectangle by the border width converted from points to pixels at the
        /// given DPI, in both width and height.
        /// </summary>
        protected internal override GraphicsMill.AdvancedDrawing.Path GetDrawingPath(float dpi = 72)
        {
            var strokeWidth = GetBorderWidth(dpi);
            strokeWidth = dpi.ConvertPointsToPixelsFloat(strokeWidth);

            var rect = GetDrawingRectangle(dpi);
            rect.Width += strokeWidth;
            rect.Height += strokeWidth;

            return rect.GetPath();
        }

        /// <summary>
        /// An explicit non-zero leading wins; otherwise rich text gets 0 and plain text gets 1.2
        /// times the font size, so 10 pt text gets 12.
        /// </summary>
        protected float GetAdvancedTextLeading()
        {
            if (!0D.EqualsOfFloatNumbers(Leading))
            {
                return Leading;
            }

            return IsFormatted ? 0f : Font.Size * 1.2f;
        }

        /// <summary>
        /// Builds an MD5 fingerprint of everything that changes the rendered text: the GetBytes
        /// content, the DPI, the fill color's preview hash, target DPI, stroke and shadow when
        /// present, and the layer rendering type. Byte order matters, so new inputs must be
        /// appended consistently.
        /// </summary>
        internal string GetMD5(float dpi)
        {
            var bytes = GetBytes();
            bytes.AddRange(BitConverter.GetBytes(dpi));

            // The fill color preview uses the item's source profiles or the default ones, with
            // sRGB as the last argument.
            var defaultRenderingColorSetting = new RenderingColorSettings(
                (SourceColorProfilesOrDefault ?? _colorManagement.DefaultSourceColorProfiles), null,
                _colorManagement.Srgb);
            bytes.AddRange(BitConverter.GetBytes(
                (_colorPreviewService.GetPreview(Item.Color, defaultRenderingColorSetting,
                    ColorProfilesPreloader.Empty)).GetHashCode()));

            if (TargetDpi != null)
            {
                bytes.AddRange(BitConverter.GetBytes((float) TargetDpi));
            }

            if (IsStrokeSet)
            {
                bytes.AddRange(BitConverter.GetBytes(_colorPreviewService
                    .GetPreview(Stroke.Color, RenderingColorSettings.Empty, ColorProfilesPreloader.Empty).GetHashCode()));
                bytes.AddRange(BitConverter.GetBytes(Stroke.Size));
            }

            if (Shadow != null)
            {
                bytes.AddRange(BitConverter.GetBytes(_colorPreviewService
                    .GetPreview(Shadow.Color, RenderingColorSettings.Empty, ColorProfilesPreloader.Empty).GetHashCode()));
                bytes.AddRange(BitConverter.GetBytes(Shadow.Angle));
                bytes.AddRange(BitConverter.GetBytes(Shadow.Distance.GetValueOrDefault()));
                bytes.AddRange(BitConverter.GetBytes(Shadow.Size.GetValueOrDefault()));
            }

            // The rendering type is added as an int, or 0 when there is no layer.
            bytes.AddRange(BitConverter.GetBytes((int?) Layer?.RenderingType ?? 0));

            return Convert.Md5Utils.CalculateMD5(bytes.ToArray());
        }

        /// <summary>
        /// Virtual so subclasses can append their own fields. The scale values come from the
        /// properties, so they include PreviewScale.
        /// </summary>
        protected virtual List<byte> GetBytes()
        {
            var bytes = new List<byte>();
            bytes.AddRange(Encoding.UTF8.GetBytes(Text));
            bytes.AddRange(Font.GetBytes());
            bytes.AddRange(BitConverter.GetBytes(Underline));
            bytes.AddRange(BitConverter.GetBytes((int) Alignment));
            bytes.AddRange(BitConverter.GetBytes((int) TextMode));
            bytes.AddRange(BitConverter.GetBytes(Tracking));
            bytes.AddRange(BitConverter.GetBytes(Leading));
            bytes.AddRange(BitConverter.GetBytes(VerticalScale));
            bytes.AddRange(BitConverter.GetBytes(HorizontalScale));
            return bytes;
        }

        /// <summary>
        /// Holder for a rendered text bitmap with its cache file id, crop result and a large-bitmap
        /// flag; CurrentTextImage stores one on the handler.
        /// </summary>
        public struct TextImageData
        {
            public string CacheFileId;
            public bool? TextCropped;
            public GraphicsMill.Bitmap ImageBitmap;
            public bool IsLargeBitmap;
        }

        /// <summary>
        /// Adds a pen only for a set stroke in normal rendering; the color goes through the same
        /// destination conversion and Opacity as the fill, and the line join is converted to the
        /// graphics library's type.
        /// </summary>
        private void ApplyStroke(GraphicsMill.AdvancedDrawing.Text text,
            IColorProfilesProvider profilesProvider, IRenderingColorSettings colorSettings = null,
            PixelFormat? destinationPixelFormat = null, bool renderOnPdf = false)
        {
            if (!IsStrokeSet || !IsNormalRenderingType())
            {
                return;
            }

            var color = GetDestinationColor(Stroke.Color.ToGmColor(profilesProvider), profilesProvider, colorSettings,
                destinationPixelFormat, Opacity, renderOnPdf);
            var strokeSize = Stroke.Size;
            text.Pen = new GraphicsMill.AdvancedDrawing.Pen(color, strokeSize)
            {
                LineJoin = Stroke.LineJoin.ToGm()
            };

            StrokeWorkaround_23153(text.Pen);
        }

        private void StrokeWorkaround_23153(GraphicsMill.AdvancedDrawing.Pen pen)
        {

        }

        /// <summary>
        /// Adds a shadow effect only with a shadow, normal rendering and a defined size. The offset
        /// is the distance (0 if unset) along shadow angle plus the given angle: distance 10 at 0
        /// plus 90 degrees gives an X offset of about 0 and a Y offset of 10.
        /// </summary>
        private void ApplyShadow(GraphicsMill.AdvancedDrawing.Text text,
            IColorProfilesProvider profilesProvider, IRenderingColorSettings colorSettings = null,
            PixelFormat? destinationPixelFormat = null, float angle = 0f, bool renderOnPdf = false)
        {
            if (Shadow == null || !IsNormalRenderingType())
            {
                return;
            }

            if (!Shadow.Size.HasValue)
            {
                return;
            }

            var shadow = Shadow;

            float distance = shadow.Distance ?? 0;

            text.Effect = new GraphicsMill.AdvancedDrawing.Effects.Shadow(
                GetDestinationColor(shadow.Color.ToGmColor(profilesProvider), profilesProvider, colorSettings,
                    destinationPixelFormat, Opacity, renderOnPdf),
                shadow.Size.Value, distance * (float) Math.Cos(((double) (shadow.Angle + angle)).ConvertDegreeToRadian()),
                distance * (float) Math.Sin(((double) (shadow.Angle + angle)).ConvertDegreeToRadian()));
        }

        /// <summary>
        /// Wraps this handler in a BaseTextHandlerData; the type name returned below matches that
        /// class.
        /// </summary>
        public override ItemHandlerData GetItemHandlerData()
        {
            return new BaseTextHandlerData(this);
        }

        public override string GetItemHandlerDataType()
        {
            return nameof(BaseTextHandlerData);
        }

        /// <summary>
        /// Converts every span color for output. Without color settings and outside preview, the
        /// text is returned unchanged. Preview skips colors in an unknown color space, and PDF
        /// output leaves spot colors and their ink styles untouched. Any other color is converted
        /// and written back under "color", and a converted spot color loses its ink-name,
        /// ink-solidity and ink-color styles.
        /// </summary>
        private string ConvertColorsInRichText(string text, IRenderingColorSettings colorSettings = null,
            PixelFormat? destinationPixelFormat = null, bool isPreview = false,
            bool renderOnPdf = false)
        {
            if (colorSettings == null && !isPreview)
            {
                return text;
            }

            Func<Dictionary<string, string[]>, bool> convert = styles =>
            {
                var color = ColorUtils.ParseGmXmlColor(styles, string.Empty);
                if (color == null || isPreview && color.ColorSpace == GraphicsMill.ColorSpace.Unknown)
                {
                    return false;
                }

                if (renderOnPdf && color.ColorSpace == GraphicsMill.ColorSpace.Spot)
                {
                    return false;
                }

                var convertedColor = isPreview
                    ? _colorPreviewService.GetPreview(color, RenderingColorSettings.Empty)
                    : _colorManagement.ConvertColor(color, colorSettings, destinationPixelFormat, renderOnPdf);
                styles["color"] = new[] {ColorUtils.ConvertToGmXmlColor(convertedColor)};

                if (color.ColorSpace == GraphicsMill.ColorSpace.Spot)
                {
                    styles.Remove("ink-name");
                    styles.Remove("ink-solidity");
                    styles.Remove("ink-color");
                }

                return true;
            };

            return TextUtils.ProcessSpanStyles(text, convert);
        }

        #endregion

        #region ProtectedFontSettings

        /// <summary>
        /// IFontSettings implementation bound to a handler: each setter invalidates the handler's
        /// measured rectangle only on a real change, empty PostScript names fall back to the
        /// default name, and non-positive sizes fall back to 20.
        /// </summary>
        public class ProtectedFontSettings : IFontSettings
        {
            private readonly BaseTextItemHandler _textItemHandler;
            private string _postScriptName;
            private float _size;
            private bool _fauxBold;
            private bool _fauxItalic;
            private bool _allCaps;
            private readonly string _defaultPsName;

            public string PostScriptName
            {
                get => _postScriptName;
                set
                {
                    // Null or empty names become the default; setting the same name again leaves
                    // ValidRect alone.
                    if (string.IsNullOrEmpty(value))
                    {
                        value = _defaultPsName;
                    }

                    if (value == _postScriptName)
                    {
                        return;
                    }

                    _textItemHandler.ValidRect = false;
                    _postScriptName = value;
                }
            }

            public float Size
            {
                get => _size;
                set
                {
                    // Zero or negative sizes become 20, so setting -5 stores 20.
                    if (value <= 0)
                    {
                        value = 20f;
                    }

                    _textItemHandler.ValidRect =
                        _textItemHandler.ValidRect && ((double) _size).EqualsOfFloatNumbers(value);
                    _size = value;
                }
            }

            public bool FauxBold
            {
                get => _fauxBold;
                set
                {
                    if (value == _fauxBold)
                    {
                        return;
                    }

                    _textItemHandler.ValidRect = false;
                    _fauxBold = value;
                }
            }

            public bool FauxItalic
            {
                get => _fauxItalic;
                set
                {
                    if (value == _fauxItalic)
                    {
                        return;
                    }

                    _textItemHandler.ValidRect = false;
                    _fauxItalic = value;
                }
            }

            public bool AllCaps
            {
                get => _allCaps;
                set
                {
                    if (value == _allCaps)
                    {
                        return;
                    }

                    _textItemHandler.ValidRect = false;
                    _allCaps = value;
                }
            }

            /// <summary>
            /// Observable so that adding, removing or replacing a feature invalidates the handler's
            /// rectangle through the handler registered in the constructor.
            /// </summary>
            public IList<OpenTypeFeature> OpenTypeFeatures { get; } = new ObservableCollection<OpenTypeFeature>();

            public ProtectedFontSettings(BaseTextItemHandler textItemHandler, string defaultPsName)
            {
                _defaultPsName = defaultPsName;
                _textItemHandler = textItemHandler;
                ((ObservableCollection<OpenTypeFeature>) OpenTypeFeatures).CollectionChanged +=
                    (sender, args) => _textItemHandler.ValidRect = false;
            }


            /// <summary>
            /// Serializes font settings for the fingerprint. Features are deduplicated with a
            /// HashSet and sorted, so insertion order and duplicates do not change the bytes; all
            /// tags are written first, then all values.
            /// </summary>
            public IEnumerable<byte> GetBytes()
            {
                var bytes = new List<byte>();
                bytes.AddRange(Encoding.UTF8.GetBytes(PostScriptName));
                bytes.AddRange(BitConverter.GetBytes(Size));
                bytes.AddRange(BitConverter.GetBytes(FauxBold));
                bytes.AddRange(BitConverter.GetBytes(FauxItalic));
                bytes.AddRange(BitConverter.GetBytes(AllCaps));
                var orderedFeatures = new HashSet<OpenTypeFeature>(this.OpenTypeFeatures)
                    .OrderBy(f => f);
                bytes.AddRange(orderedFeatures.SelectMany(f => BitConverter.GetBytes((int) f.Tag)));
                bytes.AddRange(orderedFeatures.SelectMany(f => BitConverter.GetBytes(f.Value)));
                return bytes;
            }
        }

        #endregion
    }
}
