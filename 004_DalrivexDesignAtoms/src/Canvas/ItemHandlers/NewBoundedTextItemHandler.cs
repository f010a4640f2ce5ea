/*
 * Lays out and measures text inside a bounded frame: a rectangle from the item's TextRectangle,
 * the item's bounding paths, or both. GetFrames builds fresh frame paths on each call. GetBounds
 * unions them, GetPath transforms them into one outline, and GetTextWhizzFrames turns them into
 * TextWhizz frames for Render and RenderForMeasure. For the ExpandBox overflow strategy, the
 * rectangle's height grows to the measured black box at 72 dpi. That result is cached in
 * _validatedTextRectangle until any item property changes. Measuring passes disableExpand = true,
 * so its frames come from the item's own TextRectangle rather than from the cached expanded one.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Model.Math;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.DesignAtoms.ColorManagement;
using Dalrivex.DesignAtoms.Services.Logger;
using Dalrivex.DesignAtoms.Services;

using PointF = Dalrivex.DesignAtoms.Model.Math.PointF;

using Item = Dalrivex.DesignAtoms.Model.Items.Item;
using Path = Dalrivex.DesignAtoms.Model.Math.Path;

using Dalrivex.GraphicsMill.AdvancedDrawing;
using Dalrivex.DesignAtoms.ExtensionMethods;

namespace Dalrivex.DesignAtoms.Canvas.ItemHandlers
{
	public class NewBoundedTextItemHandler : NewBaseTextItemHandler
	{
		/// <summary>
		/// AutoSize rectangle, computed on first need and reused by later calls on this handler
		/// until an item property changes.
		/// </summary>
		private RectangleF? _validatedTextRectangle = null;

		/// <summary>
		/// The item is cast to BaseTextItem for the base class, so an IBoundedTextItem that does
		/// not derive from it throws InvalidCastException here.
		/// </summary>
		public NewBoundedTextItemHandler(IConfiguration configuration, IFileCache fileCache, IColorManagement colorManagement, ILogger ccLogger, IFontService fontService, IGmColorConverter gmColorConverter, IBoundedTextItem item) :
			base(configuration, fileCache, colorManagement, ccLogger, fontService, gmColorConverter, (BaseTextItem)item)
		{
		}

		protected override void ItemOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs propertyChangedEventArgs)
		{
			base.ItemOnPropertyChanged(sender, propertyChangedEventArgs);
			// Any property change may alter the text or box size, so the cached expanded rectangle
			// is dropped and the next ExpandBox query measures again.
			_validatedTextRectangle = null;
		}

		#region Properties

		/// <summary>
		/// Null when Item is not a BoundedTextItem; GetFrames and GetTextWhizzFrames branch on
		/// this.
		/// </summary>
		public BoundedTextItem BoundedTextItem => Item as BoundedTextItem;

		public PathBoundedTextItem PathBoundedTextItem => Item as PathBoundedTextItem;

		#endregion

		#region GetBounds

		protected override RectangleF GetBounds()
		{
			RectangleF boundsRectangleF;

			var paths = GetFrames(false).ToArray();
			// The union is seeded with the first frame's bounds; First cannot fail because
			// GetFrames throws rather than return an empty list. Frames use disableExpand = false,
			// so ExpandBox bounds include the grown height.
			boundsRectangleF = paths.Aggregate(paths.First().GetBounds(), (result, next) => RectangleF.Union(result, next.GetBounds()));

			return boundsRectangleF;
		}

		/// <summary>
		/// Returns the item's TextRectangle unchanged unless the strategy is ExpandBox and
		/// expansion is allowed. In that case it measures once and reuses the cached result until
		/// ItemOnPropertyChanged clears it.
		/// </summary>
		private RectangleF GetBoundedTextRectangle(bool disableExpand)
		{
			if (BoundedTextItem.OverflowStrategy != OverflowStrategy.ExpandBox)
			{
				return BoundedTextItem.TextRectangle;
			}
			if (disableExpand)
			{
				return BoundedTextItem.TextRectangle;
			}
			else if (_validatedTextRectangle.HasValue)
			{
				return _validatedTextRectangle.Value;
			}
			else
			{
				_validatedTextRectangle = GetExpandedTextRectangle();
				return _validatedTextRectangle.Value;
			}
		}

		/// <summary>
		/// A BoundedTextItem contributes one rectangle frame and a PathBoundedTextItem contributes
		/// clones of its bounding paths. Callers transform and scale these frames in place, so
		/// cloning keeps the item's own paths unchanged. Throws when Item is neither type.
		/// </summary>
		private IEnumerable<Path> GetFrames(bool disableExpand)
		{
			var framePaths = new List<Path>();
			if (this.BoundedTextItem != null)
			{
				var frame = Path.CreateRectanglePath(GetBoundedTextRectangle(disableExpand));
				framePaths.Add(frame);
			}
			if (this.PathBoundedTextItem != null)
			{
				framePaths.AddRange(PathBoundedTextItem.BoundingPaths.Select(p => (Path) p.Clone()));
			}

			if (framePaths.Count == 0)
			{
				throw new InvalidOperationException("Frames cannot be empty");
			}

			return framePaths;
		}

		protected internal override GraphicsMill.AdvancedDrawing.Path GetPath()
		{
			return GetPath(false);
		}

		private GraphicsMill.AdvancedDrawing.Path GetPath(bool disableExpand)
		{
			// The full transform, including rotation, is applied around ControlCenter, so this
			// outline matches the item as placed on the canvas.
			var transform = this.Item.Transform;
			var center = ControlCenter;

			GraphicsMill.AdvancedDrawing.Path result = new GraphicsMill.AdvancedDrawing.Path();
			var framePaths = GetFrames(disableExpand);
			foreach (var framePath in framePaths)
			{
				framePath.Transform(transform, center);
				// All frames are drawn into one advanced path, so several bounding paths yield a
				// single combined outline.
				result.DrawPath(framePath.ToAdvancedPath());
			}
			
			return result;
		}
		#endregion

		protected override void Render(TextWhizz.TextViewer viewer, float dpi, GraphicsMill.AdvancedDrawing.Graphics graphics, GraphicsMill.Color[] palette)
		{
			string text = GetTextForRendering(false);
			var frames = GetTextWhizzFrames(dpi, false);
			var wrappingPath = GetTextWhizzWrappingPath(dpi);
			viewer.RenderShapeText(text, frames, wrappingPath, graphics, palette);
		}

		private List<TextWhizz.ShapeTextFrame> GetTextWhizzFrames(float dpi, bool disableExpand)
		{
			var item = (IBoundedTextItem) Item;
			// A clone with the angle zeroed gives the frames every part of the transform except
			// rotation. The item's own Transform is not modified.
			var transform = ((Item) Item).Transform.Clone();
			transform.Angle = 0;
			var frameCenter = ControlCenter;

			float previewScale = Item.PreviewScale;
			float scaleFactor = dpi / previewScale;

			var result = new List<TextWhizz.ShapeTextFrame>();
			foreach (var framePath in GetFrames(disableExpand))
			{
				framePath.Transform(transform, frameCenter);
				// The combined factor converts points to pixels at the target dpi, compensating
				// for preview scale. For example, at dpi 144 with PreviewScale 1, scaleFactor is
				// 144 and 144 / 72 = 2, so a 100 pt frame becomes 200 px.
				framePath.Scale(scaleFactor / 72f, scaleFactor / 72f);
				var shapeTextFrame = new TextWhizz.ShapeTextFrame
				{
					Path = framePath.ToGraphicsPath(),
					FirstBaselineOffset = FirstBaselineOffsetToTextWhizz(item.FirstBaselineOffset),
					FirstBaselineMinOffset = item.FirstBaselineMinOffset
				};
				// The BoundedTextItem branch is checked first, so alignment and overflow settings
				// come only from it. The path branch sets orientation alone.
				if (this.BoundedTextItem != null)
				{
					shapeTextFrame.verticalAlignment = VerticalAlignmentToTextWhizz(BoundedTextItem.VerticalAlignment);
					// Crop maps to Clip and ReduceType maps to Scale. Any strategy not listed
					// leaves the frame's fitting and autosize modes at their defaults.
					if (BoundedTextItem.OverflowStrategy == OverflowStrategy.Crop)
					{
						shapeTextFrame.copyFittingMode = TextWhizz.CopyFittingMode.Clip;
					}
					else if (BoundedTextItem.OverflowStrategy == OverflowStrategy.ReduceType)
					{
						shapeTextFrame.copyFittingMode = TextWhizz.CopyFittingMode.Scale;
					}
					else if (BoundedTextItem.OverflowStrategy == OverflowStrategy.ExpandBox)
					{
						// ExpandBox grows the frame vertically, anchored on the side matching the
						// vertical alignment.
						shapeTextFrame.autoSizeMode = TextWhizz.AutoSizeMode.Vertical;
						shapeTextFrame.autoSizeAnchor = VerticalAlignmentToTextWhizzAnchor(BoundedTextItem.VerticalAlignment);
					}

					shapeTextFrame.textOrientation = BoundedTextItem.IsVertical ? TextWhizz.TextOrientation.Vertical : TextWhizz.TextOrientation.Horizontal;
				}
				else if (this.PathBoundedTextItem != null)
				{
					shapeTextFrame.textOrientation = PathBoundedTextItem.IsVertical ? TextWhizz.TextOrientation.Vertical : TextWhizz.TextOrientation.Horizontal;
				}
				result.Add(shapeTextFrame);
			}
			return result;
		}

		/// <summary>
		/// Returns null when the item does not wrap text around a path or its wrapping path is
		/// empty; otherwise returns the pixel-space wrapping path, unrotated and grown by the
		/// margin.
		/// </summary>
		private GraphicsPath GetTextWhizzWrappingPath(float dpi)
		{
			float previewScale = Item.PreviewScale;
			float scaleFactor = dpi / previewScale;

			GraphicsPath result = null;

			var wrappedItem = Item as IWrappedTextItem;
			if (wrappedItem?.WrappingPath != null && !wrappedItem.WrappingPath.IsEmpty)
			{
				// The centre is the item's rectangle converted with the same factor as the path,
				// so the unrotation pivots in matching units.
				var center = Model.Math.Utils.ConvertPointsToPixels(scaleFactor, Rectangle).Center.ToPointF();
				var margin = Model.Math.Utils.ConvertPointsToPixels(dpi, wrappedItem.WrappingMargin);

				Path wrappingPathTransformed = Model.Math.Utils.ConvertPointsToPixels(scaleFactor, wrappedItem.WrappingPath);
				// Tolerance keeps near-zero angles from triggering a needless rotation. The path
				// is turned by -Angle to match the unrotated frames built in GetTextWhizzFrames.
				if (!Model.Math.Utils.EqualsOfFloatNumbers(Angle, 0, Model.Math.Utils.DefaultTolerance))
				{
					wrappingPathTransformed.RotateAt(-Angle, new PointF(center));
				}

				using (var advancedPath = wrappingPathTransformed.ToAdvancedPath())
				{
					// The margin was converted with dpi alone, not with the preview-scaled factor;
					// OffsetContour then grows the contour by that amount.
					advancedPath.OffsetContour((float)margin);
					result = advancedPath.ToGdiPlusGraphicsPath();
				}
			}
			return result;
		}

		private static TextWhizz.VerticalAlignment VerticalAlignmentToTextWhizz(TextVerticalAlignment verticalAlignment)
		{
			switch (verticalAlignment)
			{
				case TextVerticalAlignment.Top:
					return TextWhizz.VerticalAlignment.Top;
				case TextVerticalAlignment.Center:
					return TextWhizz.VerticalAlignment.Middle;
				case TextVerticalAlignment.Bottom:
					return TextWhizz.VerticalAlignment.Bottom;
				default:
					// Values outside the three mapped cases fall back to the TextWhizz enum's
					// default value rather than throwing.
					return default;
			}
		}

		private static TextWhizz.AutoSizeAnchor VerticalAlignmentToTextWhizzAnchor(TextVerticalAlignment verticalAlignment)
		{
			switch (verticalAlignment)
			{
				case TextVerticalAlignment.Top:
					return TextWhizz.AutoSizeAnchor.Top;
				case TextVerticalAlignment.Center:
					return TextWhizz.AutoSizeAnchor.Middle;
				case TextVerticalAlignment.Bottom:
					return TextWhizz.AutoSizeAnchor.Bottom;
				default:
					// Unmapped alignments give the default anchor, as in
					// VerticalAlignmentToTextWhizz.
					return default;
			}
		}

		private static TextWhizz.FirstBaselineOffset FirstBaselineOffsetToTextWhizz(Model.Items.FirstBaselineOffset offset)
		{
			switch (offset)
			{
				case Model.Items.FirstBaselineOffset.AscenderHeight:
					return TextWhizz.FirstBaselineOffset.Ascent;

				case Model.Items.FirstBaselineOffset.LineHeight:
					return TextWhizz.FirstBaselineOffset.LineHeight;

				case Model.Items.FirstBaselineOffset.XHeight:
					return TextWhizz.FirstBaselineOffset.XHeight;

				case Model.Items.FirstBaselineOffset.EmHeightAscent:
					return TextWhizz.FirstBaselineOffset.EmHeightAscent;

				case Model.Items.FirstBaselineOffset.CapHeight:
					return TextWhizz.FirstBaselineOffset.CapHeight;

				case Model.Items.FirstBaselineOffset.Leading:
					return TextWhizz.FirstBaselineOffset.Leading;

				default:
					// Unlike the alignment mappings, an unknown baseline offset fails loudly.
					throw new ArgumentOutOfRangeException(nameof(offset), offset, null);
			}
		}

		protected override RectangleF RenderForMeasure(TextWhizz.TextViewer viewer, GraphicsMill.AdvancedDrawing.Graphics graphics, GraphicsMill.Color[] palette, float dpi)
		{
			// Empty text skips rendering entirely and measures as an empty rectangle.
			if (IsEmpty)
			{
				return RectangleF.Empty;
			}
			float scaleFactor = 72f / dpi;

			string text = GetTextForRendering(false);
			// Measurement uses disableExpand = true, so the frame is the item's own TextRectangle
			// rather than the expanded rectangle that this measurement may itself help produce.
			var frames = GetTextWhizzFrames(dpi, true);
			var wrappingPath = GetTextWhizzWrappingPath(dpi);

			viewer.RenderShapeText(text, frames, wrappingPath, graphics, palette);
			var bounds = viewer.Bounds;

			if (bounds.IsEmpty)
			{
				return RectangleF.Empty;
			}

			// Viewer bounds are in pixels at dpi and are scaled back to points. For example, at
			// dpi 300, 600 px wide becomes 600 × 72 / 300 = 144 pt.
			return new RectangleF(bounds.Left * scaleFactor,
				bounds.Top * scaleFactor,
				bounds.Width * scaleFactor,
				bounds.Height * scaleFactor);
		}

		/// <summary>
		/// Keeps position and width and only ever grows the height. With TextRectangle height 50, a
		/// black box 80 tall gives 80, while one 40 tall leaves 50.
		/// </summary>
		private RectangleF GetExpandedTextRectangle()
		{
			var result = BoundedTextItem.TextRectangle;

			var blackBox = GetBlackBox(72);
			if (blackBox.Height > result.Height)
			{
				result.Height = blackBox.Height;
			}

			return result;
		}
	}
}
