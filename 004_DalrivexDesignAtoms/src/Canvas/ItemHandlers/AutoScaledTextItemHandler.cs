/*
 * Draws a text item whose text is stretched to fill a stored text rectangle, and keeps the item's
 * outline in step with it. UpdateSize folds any pending scale or translation into TextRectangle
 * through ApplyTransform, then measures the text at a zoom-dependent DPI. It rebuilds Path and
 * ControlPoints in 72-DPI points and sets ValidRect, so the work is skipped until a change to
 * TextRectangle or IsVertical clears that flag again. CreateAdvancedText measures the text's black
 * box and then scales and translates the text so that box fills the drawing rectangle, shifted for
 * alignment. GetBytes adds the rectangle size and orientation to the base byte list.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.ColorManagement;
using Dalrivex.DesignAtoms.Convert;
using static Dalrivex.DesignAtoms.ExtensionMethods.PathExtensionMethods;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Model.Math;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using Path = Dalrivex.DesignAtoms.Model.Math.Path;
using RectangleF = System.Drawing.RectangleF;
using TextAlignment = Dalrivex.DesignAtoms.Model.Items.TextAlignment;
using Dalrivex.DesignAtoms.Services;
using Dalrivex.DesignAtoms.Services.Logger;

namespace Dalrivex.DesignAtoms.Canvas.ItemHandlers
{
    public class AutoScaledTextItemHandler : BaseTextItemHandler
    {
        public AutoScaledTextItemHandler(IConfiguration configuration, IFileCache fileCache, IColorManagement colorManagement,
                                     ILogger logger, IFontService fontService, IUnsupportedGlyphService unsupportedGlyphService,
                                     IGmColorConverter gmColorConverter, IColorPreviewService colorPreviewService, AutoScaledTextItem item) : base(configuration,fileCache,colorManagement, logger, fontService, unsupportedGlyphService, gmColorConverter, colorPreviewService,item)
        {
            TextMode = TextMode.AutoScaled;
        }

        public new AutoScaledTextItem Item
        {
            // Returns null when the base item is not an AutoScaledTextItem, and then every member
            // below that reads Item.something throws.
            get { return base.Item as AutoScaledTextItem; }
        }

        protected override void ItemOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            base.ItemOnPropertyChanged(sender, propertyChangedEventArgs);

            // Both properties change the measured geometry, so clearing ValidRect makes the next
            // UpdateSize rebuild Path and ControlPoints.
            switch (propertyChangedEventArgs.PropertyName)
            {
                case "TextRectangle":
                case "IsVertical":
                   ValidRect = false;
                   break;
            }
        }
        public System.Drawing.RectangleF TextRectangle
        {
            get { return Item.TextRectangle; }
            set
            {
                // The setter writes straight to the item, so ValidRect is cleared only if the item
                // raises the change that ItemOnPropertyChanged handles.
                Item.TextRectangle = value;
            }
        }

        public bool IsVertical
        {
            get { return Item.IsVertical; }
            set { Item.IsVertical = value; }
        }

        public override void UpdateSize()
        {
            // ValidRect means Path is already current; PreventUpdate stops re-entry while the
            // setters below run.
            if (ValidRect || PreventUpdate)
            {
                return;
            }

            // Pending scale or translation is baked into TextRectangle and the transform is then
            // cleared, so it is not applied a second time; the flag is reset in finally even if
            // this throws.
            if (Transform.HasScale || Transform.HasTranslate)
            {
                try
                {
                    _handlingTransformChanged = true;
                    ApplyTransform(Transform);
                    Transform.Clear(true);
                }
                finally
                {
                    _handlingTransformChanged = false;
                }
            }
            PreventUpdate = true;
            try
            {

            // With a canvas at zoom 2 this gives 192; without a canvas 72 is used, which is
            // already points, so the rescale further down is skipped.
            float dpi = Canvas != null ? 96 * Canvas.Zoom : 72;

            var center = GetDrawingRotationCenter(dpi);
            var rectangle = new Model.Math.RotatedRectangleF(MeasureText(dpi), 0);

            // Empty text gives a zero-size rectangle, which is placed at the rotation center
            // instead of being rotated around it.
            if (rectangle.IsEmpty)
            {
                rectangle.Center = center;
            }
            else
            {
                rectangle.RotateAt(Angle, center);
            }

            if (!Model.Math.Utils.EqualsOfFloatNumbers(72, dpi))
            {
                // Converts back to points: at 192 DPI the factor is 72/192 = 0.375.
                rectangle.Scale(72/dpi, 72/dpi);
            }

            Path = Path.CreateRectanglePath(rectangle.ToRectangleF());
            var bounds = Path.CalculateBounds();

            // The control points are the top-left and bottom-right corners of the path bounds.
            ControlPoints = new[] {new Model.Math.PointF(bounds.Left, bounds.Top), new Model.Math.PointF(bounds.Right, bounds.Bottom)};
            
			// Set only after every step succeeded; on an exception ValidRect stays false and the
			// finally block still resets PreventUpdate.
			ValidRect = true;
            }
            finally
            {
                PreventUpdate = false;
            }
        }

        protected internal override void ApplyTransform(Model.Math.Transform transform)
        {
            var newTransform = transform.Clone();
            // The caller's transform keeps its angle, and rotation is not baked in, because the
            // drawing rectangle is rotated by Angle on each use.
            newTransform.Angle = 0;

            if (!newTransform.IsEmpty)
            {
                // The center comes from the rectangle as it is before the transform changes it.
                var center = GetDrawingRotationCenter();
                
                var rRect = new RotatedRectangleF(TextRectangle, 0);
                rRect.Transform(newTransform, center);
                TextRectangle = rRect.ToRectangleF();

                UpdateMask(newTransform);

                // The caller's transform is cleared only when a non-rotation part was actually
                // applied.
                transform.Clear(true);
            }
        }

        protected internal override PointF GetDrawingRotationCenter(float dpi = 72)
        {
            return GetDrawingTextRectangle(dpi).Center;
        }

        protected override Text CreateAdvancedText(string text, Graphics graphics, bool isVector, FontRegistry fontRegistry)
        {
            var font = CreateGmFont(graphics, fontRegistry, isVector, ref text);

            var advancedText = new PlainText(text, font)
            {
                Alignment = GetBasicTextAlignment(JustificationConverter.FromModelToGm(Alignment)),
                Underline = Underline,
                CharStyle =
                {
                    FauxBold = Item.Font.FauxBold,
                    FauxItalic = Item.Font.FauxItalic,
                    Tracking = Tracking,
                    Leading = GetAdvancedTextLeading(),
                    AllCaps = Item.Font.AllCaps
                },
                Vertical = IsVertical
            };

            RectangleF textRectangle = GetDrawingTextRectangle(graphics.DpiX).ToRectangleF();

            var textBounds = advancedText.GetBlackBox(fontRegistry, graphics.DpiX, graphics.DpiY);
            // Example: a 200-wide rectangle and a 100-wide black box give scaleX 2; a zero-size
            // box gives 1 so there is no division by zero.
            var scaleX = !Model.Math.Utils.EqualsOfFloatNumbers(textBounds.Width, 0) ? textRectangle.Width/textBounds.Width : 1;
            var scaleY = !Model.Math.Utils.EqualsOfFloatNumbers(textBounds.Height, 0) ? textRectangle.Height/textBounds.Height : 1;

            float alignmentOffset = 0;
            if (Alignment != TextAlignment.Left)
            {
                // Computed from the unscaled box size. A 200-wide rectangle with a 150-wide box
                // gives 50 for Right and 25 for Center.
                alignmentOffset = !IsVertical
                                      ? textRectangle.Width - textBounds.Width
                                      : textRectangle.Height - textBounds.Height;

                if (Alignment == TextAlignment.Center)
                {
                    alignmentOffset /= 2;
                }
            }

            if (!IsVertical)
            {
                // Moves the scaled box origin onto the rectangle origin and then adds the
                // alignment shift along X.
                float tx = textRectangle.X - textBounds.X*scaleX + alignmentOffset;
                float ty = textRectangle.Y - textBounds.Y*scaleY;

                advancedText.Transform.Translate(tx, ty);
            }
            else
            {
                // In vertical text the leftover space is taken along the height, and Y is offset
                // by the scaled box top.
                advancedText.Transform.Translate(textRectangle.X - textBounds.X*scaleX,
                    textRectangle.Y - textBounds.Y*scaleY + alignmentOffset);
            }

            // The scale is added only when one of the axes differs from 1.
            if (!Model.Math.Utils.EqualsOfFloatNumbers(1, scaleX) || !Model.Math.Utils.EqualsOfFloatNumbers(1, scaleY))
            {
                advancedText.Transform.Scale(scaleX, scaleY);
            }

            return advancedText;
        }

        protected internal override System.Drawing.RectangleF MeasureText(float dpi = 72, bool includeMargins = true, Func<string, Graphics, bool, FontRegistry, Text> createAdvancedText = null, bool withShadowAndStroke = true)
        {
            // The base measures without margins; the margin is passed separately to the
            // rectangle-based measurement.
            var resultRect = base.MeasureText(dpi, false, createAdvancedText, withShadowAndStroke);
            var drawingRect = GetDrawingTextRectangle(dpi).ToRectangleF();

            var marginOffset = includeMargins ? RenderingMargin : 0;

            return TextUtils.MeasureTextWithRectangle(resultRect, drawingRect, marginOffset);
        }

        protected override List<Byte> GetBytes()
        {
            var bytes = base.GetBytes();
            // Only the rectangle size and orientation are added, not its position.
            bytes.AddRange(BitConverter.GetBytes(TextRectangle.Width));
            bytes.AddRange(BitConverter.GetBytes(TextRectangle.Height));
            bytes.AddRange(BitConverter.GetBytes(IsVertical));
            return bytes;
        }

        private RotatedRectangleF GetDrawingTextRectangle(float dpi = 72)
        {
            // Rotated by Angle, then converted from points to pixels at the given DPI.
            var rRect = new RotatedRectangleF(TextRectangle, (float)Angle);

            rRect = Model.Math.Utils.ConvertPointsToPixels(dpi, rRect);

            return rRect;
        }
 
    }
}
