/*
 * Lays out and measures text confined to a rectangle, turning the item's rectangle and overflow
 * strategy into an AdvancedDrawing text object. Changing the rectangle clears ValidRect, and the
 * layout setters may clear it too. After that, UpdateSize bakes any pending transform into
 * TextRectangle and rebuilds the rotated outline Path. CreateAdvancedText runs frame creation,
 * styling, scaling, empty-box growth, vertical alignment, wrapping and ExpandBox growth in that
 * order. Measuring, crop checks and the ExpandBox outline all reuse it with some of those steps
 * switched off. WrappingPathConverter separately turns a list of rotated rectangles into one path.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Dalrivex.DesignAtoms.ColorManagement;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Convert;
using Dalrivex.DesignAtoms.Exceptions;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Model.Math;
using Dalrivex.DesignAtoms.Services;
using Dalrivex.DesignAtoms.Services.Logger;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using Font = Dalrivex.GraphicsMill.AdvancedDrawing.Font;
using Graphics = Dalrivex.GraphicsMill.AdvancedDrawing.Graphics;
using Path = Dalrivex.DesignAtoms.Model.Math.Path;
using PixelFormat = Dalrivex.GraphicsMill.PixelFormat;

namespace Dalrivex.DesignAtoms.Canvas.ItemHandlers
{
    public class BoundedTextItemHandler : BaseTextItemHandler, IWrappedTextItemHandler
    {
        public BoundedTextItemHandler(
            IConfiguration configuration, IFileCache fileCache, IColorManagement colorManagement, 
            ILogger ccLogger, IFontService fontService, IUnsupportedGlyphService unsupportedGlyphService,
            IGmColorConverter gmColorConverter, IColorPreviewService colorPreviewService, BoundedTextItem item)
            : base(configuration, fileCache, colorManagement, ccLogger, fontService, unsupportedGlyphService,
                gmColorConverter, colorPreviewService, item)
        {
            TextMode = TextMode.Bounded;
            // The initial outline is the item rectangle with no rotation; UpdateSize later
            // rebuilds it rotated by Angle about the drawing rotation centre.
            Path = Model.Math.Path.CreateRectanglePath(
                item.TextRectangle.Left, item.TextRectangle.Top,
                item.TextRectangle.Width, item.TextRectangle.Height);

            UpdateControlPoints();
        }

        /// <summary>
        /// Uses an as-cast, so it yields null when the base item is not a BoundedTextItem.
        /// </summary>
        public new BoundedTextItem Item
        {
            get { return base.Item as BoundedTextItem; }
        }

        /// <summary>
        /// The margin of 1 is added to the measured bounds in MeasureTextImpl when includeMargins
        /// is set, and subtracted from the vertical alignment offset.
        /// </summary>
        protected internal override int RenderingMargin { get { return 1; } }

        // This property must be used to access bounded text item's rectangle.
        public System.Drawing.RectangleF TextRectangle
        {
            get { return Item.TextRectangle; }
            set
            {
                Item.TextRectangle = value;
                // Any rectangle change makes the next UpdateSize rebuild Path and, for ExpandBox,
                // the grown box.
                ValidRect = false;
            }
        }

        public override string Text
        {
            get
            {
                // Rich XML markup is kept only under Auto and ExpandBox; for every other strategy,
                // text that is valid XML is flattened to plain text before layout.
                if (TextUtils.IsValidXml(base.Text) && Item.OverflowStrategy != OverflowStrategy.Auto && Item.OverflowStrategy != OverflowStrategy.ExpandBox)
                    return TextUtils.ConvertXmlToPlain(base.Text);
                return base.Text;
            }
            set
            {
                base.Text = value;
            }
        }

        public override void UpdateSize()
        {
            // PreventUpdate blocks re-entry while the body runs, for example through the
            // TextRectangle setter or UpdateMask; the finally block clears it even if layout
            // throws.
            if (ValidRect || PreventUpdate)
                return;
            PreventUpdate = true;
            try
            {

            // Snapshot the pending transform and angle, then reset the transform so the resulting
            // geometry is carried only by TextRectangle and Angle.
            var oldTransform = Transform.Clone();
            var oldAngle = ActualAngle;

            Transform.Clear(true);
            ActualAngle = Angle;
            ValidRect = true;

            // The old transform is replayed on the unrotated rectangle about ControlCenter only
            // when it moved or scaled the item, or its angle differs from the drawn angle.
            if (oldTransform.HasTranslate || oldTransform.HasScale || 
                !Model.Math.Utils.EqualsOfFloatNumbers(oldTransform.Angle, oldAngle))
            {
                var newRect = new RotatedRectangleF(TextRectangle, 0f);
                newRect.Transform(oldTransform, ControlCenter);
                TextRectangle = newRect.ToRectangleF();
            }
            // The mask follows translation and scaling only, not a pure angle change.
            if (oldTransform.HasTranslate || oldTransform.HasScale)
                UpdateMask(oldTransform);
            // For ExpandBox, the stored rectangle is replaced by the box grown to hold all text,
            // computed at 72 dpi, the same default GetDrawingTextRectangle uses.
            if (Item.OverflowStrategy == OverflowStrategy.ExpandBox)
                TextRectangle = CalculateExtendedRectangle(72).ToRectangleF();
            var rotationCenter = GetDrawingRotationCenter();
            var rect = new RotatedRectangleF(TextRectangle, 0f);
            // An empty rectangle is only moved onto the rotation centre; a non-empty one is
            // rotated by Angle about that point.
            if (rect.IsEmpty)
                rect.Center = rotationCenter;
            else
                rect.RotateAt(Angle, rotationCenter);
            Path = Model.Math.Path.CreateRectanglePath(rect.ToRectangleF());
            }
            finally
            {
                PreventUpdate = false;
            }
        }

        public Path WrappingPath
        {
            get { return Item.WrappingPath; }
            set { Item.WrappingPath = value; }
        }

        public float WrappingMargin
        {
            get { return Item.WrappingMargin; }
            set
            {
                // ValidRect stays true only when there is neither stroke nor shadow, or the value
                // is unchanged; otherwise the next UpdateSize recomputes the geometry. The setters
                // below follow the same rule.
                ValidRect = ValidRect && ((Stroke == null && Shadow == null) ||
                    Model.Math.Utils.EqualsOfFloatNumbers(Item.WrappingMargin, value));
                Item.WrappingMargin = value;
            }
        }

        public ParagraphSettings ParagraphSettings
        {
            get { return Item.ParagraphSettings; }
            set
            {
                // Compared with object.Equals, so a new settings instance counts as unchanged only
                // if its Equals reports equality.
                ValidRect = ValidRect && ((Stroke == null && Shadow == null) ||
                    System.Object.Equals(Item.ParagraphSettings, value));
                Item.ParagraphSettings = value;
            }
        }


        public TextVerticalAlignment VerticalAlignment
        {
            get { return Item.VerticalAlignment; }
            set
            {
                ValidRect = ValidRect && ((Stroke == null && Shadow == null) ||
                    Item.VerticalAlignment == value);
                Item.VerticalAlignment = value;
            }
        }

        public bool IsVertical
        {
            get { return Item.IsVertical; }
            set
            {
                ValidRect = ValidRect && ((Stroke == null && Shadow == null) ||
                    Item.IsVertical == value);
                Item.IsVertical = value;
            }
        }

        /// <summary>
        /// Treats the rectangle as rotated by the given angle, applies the transform about
        /// ControlCenter and moves the mask; writing through TextRectangle clears ValidRect.
        /// </summary>
        protected internal void ApplyTransform(Transform transform, float angle)
        {
            var rect = new RotatedRectangleF(TextRectangle, angle);
            rect.Transform(transform, ControlCenter);
            TextRectangle = rect.ToRectangleF();
            UpdateMask(transform);
        }

        protected internal override void ApplyTransform(Transform transform)
        {
            // Passes ActualAngle rather than Angle; UpdateSize makes the two equal.
            ApplyTransform(transform, (float)ActualAngle);
        }

        protected internal override Model.Math.PointF GetDrawingRotationCenter(float dpi = 72)
        {
            // The rotation centre is the centre of the rotated text rectangle, in pixels at dpi.
            return GetDrawingTextRectangle(dpi).Center;
        }

        protected override Text CreateAdvancedText(string text, Graphics graphics, bool isVector, FontRegistry fontRegistry)
        {
            // Full layout: the requested rectangle is unchanged, and vertical alignment and
            // ExpandBox growth are both applied.
            return CreateAdvancedText(text, graphics, isVector, fontRegistry, null, false);
        }

        /// <param name="modifyTextRect">Modifies text rect.</param>
        /// <param name="disableExtend">Indicates whether it is necessary to extend rect for ExpandBox overflow strategy</param>
        private Text CreateAdvancedText(string text, Graphics graphics, bool isVector, FontRegistry fontRegistry, Func<System.Drawing.RectangleF, System.Drawing.RectangleF> modifyTextRect,
            bool skipVAlign, float? verticalScale = null, float? horizontalScale = null, bool disableExtend = false)
        {
            try
            {
                // CreateGmFont takes text by ref and may rewrite it; the rewritten string is what
                // the text object and any GlyphNotFoundException receive.
                var font = CreateGmFont(graphics, fontRegistry, isVector, ref text);

                var dpi = graphics.DpiX;
                var rectangle = GetDrawingTextRectangle(dpi).ToRectangleF();
                if (modifyTextRect != null)
                    rectangle = modifyTextRect(rectangle);
                // originalRect tracks the frame actually laid out, which scaling and empty-box
                // growth may change, while rectangle keeps the requested box for vertical
                // alignment.
                var originalRect = rectangle;

                // Overflow is the fallback, so ExpandBox, Auto without a scheduled ShrinkFont, and
                // any other strategy use it.
                var copyfittingMode = Dalrivex.GraphicsMill.AdvancedDrawing.CopyfittingMode.Overflow;
                if (Item.OverflowStrategy == Model.Items.OverflowStrategy.ReduceType)
                    copyfittingMode = Dalrivex.GraphicsMill.AdvancedDrawing.CopyfittingMode.FitWidthAndHeight;
                else if (Item.OverflowStrategy == Model.Items.OverflowStrategy.Crop)
                    copyfittingMode = Dalrivex.GraphicsMill.AdvancedDrawing.CopyfittingMode.Crop;
                else if (Item.OverflowStrategy == Model.Items.OverflowStrategy.Auto && Item.ScheduledFitMode == FitMode.ShrinkFont)
                    copyfittingMode = Dalrivex.GraphicsMill.AdvancedDrawing.CopyfittingMode.FitWidthAndHeight;

                var gmTextObj = CreateTextObject(text, font, rectangle, IsVertical, copyfittingMode);

                gmTextObj.ParagraphStyle = new ParagraphStyle()
                {
                    Alignment = JustificationConverter.FromModelToGm(Alignment),
                    FirstLineIndent = ParagraphSettings.FirstLineIndent,
                    SpaceAfter = ParagraphSettings.SpaceAfter,
                    SpaceBefore = ParagraphSettings.SpaceBefore,
                    LeftIndent = ParagraphSettings.LeftIndent,
                    RightIndent = ParagraphSettings.RightIndent
                };
                gmTextObj.CharStyle.FauxBold = Item.Font.FauxBold;
                gmTextObj.CharStyle.FauxItalic = Item.Font.FauxItalic;
                gmTextObj.CharStyle.Tracking = Tracking;
                gmTextObj.CharStyle.Leading = GetAdvancedTextLeading();
                gmTextObj.CharStyle.Underline = Underline;
                gmTextObj.CharStyle.BaselineShift = Item.BaselineShift;
                gmTextObj.CharStyle.AllCaps = Item.Font.AllCaps;

                // Scales passed by the caller override the handler's own HorizontalScale and
                // VerticalScale.
                var hScale = horizontalScale ?? HorizontalScale;
                var vScale = verticalScale ?? VerticalScale;

                // With a non-unit scale, the frame is divided by the scale and the text transform
                // multiplies it back, so drawn text spans the requested box: horizontal scale 2 on
                // a 100-wide box gives a 50-wide frame stretched to 100.
                if (!Model.Math.Utils.EqualsOfFloatNumbers(1, hScale) || !Model.Math.Utils.EqualsOfFloatNumbers(1, vScale))
                {
                    var rect = new RotatedRectangleF(rectangle, 0f);
                    rect.Scale(1f / hScale, 1f / vScale);
                    originalRect = rect.ToRectangleF();
                    gmTextObj.Frames[0] = (TextFrame)GetTextFrame(originalRect, copyfittingMode, IsVertical);
                    gmTextObj.Transform.Scale(hScale, vScale);
                }

                if (!string.IsNullOrEmpty(text))
                    originalRect = ExtendRectangle(fontRegistry, gmTextObj, originalRect, copyfittingMode, dpi);

                // Measuring callers pass skipVAlign so the measured layout is not shifted by
                // alignment.
                if (!skipVAlign)
                    ApplyVerticalAlignment(gmTextObj, rectangle, originalRect, copyfittingMode, fontRegistry, dpi);

                var wrappingPath = TextUtils.GetGmWrappingPath(
                    _configuration, this, GetDrawingTextRectangle(), GetDrawingRotationCenter(), dpi);
                // The wrapping path is attached only when it has points.
                if (wrappingPath.Points.Count > 0)
                    gmTextObj.WrappingPaths.Add(wrappingPath);

                // disableExtend lets CalculateExtendedRectangle and IsTextCropped measure the
                // layout without ExpandBox growth.
                if (!disableExtend)
                    ExtendRectangleForExpandBox(gmTextObj, Item.OverflowStrategy, originalRect, fontRegistry, dpi);

                return gmTextObj;
            }
            catch (FontFallbackException ex)
            {
                // Font fallback failures surface as GlyphNotFoundException carrying the text.
                throw new GlyphNotFoundException(ex, text);
            }
        }
        
        protected internal override Dalrivex.GraphicsMill.AdvancedDrawing.Path GetDrawingPath(float dpi = 72)
        {
            // For ExpandBox the outline is the grown rectangle, so it includes text laid out below
            // the original box.
            if (Item.OverflowStrategy != OverflowStrategy.ExpandBox)
                return base.GetDrawingPath(dpi);

            return CalculateExtendedRectangle(dpi).GetPath();
        }

        private RotatedRectangleF CalculateExtendedRectangle(float dpi)
        {
            // A 1x1 bitmap supplies a Graphics only for measuring; the bitmap, graphics and font
            // registry are disposed on exit.
            using (var gmBitmap = new Dalrivex.GraphicsMill.Bitmap(1, 1, PixelFormat.Format32bppArgb))
            using (var gmGraphics = gmBitmap.GetAdvancedGraphics())
            using (var fontRegistry = _fontService.GetFontRegistry())
            {
                gmGraphics.FontRegistry = fontRegistry;

                var difference = 0f;
                // Both texts skip vertical alignment and differ only in ExpandBox growth, so their
                // black-box height difference is the extra height that growth reveals.
                using (var dummyText = CreateAdvancedText(Item.Text, gmGraphics, true, fontRegistry, null, true, disableExtend: true))
                using (var drawingText = CreateAdvancedText(Item.Text, gmGraphics, true, fontRegistry, null, true, disableExtend: false))
                {
                    var dummyBbox = dummyText.GetBlackBox(fontRegistry, dpi, dpi);
                    var drawingBbox = drawingText.GetBlackBox(fontRegistry, dpi, dpi);

                    difference = drawingBbox.Height - dummyBbox.Height;
                }

                var rect = GetDrawingTextRectangle(dpi);
                // With no extra height, the rotated drawing rectangle is returned as it is,
                // without the border allowance.
                if (difference < 0f || Model.Math.Utils.EqualsOfFloatNumbers(difference, 0))
                    return rect;
                rect.Height += difference;
                var radiansAngle = Item.Transform.Angle;
                float sin = (float)Math.Sin(Model.Math.Utils.ConvertDegreeToRadian(radiansAngle));
                float cos = (float)Math.Cos(Model.Math.Utils.ConvertDegreeToRadian(radiansAngle));
                // The box is shifted by half the growth along its own rotated vertical axis: at
                // angle 0 with growth 20, Top moves it by (0, +10) and Bottom by (0, -10); Center
                // is not shifted.
                var halfDifference = difference / 2;
                switch (Item.VerticalAlignment)
                {
                    case TextVerticalAlignment.Top:
                        rect.Translate(-halfDifference * sin, halfDifference * cos);
                        break;
                    case TextVerticalAlignment.Bottom:
                        rect.Translate(halfDifference * sin, -halfDifference * cos);
                        break;
                }
                // Width and height also gain the border width, converted from points to pixels at
                // dpi.
                var warpingValue = Model.Math.Utils.ConvertPointsToPixelsFloat(dpi, GetBorderWidth(dpi));
                rect.Width += warpingValue;
                rect.Height += warpingValue;
                return rect;
            }
        }

        private void ExtendRectangleForExpandBox(Text text, OverflowStrategy overflowStrategy, System.Drawing.RectangleF rectangle, FontRegistry fontRegistry, float dpi)
        {
            // Only ExpandBox grows the frame; every other strategy keeps the frame as laid out.
            if (overflowStrategy != OverflowStrategy.ExpandBox)
                return;
            var previousBlackBox = text.GetBlackBox(fontRegistry, dpi, dpi);
            var previousTextFrame = text.Frames[0];
            // A probe frame 100 times taller lets hidden lines lay out. The height the black box
            // gains is how much the frame must grow: a black box going from 40 to 70 gives a
            // difference of 30.
            var maximumTextRectangle = new System.Drawing.RectangleF(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height * 100);
            text.Frames[0] = (TextFrame)GetTextFrame(maximumTextRectangle, Dalrivex.GraphicsMill.AdvancedDrawing.CopyfittingMode.Overflow, IsVertical);
            var blackBox = text.GetBlackBox(fontRegistry, dpi, dpi);
            var difference = blackBox.Height - previousBlackBox.Height;
            // Nothing was hidden: put the original frame back so the tall probe frame is not left
            // in place.
            if (difference < 0f || Model.Math.Utils.EqualsOfFloatNumbers(difference, 0))
            {
                text.Frames[0] = previousTextFrame;
                return;
            }
            // Top grows downward; Bottom grows upward by the full difference; Center grows by half
            // each way. With a difference of 30, Bottom gives Y-30 and Center Y-15, both with
            // height +30.
            float offset = 0f;
            if (VerticalAlignment == TextVerticalAlignment.Bottom)
                offset = -difference;
            else if (VerticalAlignment == TextVerticalAlignment.Center)
                offset = -difference / 2;
            var newRectangle = new System.Drawing.RectangleF(rectangle.X, rectangle.Y + offset, rectangle.Width, rectangle.Height + difference);
            text.Frames[0] = (TextFrame)GetTextFrame(newRectangle, Dalrivex.GraphicsMill.AdvancedDrawing.CopyfittingMode.Overflow, IsVertical);
        }

        // Create GM text object
        private Text CreateTextObject(string str, Font font, System.Drawing.RectangleF rect, bool isVertical, Dalrivex.GraphicsMill.AdvancedDrawing.CopyfittingMode copyfittingMode)
        {
            // The rect becomes the only frame; the character style starts with font name, size and
            // baseline shift, and CreateAdvancedText sets the rest.
            return new Text()
            {
                String = str,
                Frames = { (TextFrame)GetTextFrame(rect, copyfittingMode, isVertical) },
                CharStyle = new CharStyle()
                {
                    PostScriptName = font.PostscriptName,
                    Size = font.Size,
                    BaselineShift = Item.BaselineShift
                }
            };
        }

        private ShapeTextFrame GetTextFrame(System.Drawing.RectangleF rect, Dalrivex.GraphicsMill.AdvancedDrawing.CopyfittingMode copyfittingMode, bool isVertical)
        {
            // The frame shape is a plain rectangle path, laid out with the item's orientation and
            // first-baseline settings.
            var path = new Dalrivex.GraphicsMill.AdvancedDrawing.Path();
            path.DrawRectangle(rect);
            return new ShapeTextFrame()
            {
                CopyfittingMode = copyfittingMode,
                Shape = path,
                TextOrientation = isVertical ? TextOrientation.Vertical : TextOrientation.Horizontal,
                FirstBaselineOffset = FirstBaselineOffsetToGm(Item.FirstBaselineOffset),
                FirstBaselineMinOffset = Item.FirstBaselineMinOffset
            };
        }

        private static Dalrivex.GraphicsMill.AdvancedDrawing.FirstBaselineOffset FirstBaselineOffsetToGm(Model.Items.FirstBaselineOffset offset)
        {
            // Maps one to one by name; any value outside these six throws
            // ArgumentOutOfRangeException.
            switch (offset)
            {
                case Model.Items.FirstBaselineOffset.AscenderHeight:
                    return Dalrivex.GraphicsMill.AdvancedDrawing.FirstBaselineOffset.AscenderHeight;
                case Model.Items.FirstBaselineOffset.Leading:
                    return Dalrivex.GraphicsMill.AdvancedDrawing.FirstBaselineOffset.Leading;
                case Model.Items.FirstBaselineOffset.LineHeight:
                    return Dalrivex.GraphicsMill.AdvancedDrawing.FirstBaselineOffset.LineHeight;
                case Model.Items.FirstBaselineOffset.XHeight:
                    return Dalrivex.GraphicsMill.AdvancedDrawing.FirstBaselineOffset.XHeight;
                case Model.Items.FirstBaselineOffset.Fixed:
                    return Dalrivex.GraphicsMill.AdvancedDrawing.FirstBaselineOffset.Fixed;
                case Model.Items.FirstBaselineOffset.CapHeight:
                    return Dalrivex.GraphicsMill.AdvancedDrawing.FirstBaselineOffset.CapHeight;
                default:
                    throw new ArgumentOutOfRangeException("offset", offset, null);
            }
        }

        protected internal override System.Drawing.RectangleF MeasureText(out bool? textCropped, float dpi = 72, bool includeMargins = true)
        {
            // Crop detection runs only when CheckTextCrop is on.
            // IsTextCropped always returns false for any strategy other than Auto.
            if (CheckTextCrop)
            {
                textCropped = IsTextCropped(dpi, includeMargins);
            }
            else
            {
                // null means the check was not run, unlike false, which means the text fits.
                textCropped = null;
            }

            return MeasureText(dpi, includeMargins, null);
        }

        public bool IsTextCropped(float dpi = 72f, bool includeMargins = true)
        {
            if (Item.OverflowStrategy != OverflowStrategy.Auto)
                return false;

            // Each probe lifts one limit: height set to 65535 lets lines run downward, and width
            // set to 65535 lets lines run unwrapped.
            Func<System.Drawing.RectangleF, System.Drawing.RectangleF> modifyTextRectHeight = rect =>
            {
                rect.Height = 65535f;
                return rect;
            };
            Func<System.Drawing.RectangleF, System.Drawing.RectangleF> modifyTextRectWidth = rect =>
            {
                rect.Width = 65535f;
                return rect;
            };

            // All three measurements skip margins, vertical alignment and ExpandBox growth, so
            // they compare plain layout only.
            var expectedRect = base.MeasureText(dpi, false,
                (text, graphics, isVector, fontRegistry) => CreateAdvancedText(text, graphics, isVector, fontRegistry, 
                    modifyTextRectHeight, true, disableExtend: true), false);
            var expectedRectHeight = base.MeasureText(dpi, false,
                (text, graphics, isVector, fontRegistry) => CreateAdvancedText(text, graphics, isVector, fontRegistry, 
                    modifyTextRectWidth, true, disableExtend: true), false);
            var actualRect = base.MeasureText(dpi, false,
                (text, graphics, isVector, fontRegistry) => CreateAdvancedText(text, graphics, isVector, fontRegistry, null, true, disableExtend: true), false);

            // Cropped means the real layout differs by more than 0.01 from both unlimited layouts;
            // matching either one counts as not cropped.
            return !Model.Math.Utils.EqualsOfRectangleF(actualRect, expectedRect, 1e-2) &&
                   !Model.Math.Utils.EqualsOfRectangleF(actualRect, expectedRectHeight, 1e-2);
        }

        protected internal override System.Drawing.RectangleF MeasureText(float dpi = 72, bool includeMargins = true, Func<string, Graphics, bool, FontRegistry, Text> createAdvancedText = null, bool withShadowAndStroke = true)
        {
            return MeasureTextImpl(dpi, includeMargins, createAdvancedText, withShadowAndStroke);
        }

        private System.Drawing.RectangleF MeasureTextImpl(float dpi, bool includeMargins, Func<string, Graphics, bool, FontRegistry, Text> createAdvancedText, bool withShadowAndStroke)
        {
            // A using statement on a null value is legal in C#, so timing happens only when a
            // method measurer is present.
            using (_methodMeasurer?.MeasureMethodPart("MeasureText(Bounded)"))
            {
                // Acquires text rectangle.
                var textRect = base.MeasureText(dpi, false, createAdvancedText, withShadowAndStroke);
                var boundingRect = GetDrawingTextRectangle(dpi).ToRectangleF();
                int margin = includeMargins ? RenderingMargin : 0;
                // TextUtils combines the layout bounds with the rotated frame, using margin 1 when
                // includeMargins is true and 0 otherwise.
                return TextUtils.MeasureTextWithRectangle(textRect, boundingRect, margin);
            }
        }

        // Extracted algorithms/properties to facilitate editing of bounded texts.

        protected override List<byte> GetBytes()
        {
            // Appends the bounded-only layout inputs to the base bytes, so changing any of them
            // changes the sequence.
            var bytes = base.GetBytes();
            bytes.AddRange(TextUtils.GetBytesForWrappingPath(_configuration, this, GetDrawingTextRectangle(), GetDrawingRotationCenter()));
            bytes.AddRange(TextUtils.GetBytesForParagraphSettings(ParagraphSettings));
            bytes.AddRange(BitConverter.GetBytes((int)VerticalAlignment));
            bytes.AddRange(BitConverter.GetBytes(IsVertical));
            bytes.AddRange(BitConverter.GetBytes((int)Item.FirstBaselineOffset));
            bytes.AddRange(BitConverter.GetBytes(Item.FirstBaselineMinOffset));
            return bytes;
        }

        private RotatedRectangleF GetDrawingTextRectangle(float dpi = 72f)
        {
            // Rotates text rectangle for a specified angle.
            var rect = new RotatedRectangleF(TextRectangle, (float)Angle);

                // Converted from points to pixels at dpi, so it matches the resolution of the
                // Graphics used for layout.
                rect = Model.Math.Utils.ConvertPointsToPixels(dpi, rect);

            return rect;
        }

        #region ExpandBox utilities

        private System.Drawing.RectangleF ExtendRectangle(FontRegistry fontRegistry, Text text, System.Drawing.RectangleF currentRect, Dalrivex.GraphicsMill.AdvancedDrawing.CopyfittingMode copyfittingMode, float dpi, int recursionLevel = 0)
        {
            var blackBox = text.GetBlackBox(fontRegistry, dpi, dpi);
            // A non-empty black box means text was laid out; otherwise the frame keeps growing,
            // pass by pass, up to 20 passes.
            if (!blackBox.IsEmpty || recursionLevel >= 20)
                return currentRect;
                        
            // The growth is 10% of the smaller side, truncated, bumped to an even number, and at
            // least the pixel size of 2 points. A 100x40 frame gets 4; a 15x15 frame gets 1,
            // raised to 2 before the floor applies.
            int increase = (int)(Math.Min(currentRect.Width, currentRect.Height) * 0.1f);
            if (increase % 2 == 1)
                increase++;
            increase = Math.Max(increase, System.Convert.ToInt32(Model.Math.Utils.ConvertPointsToPixelsFloat(dpi, 2)));
            var incrementedRect = new System.Drawing.RectangleF(currentRect.X, currentRect.Y, currentRect.Width + increase, currentRect.Height + increase);
            // Keeps the frame anchored to the alignment: Center widens equally on both sides,
            // Right widens leftward, and the rest widen rightward; height always grows downward.
            if (text.ParagraphStyle.Alignment == Dalrivex.GraphicsMill.AdvancedDrawing.TextAlignment.Center)
                incrementedRect.X -= increase / 2f;
            else if (text.ParagraphStyle.Alignment == Dalrivex.GraphicsMill.AdvancedDrawing.TextAlignment.Right)
                incrementedRect.X -= increase;

            text.Frames[0] = (TextFrame)GetTextFrame(incrementedRect, copyfittingMode, IsVertical);
            // Each pass lays the text out again in the new frame before checking the black box.
            incrementedRect = ExtendRectangle(fontRegistry, text, incrementedRect, copyfittingMode, dpi, recursionLevel += 1);
            return incrementedRect;
        }

        private void ApplyVerticalAlignment(Text boundedText, System.Drawing.RectangleF textRect, System.Drawing.RectangleF currentRect, Dalrivex.GraphicsMill.AdvancedDrawing.CopyfittingMode copyfittingMode, FontRegistry fontRegistry, float dpi)
        {
            // Top needs no shift, since the frame already starts at the box top.
            if (VerticalAlignment == TextVerticalAlignment.Top)
                return;

            var expectedHeight = textRect.Height;
            var textBlackBox = boundedText.GetBlackBox(fontRegistry, dpi, dpi);
            // actualHeight runs from the requested top to the lowest ink of the laid-out text.
            var actualHeight = textBlackBox.Bottom - textRect.Top;
            var renderingMargin = RenderingMargin;

            var offset = 0f;
            switch (VerticalAlignment)
            {
                case TextVerticalAlignment.Center:
                    // Box height 100 with ink ending 40 below the top: Center gives (100-40)/2-1 =
                    // 29, and Bottom gives 100-40-1 = 59.
                    offset = (expectedHeight - actualHeight) / 2 - renderingMargin; break;
                case TextVerticalAlignment.Bottom:
                    offset = expectedHeight - actualHeight - renderingMargin; break;
            }

            // If there is no room left, because the text fills or overflows the box, the layout
            // stays top-anchored.
            if (offset <= 0f)
                return;
            // The frame is in unscaled units because CreateAdvancedText divided it by the scale,
            // so the offset is divided too: 30 at VerticalScale 2 becomes 15.
            if (!Model.Math.Utils.EqualsOfFloatNumbers(1, VerticalScale))
                offset *= 1 / VerticalScale;
            // The top moves down by the offset and the height shrinks by the same amount, so the
            // frame bottom stays where it was.
            currentRect.Y += offset;
            currentRect.Height -= offset;
            boundedText.Frames[0] = (TextFrame)GetTextFrame(currentRect, copyfittingMode, IsVertical);
        }

        #endregion

        /// <summary>
        /// Turns the wrapping rectangles older items stored into one wrapping path: a closed
        /// figure per rectangle, turned by its angle about its centre. No rectangle gives null.
        /// </summary>
        public static class WrappingPathConverter
        {
            public static Path RectanglesToWrappingPath(IEnumerable<RotatedRectangleF> rectangles)
            {
                Path path = null;
                // A null collection counts as empty, and null or empty rectangles add nothing.
                foreach (var rectangle in rectangles ?? new RotatedRectangleF[0])
                {
                    if (rectangle == null || rectangle.IsEmpty)
                        continue;

                    var r = rectangle.ToRectangleF();
                    var corners = new[]
                    {
                        new Model.Math.PointF(r.Left, r.Top), new Model.Math.PointF(r.Right, r.Top),
                        new Model.Math.PointF(r.Right, r.Bottom), new Model.Math.PointF(r.Left, r.Bottom)
                    };
                    foreach (var corner in corners)
                        corner.RotateAt(rectangle.Angle, rectangle.Center);

                    path = path ?? new Path();
                    path.MoveTo(corners[0].X, corners[0].Y);
                    for (var i = 1; i < corners.Length; i++)
                        path.LineTo(corners[i].X, corners[i].Y);
                    path.Close();
                }

                return path;
            }
        }
    }
}
