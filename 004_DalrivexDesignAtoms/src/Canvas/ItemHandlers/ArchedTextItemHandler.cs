/*
 * Handles a text item drawn along an arc, adding the item's center and bend to the base text
 * handler. A change to center or bend clears ValidRect, so the next UpdateSize rebuilds Path and
 * ControlPoints from a text measurement made at screen dpi and scaled back to 72-dpi units.
 * ApplyTransform folds pending scale and translation into the item's center, font size and
 * leading, then clears the transform. CreateAdvancedText builds a RoundText placed at the center
 * for rendering, and GetBytes appends center and bend to the base bytes.
 */
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.ColorManagement;
using Dalrivex.DesignAtoms.Convert;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Model.Math;
using Dalrivex.DesignAtoms.Services;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using Dalrivex.GraphicsMill.AdvancedDrawing.Art;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Dalrivex.DesignAtoms.Canvas.ItemHandlers
{
	public class ArchedTextItemHandler : BaseTextItemHandler
    {
        public ArchedTextItemHandler(IConfiguration configuration, IFileCache fileCache, IColorManagement colorManagement, Services.Logger.ILogger ccLogger, IFontService fontService, IUnsupportedGlyphService unsupportedGlyphService, IGmColorConverter gmColorConverter, IColorPreviewService colorPreviewService, ArchedTextItem item) :
            base(configuration, fileCache, colorManagement, ccLogger, fontService, unsupportedGlyphService, gmColorConverter, colorPreviewService, item)
        { }

        public new ArchedTextItem Item => base.Item as ArchedTextItem;

        protected override void ItemOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            base.ItemOnPropertyChanged(sender, propertyChangedEventArgs);

            switch (propertyChangedEventArgs.PropertyName)
            {
                // Both values change the arc's shape or position, so the cached rectangle must be
                // rebuilt.
                case nameof(Item.Center):
                case nameof(Item.Bend):
                    ValidRect = false;
                    break;
            }
        }

        public override void UpdateSize()
        {
            // Exits early while the cached geometry is current or updates are suppressed; only
            // clearing ValidRect forces a rebuild.
            if (ValidRect || PreventUpdate)
                return;

            // Apply graphics transformations
            if (Transform.HasScale || Transform.HasTranslate)
                ApplyTransform(Transform);

            // Get drawing parameters
            var dpi = this.Canvas != null ? 96 * this.Canvas.Zoom : 72f;
            // dpi is 96 times the canvas zoom, or 72 with no canvas; at zoom 1.5 dpi is 144, and a
            // center of (100, 50) scales by 2 to (200, 100).
            var rotationCenter = GetDrawingRotationCenter(dpi);

            // Measure text
            var measurementRectangle = new RotatedRectangleF(MeasureText(dpi, true, null, true), 0);
            // An empty measurement is only moved onto the center; otherwise it is turned by Angle
            // about that center.
            if (measurementRectangle.IsEmpty)
                measurementRectangle.Center = rotationCenter;
            else
                measurementRectangle.RotateAt(Angle, rotationCenter);

            // Measurement is in dpi units; scaling by 72/dpi returns it to 72-dpi units, so at 144
            // dpi every coordinate is halved.
            if (!Model.Math.Utils.EqualsOfFloatNumbers(72, dpi, Model.Math.Utils.DefaultTolerance))
                measurementRectangle.Scale(72 / dpi, 72 / dpi);

            Path = Model.Math.Path.CreateRectanglePath(measurementRectangle.ToRectangleF());
            var bounds = Path.CalculateBounds();
            // The two control points are the top-left and bottom-right corners of the path's
            // bounds.
            ControlPoints = new PointF[]
            {
                new PointF(bounds.Left, bounds.Top), // Top left
                new PointF(bounds.Right, bounds.Bottom), // Bottom right
            };
            // The geometry stays cached until a property change or other code clears ValidRect.
            ValidRect = true;
        }

        protected internal override void ApplyTransform(Model.Math.Transform transform)
        {
            // Works on a clone with Angle set to zero, so the caller's transform is left as it is
            // until the Clear at the end.
            var definedTransform = transform.Clone();
            // rotation is stored in an Item so we may not apply rotation here
            definedTransform.Angle = 0;
            // A transform with nothing left once rotation is removed changes nothing, and the
            // method returns without clearing it.
            if (definedTransform.IsEmpty)
                return;

            var rotationCenter = GetDrawingRotationCenter();

            // Apply transform to center
            var center = new PointF(Item.Center);
            // At 72 dpi the pivot equals the center itself, so a translation moves it, while a
            // scale about that pivot leaves it in place.
            center.Transform(definedTransform, rotationCenter);
            Item.Center = center;

            if (definedTransform.HasScale)
            {
                // Takes the smaller absolute scale so the text stays proportional: scales of 2 on
                // X and 0.5 on Y give 0.5, and mirrored scales count by magnitude.
                var relativeScale = System.Math.Min(System.Math.Abs(definedTransform.ScaleY), System.Math.Abs(definedTransform.ScaleX));

                // Scale fonts
                var fontSize = System.Convert.ToSingle(System.Math.Round(Font.Size * relativeScale, 1));
                // Size and leading are rounded to one decimal, so size 12 at scale 1.25 becomes
                // 15.0.
                var leading = System.Convert.ToSingle(System.Math.Round(Leading * relativeScale, 1));

                // Check font parameters with canvas
                if (Canvas != null)
                {
                    // Clamps to the canvas limits when they are set.
                    if (Canvas.MinFontSize.HasValue)
                        fontSize = System.Math.Max(fontSize, Canvas.MinFontSize.Value);
                    if (Canvas.MaxFontSize.HasValue)
                        fontSize = System.Math.Min(fontSize, Canvas.MaxFontSize.Value);
                    // A leading of zero stays zero, so the leading limits apply only to non-zero
                    // values.
                    if (Canvas.MinLeading.HasValue && !Model.Math.Utils.EqualsOfFloatNumbers(leading, 0, Model.Math.Utils.DefaultTolerance))
                        leading = System.Math.Max(leading, Canvas.MinLeading.Value);
                    if (Canvas.MaxLeading.HasValue && !Model.Math.Utils.EqualsOfFloatNumbers(leading, 0, Model.Math.Utils.DefaultTolerance))
                        leading = System.Math.Min(leading, Canvas.MaxLeading.Value);
                }

                Item.Font.Size = fontSize;
                Item.Leading = leading;
            }
            // The mask gets the same angle-free transform and pivot as the center.
            UpdateMask(definedTransform, rotationCenter);
            // Clearing the transform after folding it into the item keeps it from being applied a
            // second time.
            transform.Clear(true);
        }

        protected internal override PointF GetDrawingRotationCenter(float dpi = 72)
        {
            // Converts the 72-dpi center to the given dpi; at 96 dpi the factor is 4/3.
            var scale = dpi / 72f;

            // Get rotation center
            var rotationCenter = new PointF(Item.Center);
            rotationCenter.Scale(scale, scale);

            return rotationCenter;
        }

        protected override List<byte> GetBytes()
        {
            // Center X, Y and bend go after the base bytes, so a change to any of them changes the
            // result.
            var result = base.GetBytes();
            result.AddRange(BitConverter.GetBytes(Item.Center.X));
            result.AddRange(BitConverter.GetBytes(Item.Center.Y));
            result.AddRange(BitConverter.GetBytes(Item.Bend));
            return result;
        }

		/// <summary>
		/// Builds a RoundText bent by Item.Bend, with styles taken from the handler and item, and
		/// centered at the item center converted to the graphics' horizontal dpi.
		/// </summary>
		protected override Text CreateAdvancedText(string text, Graphics graphics, bool isVector, FontRegistry fontRegistry)
		{
			var font = CreateGmFont(graphics, fontRegistry, isVector, ref text);
			var dpi = graphics.DpiX;
			var rotationCenter = GetDrawingRotationCenter(dpi);

			var roundText = new RoundText(text, font)
			{
				ParagraphStyle =
				{
					Alignment = GetBasicTextAlignment(JustificationConverter.FromModelToGm(this.Alignment))
				},
				CharStyle =
				{
					FauxBold = Item.Font.FauxBold,
					FauxItalic = Item.Font.FauxItalic,
					Tracking = Tracking,
					Leading = GetAdvancedTextLeading(),
					AllCaps = Item.Font.AllCaps,
				},

				Bend = Item.Bend,
			};


			// The text's own transform applies the scaling, so the center is first divided by the
			// same factors to end up in place: a center x of 300 with HorizontalScale 2 is set to
			// 150.
			if (!Model.Math.Utils.EqualsOfFloatNumbers(1, HorizontalScale, Model.Math.Utils.DefaultTolerance)
				|| !Model.Math.Utils.EqualsOfFloatNumbers(1, VerticalScale, Model.Math.Utils.DefaultTolerance))
			{
				rotationCenter.Scale(1f / HorizontalScale, 1f / VerticalScale);
				roundText.Transform.Scale(HorizontalScale, VerticalScale);
			}

			((ArtText)roundText).Center = rotationCenter.ToPointF();
			return roundText;
		}


	}
}
