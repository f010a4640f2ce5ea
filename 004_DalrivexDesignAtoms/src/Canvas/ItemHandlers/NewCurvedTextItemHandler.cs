/*
 * Lays out text along the item's curved TextPath. Measuring and rendering each clone that path,
 * wrap it in PathTextSettings through CreatePathTextSettings and call RenderPathText.
 * RenderForMeasure divides the path by the preview scale and multiplies the bounds back. Render
 * applies the unrotated transform around GetDrawingRotationCenter and scales to the target dpi.
 * Bounds are the black box at 72 dpi, and the rotation centre is derived from them.
 */
using System;
using System.Drawing;

using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Model.Math;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.DesignAtoms.ColorManagement;
using Dalrivex.DesignAtoms.Services.Logger;
using Dalrivex.DesignAtoms.Services;
using PointF = Dalrivex.DesignAtoms.Model.Math.PointF;
using Path = Dalrivex.DesignAtoms.Model.Math.Path;
using Dalrivex.DesignAtoms.ExtensionMethods;

using Dalrivex.GraphicsMill.AdvancedDrawing;

namespace Dalrivex.DesignAtoms.Canvas.ItemHandlers
{
	public class NewCurvedTextItemHandler : NewBaseTextItemHandler
	{
		public NewCurvedTextItemHandler(IConfiguration configuration, IFileCache fileCache, IColorManagement colorManagement, ILogger ccLogger, IFontService fontService, IGmColorConverter gmColorConverter, CurvedTextItem item) :
			base(configuration, fileCache, colorManagement, ccLogger, fontService, gmColorConverter, item)
		{
		}

		/// <summary>
		/// Hides the base Item with a typed view; null when the base item is not a CurvedTextItem.
		/// </summary>
		public new CurvedTextItem Item => base.Item as CurvedTextItem;

		protected override System.Drawing.RectangleF GetBounds()
		{
			return GetBlackBox(72);
		}

		protected override RectangleF RenderForMeasure(TextWhizz.TextViewer viewer, GraphicsMill.AdvancedDrawing.Graphics graphics, GraphicsMill.Color[] palette, float dpi)
		{
			// Cloning keeps in-place scaling from altering the item's TextPath.
			var baselinePath = (Path)Item.TextPath.Clone();
			float scale = Item.PreviewScale;
			baselinePath.Scale(1F / scale, 1F / scale);

			var pathTextSettings = CreatePathTextSettings(baselinePath);

			string text = GetTextForRendering(false);
			viewer.RenderPathText(text, pathTextSettings, graphics, palette);

			var bounds = viewer.Bounds;
			// Empty viewer bounds become a zero-size rectangle at the path's first point, so the
			// result still has a location. Either rectangle is then multiplied by the preview
			// scale.
			var rectangle = new RotatedRectangleF(bounds.IsEmpty ? new RectangleF(Item.TextPath.GetFirstPoint().ToPointF(), SizeF.Empty) : bounds, 0f);
			rectangle.Scale(scale, scale);
			return rectangle.ToRectangleF();
		}

		protected override void Render(TextWhizz.TextViewer viewer, float dpi, GraphicsMill.AdvancedDrawing.Graphics graphics, GraphicsMill.Color[] palette)
		{
			var baselinePath = (Path)Item.TextPath.Clone();
			float itemPreviewScale = Item.PreviewScale;
			// For example, dpi 144 with PreviewScale 2 gives 144 / (72 × 2) = 1, so the path stays
			// at its transformed size.
			float scaleFactor = dpi / (72f * itemPreviewScale);

			var center = GetDrawingRotationCenter();
			var unrotatedTransform = Item.Transform.Clone();
			// Rotation is removed from the transform, so the baseline gets only the other
			// transform parts around the centre.
			unrotatedTransform.Angle = 0;

			baselinePath.Transform(unrotatedTransform, center);
			baselinePath.Scale(scaleFactor, scaleFactor);

			var pathTextSettings = CreatePathTextSettings(baselinePath);
			string text = GetTextForRendering(false, 0);
			viewer.RenderPathText(text, pathTextSettings, graphics, palette);
		}

		private TextWhizz.PathTextSettings CreatePathTextSettings(Path baselinePath)
		{
			var pathTextSettings = new TextWhizz.PathTextSettings
			{
				Baseline = baselinePath.ToGraphicsPath(),
				Start = Item.Start,
				End = Item.End,
			};

			// FitToPath scales the text to fit between Start and End; otherwise the fitting mode
			// stays at its default.
			if (Item.FitToPath)
			{
				pathTextSettings.copyFittingMode = TextWhizz.CopyFittingMode.Scale;
			}

			return pathTextSettings;
		}

		/// <summary>
		/// An empty path centres on the origin. Otherwise the centre of GetBounds is used, falling
		/// back to the path's first point when the bounds are empty. With the default dpi of 72,
		/// the ratio is 1 and no scaling applies.
		/// </summary>
		private PointF GetDrawingRotationCenter(float dpi = 72)
		{
			if (Item.TextPath.IsEmpty)
			{
				return new PointF(0, 0);
			}

			RectangleF boundsPoints = GetBounds();
			if (!boundsPoints.IsEmpty)
			{
				var boundsCenter = boundsPoints.GetCenter();
				var ratio = dpi / 72f;
				return boundsCenter.Scale(ratio, ratio);
			}

			var firstPoint = new PointF(Item.TextPath.GetFirstPoint());
			// The first point is scaled only when dpi differs from 72 beyond tolerance; for
			// example, dpi 144 doubles its coordinates.
			if (!Model.Math.Utils.EqualsOfFloatNumbers(72, dpi, Model.Math.Utils.DefaultTolerance))
			{
				return firstPoint.Scale(dpi / 72, dpi / 72);
			}

			return firstPoint;
		}
	}
}
