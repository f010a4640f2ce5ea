/*
 * Handles a rectangle shape whose Path is built from a source rectangle. Every constructor reduces
 * to left, top, width and height, builds the path and then its control points. When the item
 * includes its border, Bounds and the drawing path are enlarged by the border width.
 * ChangeControlPoints rebuilds the path after moving chosen edges of the control bounds.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Services;
using Dalrivex.DesignAtoms.Model.Math;
using Dalrivex.DesignAtoms.ColorManagement;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.DesignAtoms.Services.Logger;
using Matrix = System.Drawing.Drawing2D.Matrix;

#pragma warning disable 1591

namespace Dalrivex.DesignAtoms.Canvas.ItemHandlers
{
	public class RectangleItemHandler : ShapeItemHandler
	{
		public RectangleItemHandler(IConfiguration configuration, IFileCache fileCache, IColorManagement colorManagement, ILogger ccLogger, IGmColorConverter gmColorConverter, RectangleF rectangle, RectangleItem item)
			: this(configuration, fileCache, colorManagement, ccLogger, gmColorConverter, rectangle.Left, rectangle.Top, rectangle.Width, rectangle.Height, item)
		{
		}

		public RectangleItemHandler(IConfiguration configuration, IFileCache fileCache, IColorManagement colorManagement, ILogger ccLogger, IGmColorConverter gmColorConverter, RectangleItem item)
			: this(configuration, fileCache, colorManagement, ccLogger, gmColorConverter, item.SourceRectangle, item)
		{
		}

		public RectangleItemHandler(IConfiguration configuration, IFileCache fileCache, IColorManagement colorManagement, ILogger ccLogger, IGmColorConverter gmColorConverter, float left, float top, float width, float height, RectangleItem item)
			: base(configuration, fileCache, colorManagement, ccLogger, gmColorConverter, item)
		{
			this.Path = Path.CreateRectanglePath(left, top, width, height);
			this.UpdateControlPoints();
		}

		public new RectangleItem Item
		{
			get { return base.Item as RectangleItem; }
		}

		public override RectangleF Bounds
		{
			get
			{
				// Bounds grow by half the border width on every side. Bounds of (10, 10, 100, 50)
				// with border 4 become (8, 8, 104, 54).
				if (!Item.IncludeBorder || Model.Math.Utils.EqualsOfFloatNumbers(BorderWidth, 0))
					return base.Bounds;

				//Set border bounds
				RectangleF result = base.Bounds;

				result.X -= BorderWidth / 2;
				result.Y -= BorderWidth / 2;
				result.Width += BorderWidth;
				result.Height += BorderWidth;

				return result;
			}
		}

		internal void ChangeControlPoints(float? x1 = null, float? y1 = null, float? x2 = null, float? y2 = null)
		{
			var cb = this.ControlBounds;

			// x1 is applied before x2, so the width is measured from the new left edge. With x1 5
			// and x2 25 the width is 20. x2 and y2 are absolute right and bottom coordinates, not
			// sizes.
			if (x1 != null)
				cb.X = (float)x1;

			if (y1 != null)
				cb.Y = (float)y1;

			if (x2 != null)
				cb.Width = (float)x2 - cb.X;

			if (y2 != null)
				cb.Height = (float)y2 - cb.Y;

			this.Path = Path.CreateRectanglePath(cb);
		}

		protected internal override Dalrivex.GraphicsMill.AdvancedDrawing.Path GetDrawingPath(float dpi = 72)
		{
			if (!Item.IncludeBorder)
				return base.GetDrawingPath(dpi);

			RotatedRectangleF tempBounds = this.Rectangle;

			// A fixed border keeps its pixel width at any DPI. Border 4 at 144 DPI becomes 2
			// points here, and the later scale by 2 makes it 4 pixels again.
			float borderWidth = this.FixedBorderWidth && Model.Math.Utils.EqualsOfFloatNumbers(dpi, 72) == false ? this.BorderWidth * 72f / dpi : this.BorderWidth;

			tempBounds.Width += borderWidth;
			tempBounds.Height += borderWidth;

			var result = tempBounds.GetPath();

			// The path is built in points, so any other DPI is scaled by dpi/72.
			if (!Model.Math.Utils.EqualsOfFloatNumbers(dpi, 72))
				using (var transform = new Matrix())
				{
					var scale = dpi / 72f;
					transform.Scale(scale, scale, MatrixOrder.Append);

					result.ApplyTransform(transform);
				}

			return result;
		}
	}
}
