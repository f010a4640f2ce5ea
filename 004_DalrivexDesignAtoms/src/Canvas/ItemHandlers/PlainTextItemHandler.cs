/*
 * Lays out a single run of text anchored at a baseline point. Path and ControlPoints are cached
 * and rebuilt by UpdateSize only while ValidRect is false. Any baseline, orientation or transform
 * change resets that flag. UpdateSize measures the text at the canvas's zoomed DPI and scales the
 * result back to 72-unit points. ApplyTransform folds pending scale and translation into the
 * baseline and text size, and CreateAdvancedText places the rendered text at the baseline
 * converted to pixels.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;

using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Model.Math;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.DesignAtoms.Convert;
using Dalrivex.DesignAtoms.ColorManagement;
using Dalrivex.DesignAtoms.Services;
using Dalrivex.DesignAtoms.Services.Logger;

using Graphics = Dalrivex.GraphicsMill.AdvancedDrawing.Graphics;
using Path = Dalrivex.DesignAtoms.Model.Math.Path;
using PointF = Dalrivex.DesignAtoms.Model.Math.PointF;

#pragma warning disable 1591

namespace Dalrivex.DesignAtoms.Canvas.ItemHandlers
{
	public class PlainTextItemHandler : BaseTextItemHandler
	{
		public PlainTextItemHandler(IConfiguration configuration, IFileCache fileCache, IColorManagement colorManagement, ILogger ccLogger, IFontService fontService, IUnsupportedGlyphService unsupportedGlyphService, IGmColorConverter gmColorConverter, IColorPreviewService colorPreviewService, PlainTextItem item) 
			: base(configuration, fileCache, colorManagement, ccLogger, fontService, unsupportedGlyphService, gmColorConverter, colorPreviewService, item)
		{
			this.TextMode = TextMode.Plain;
		}

		public new PlainTextItem Item
		{
			get { return base.Item as PlainTextItem; }
		}

		protected override void ItemOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
		{
			base.ItemOnPropertyChanged(sender, propertyChangedEventArgs);
			// A moved baseline shifts the whole text, so the cached outline must be rebuilt on the
			// next UpdateSize.
			if (propertyChangedEventArgs.PropertyName == "BaselineLocation")
				ValidRect = false;
		}

		public System.Drawing.PointF BaselineLocation
		{
			get { return this.Item.BaselineLocation; }
			set
			{
				// The item is written only when the new point differs under EqualsOfPointF.
				if (Model.Math.Utils.EqualsOfPointF(this.BaselineLocation, value))
					return;

				this.Item.BaselineLocation = value;
			}
		}

		public bool IsVertical
		{
			get { return this.Item.IsVertical; }
			set
			{
				// This reads the old orientation before it is assigned, so the cache stays valid
				// only if nothing changes. It can clear ValidRect but never set it.
				ValidRect &= IsVertical == value;
				this.Item.IsVertical = value;
			}
		}

		public RectangleF SourceRectangle
		{
			get
			{
				// Measures at 72 DPI, so the result is in points, then rotates the measured box by
				// Angle about the text's drawing centre.
				var r = new RotatedRectangleF(this.MeasureText(72, false), 0);
				r.RotateAt(this.Angle, new PointF(this.GetDrawingRotationCenter()));
				return r.ToRectangleF();
			}
		}

		public override void UpdateSize()
		{
			if (ValidRect || PreventUpdate)
				return;

            // Pending scale or translation is moved into the baseline and text size first, so the
            // measurement below reflects it.
            if (Transform.HasScale || Transform.HasTranslate)
                this.ApplyTransform(Transform);

			// At zoom 1.5 this gives 144 DPI. Without a canvas it uses 72, so the later 72/dpi
			// rescale is skipped.
			var dpi = (this.Canvas != null ? 96 * this.Canvas.Zoom : 72);
			PointF rotationCenter = this.GetDrawingRotationCenter(dpi);

			var r = new RotatedRectangleF(this.MeasureText(dpi, true), 0);
			// Empty text has no box to rotate, so it collapses to a point at the baseline-derived
			// centre instead of the origin.
			if (r.IsEmpty)
				r.Center = rotationCenter;
			else
				r.RotateAt(this.Angle, rotationCenter);

			// This converts pixels back to points. At 144 DPI every coordinate is multiplied by
			// 0.5.
			if (!Model.Math.Utils.EqualsOfFloatNumbers(72, dpi))
				r.Scale(72f / dpi, 72f / dpi);
			Path = Path.CreateRectanglePath(r.ToRectangleF());

			RectangleF b = this.Path.CalculateBounds();
			ControlPoints = new[] { new PointF(b.Left, b.Top), new PointF(b.Right, b.Bottom) };

			ValidRect = true;
		}

		protected internal override void ApplyTransform(Transform transform)
		{
			// Rotation is not folded in: only scale and translation on a copy with Angle zero are
			// applied.
			Transform t = transform.Clone();
			t.Angle = 0;
			if (!t.IsEmpty)
			{
				PointF centerT = this.GetDrawingRotationCenter();
				PointF point1 = new PointF(this.BaselineLocation);
				point1.Transform(t, centerT);
				this.BaselineLocation = point1.ToPointF();

				if (t.HasScale)
				{
					// The smaller absolute factor keeps the text uniformly scaled. With ScaleX 2
					// and ScaleY -0.5, the text is scaled by 0.5.
					float scale = (float)Math.Min(Math.Abs(t.ScaleY), Math.Abs(t.ScaleX));
					this.ScaleItem(scale);
				}

				this.UpdateMask(t, centerT);
				// Clearing the transform stops the same scale or translation from being applied
				// again on the next UpdateSize.
				transform.Clear(true);
			}
		}

		protected internal override PointF GetDrawingRotationCenter(float dpi = 72)
		{
			RotatedRectangleF r = new RotatedRectangleF(this.MeasureText(dpi, true), 0);
			if (r.IsEmpty)
			{
				// For empty text the baseline is used, scaled from points to the requested DPI. A
				// baseline of (10, 20) at 144 DPI gives (20, 40).
				double scale = dpi / 72.0f;
				return new PointF(this.BaselineLocation).Scale((float)scale, (float)scale);
			}

			return r.Center;
		}

		protected override Text CreateAdvancedText(string text, Graphics graphics, bool isVector, FontRegistry fontRegistry)
		{
			var resultFont = this.CreateGmFont(graphics, fontRegistry, isVector, ref text);
			var dpi = graphics.DpiX;
			var pivot = this.GetDrawingBaselineLocation(dpi);

			PlainText result = new PlainText(text, resultFont)
			{
				Alignment = GetBasicTextAlignment(JustificationConverter.FromModelToGm(this.Alignment)),
				Underline = Underline,
				CharStyle =
				{
					FauxBold = this.Item.Font.FauxBold,
					FauxItalic = this.Item.Font.FauxItalic,
					Tracking = (double)Tracking,
					Leading = (double)GetAdvancedTextLeading(),
					AllCaps = this.Item.Font.AllCaps
				},
				Vertical = IsVertical
			};

			if (!Model.Math.Utils.EqualsOfFloatNumbers(1, HorizontalScale) || !Model.Math.Utils.EqualsOfFloatNumbers(1, VerticalScale))
			{
				// The pivot is divided by the scale because the text's transform multiplies it
				// back. With HorizontalScale 2, x 100 becomes 50 and renders at 100.
				pivot.Scale(1 / HorizontalScale, 1 / VerticalScale);
				result.Transform.Scale(HorizontalScale, VerticalScale);
			}

			result.Position = pivot.ToPointF();
			
			return result;
		}

		protected override List<byte> GetBytes()
		{
			var result = base.GetBytes();
			// Appending the orientation makes vertical and horizontal text give different byte
			// sequences.
			result.AddRange(BitConverter.GetBytes(this.IsVertical));

			return result;
		}

		private PointF GetDrawingBaselineLocation(float dpi = 72)
		{
			return Model.Math.Utils.ConvertPointsToPixelsFloat(dpi, new PointF(this.BaselineLocation));
		}
	}
}
