/*
 * Lays out text inside one or more bounding paths and keeps those paths as the item's geometry.
 * Scale and translation are baked into the stored paths as soon as they show up on the Transform.
 * Rotation stays as the item's Angle and is applied only when paths are converted for drawing. Any
 * change to a layout-affecting property clears ValidRect, and UpdateSize then rebuilds the outline
 * Path and control points from the paths. CreateAdvancedText turns the paths, converted to pixels,
 * into a GraphicsMill PathBoundedText, and the MeasureText overloads, crop detection and GetBytes
 * all work from those same converted paths.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Linq;
using System.Text;

using Dalrivex.DesignAtoms.Canvas;
using Dalrivex.DesignAtoms.ColorManagement;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.Model.Color;
using Dalrivex.DesignAtoms.Model.Math;
using Dalrivex.DesignAtoms.Services;
using Dalrivex.DesignAtoms.Services.Logger;
using Dalrivex.DesignAtoms.Storage.FileCache;
using GmPath = Dalrivex.GraphicsMill.AdvancedDrawing.Path;
using Path = Dalrivex.DesignAtoms.Model.Math.Path;
using PointF = Dalrivex.DesignAtoms.Model.Math.PointF;
using RectangleF = System.Drawing.RectangleF;
using Graphics = Dalrivex.GraphicsMill.AdvancedDrawing.Graphics;
using Dalrivex.DesignAtoms.GmConverters;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Canvas.ItemHandlers;
using Dalrivex.DesignAtoms.ImageProcessing;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using Dalrivex.DesignAtoms.Exceptions;
using TextAlignment = Dalrivex.GraphicsMill.AdvancedDrawing.TextAlignment;

namespace Dalrivex.DesignAtoms.Canvas.ItemHandlers
{
    /// <summary>
    /// Handler for path-bounded text items; the inherited _handlingTransformChanged flag is shared
    /// between OnTransformChanged and UpdateSize so a transform is never baked into the paths
    /// twice.
    /// </summary>
    public class PathBoundedTextItemHandler : BaseTextItemHandler, IWrappedTextItemHandler
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PathBoundedTextItemHandler"/> class.
        /// </summary>
        /// <param name="item">The item.</param>
        public PathBoundedTextItemHandler(IConfiguration configuration, IFileCache fileCache, IColorManagement colorManagement,
            ILogger logger, IFontService fontService, IUnsupportedGlyphService unsupportedGlyphService, IGmColorConverter gmColorConverter, IColorPreviewService colorPreviewService, PathBoundedTextItem item)
            : base(configuration, fileCache, colorManagement, logger, fontService, unsupportedGlyphService, gmColorConverter, colorPreviewService, item)
        {
            this.TextMode = TextMode.PathBounded;
        }

        /// <summary>
        /// One pixel of margin, added around measured text only when MeasureText is asked to
        /// include margins.
        /// </summary>
        protected internal override Int32 RenderingMargin
        {
            get { return 1; }
        }

        public PathBoundedTextItem Item
        {
            get { return base.Item as PathBoundedTextItem; }
        }

        /// <summary>
        /// Runs the base handling first, then marks the cached rectangle stale for each property
        /// that changes where the paths lie or how text flows in them, so the next UpdateSize
        /// recomputes the outline.
        /// </summary>
        protected override void ItemOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            base.ItemOnPropertyChanged(sender, propertyChangedEventArgs);

            switch (propertyChangedEventArgs.PropertyName)
            {
                case "BoundingPaths":
                case "WrappingRectangles":
                case "WrappingMargin":
                case "ParagraphSettings":
                case "IsVertical":
                    this.ValidRect = false;
                    break;
            }
        }

        /// <summary>
        /// Setting null stores an empty array, so readers such as GetDrawingRotationCenter can
        /// check Length without a null test.
        /// </summary>
        public Path[] BoundingPaths
        {
            get { return Item.BoundingPaths; }
            set
            {
                Item.BoundingPaths = value ?? Array.Empty<Path>();
            }
        }

        public Path WrappingPath
        {
            get { return Item.WrappingPath; }
            set
            {
                Item.WrappingPath = value;
            }
        }

        public float WrappingMargin
        {
            get { return Item.WrappingMargin; }
            set
            {
                Item.WrappingMargin = value;
            }
        }

        public ParagraphSettings ParagraphSettings
        {
            get { return Item.ParagraphSettings; }
            set
            {
                Item.ParagraphSettings = value;
            }
        }

        public bool IsVertical
        {
            get { return Item.IsVertical; }
            set
            {
                Item.IsVertical = value;
            }
        }

        /// <summary>
        /// Bakes every part of the transform except rotation into the bounding paths and the mask,
        /// then clears the given transform.
        /// </summary>
        protected internal override void ApplyTransform(Transform transform)
        {
            // Works on a copy so that zeroing Angle does not alter the caller's transform before
            // it is cleared.
            Transform tClone = transform.Clone();
            // Transform bounding paths with all transformations except rotation.
            tClone.Angle = 0;

            // Get rotation center for item borders instead of text rotation center.
            PointF rotationCenter = GetDrawingRotationCenter();

            // When rotation was the only component, the copy is empty and the paths and mask are
            // left as they are.
            if (!tClone.IsEmpty)
            {
                foreach (Path bp in this.BoundingPaths)
                {
                    // Each path is scaled and moved about the center of all paths' combined
                    // bounds, computed once before any path changes, so the paths keep their
                    // placement relative to each other.
                    bp.Transform(tClone, rotationCenter);
                }

                UpdateMask(tClone, null);
            }

            // Cleared in every case, so the same scale or translation is not applied to the paths
            // again later.
            transform.Clear(true);
        }

        /// <summary>
        /// Bakes a changed Transform into the paths; any nested call made while this runs returns
        /// at once, so baking and clearing cannot recurse.
        /// </summary>
        protected internal override void OnTransformChanged(object sender, EventArgs e)
        {
            if (_handlingTransformChanged)
            {
                return;
            }

            try
            {
                _handlingTransformChanged = true;

                this.ApplyTransform(this.Transform);

                this.Transform.Clear(true);

                // The paths have moved, so the outline and control points must be rebuilt by
                // UpdateSize.
                ValidRect = false;
            }
            finally
            {
                // Reset in finally so an exception in ApplyTransform does not leave later
                // transform changes ignored.
                _handlingTransformChanged = false;
            }
        }

        /// <summary>
        /// Rebuilds the item's outline Path from the bounding paths at 72 dpi when it is stale; a
        /// pending scale or translation is baked in first so the outline matches the paths.
        /// </summary>
        public override void UpdateSize()
        {
            // Nothing to do when the outline is current or an update is already running.
            if (ValidRect || this.PreventUpdate)
            {
                return;
            }

            if (this.Transform.HasScale || this.Transform.HasTranslate)
            {
                try
                {
                    // Set so that OnTransformChanged does not bake the same transform a second
                    // time while this call applies and clears it.
                    _handlingTransformChanged = true;
                    ApplyTransform(this.Transform);
                    this.Transform.Clear(true);
                }
                finally
                {
                    _handlingTransformChanged = false;
                }
            }

            // Blocks re-entry into UpdateSize while Path and the control points are being replaced
            // below.
            this.PreventUpdate = true;
            try
            {

            using (var temp = new GmPath())
            {
                // All bounding paths are drawn into one path, so an item with two separate areas
                // gets a single outline with two contours.
                foreach (var bp in GetDrawingBoundingPaths())
                {
                    temp.DrawPath(bp.ToAdvancedPath());
                }
                
                this.Path = temp.ToModel();
                
                this.UpdateControlPoints();
            }
            // Marked valid only after the outline was built; if an exception occurs it stays stale
            // and is retried on the next call.
            this.ValidRect = true;
            }
            finally
            {
                this.PreventUpdate = false;
            }
        }

        /// <summary>
        /// Returns the center of the combined bounding box of all bounding paths, scaled from
        /// points to dpi; with no paths it returns the origin. Example: paths bounded by
        /// (0,0)-(100,50) and (50,25)-(200,100) give the box (0,0)-(200,100) and center (100,50),
        /// which becomes (200,100) at 144 dpi.
        /// </summary>
        protected internal override PointF GetDrawingRotationCenter(float dpi = 72)
        {
            if (BoundingPaths.Length == 0)
            {
                return new PointF();
            }
            
            var minX = float.MaxValue;
            var minY = minX;

            var maxX = float.MinValue;
            var maxY = maxX;

            foreach (var bp in this.BoundingPaths)
            {
                var rc = bp.CalculateBounds();

                if (minX > rc.Left)
                {
                    minX = rc.Left;
                }

                if (minY > rc.Top)
                {
                    minY = rc.Top;
                }

                if (maxX < rc.Right)
                {
                    maxX = rc.Right;
                }

                if (maxY < rc.Bottom)
                {
                    maxY = rc.Bottom;
                }
            }
            
            var rotationCenter = new PointF((minX + maxX) / 2, (minY + maxY) / 2);

            // At 72 dpi points and pixels coincide, so no scaling is done.
            if (!DesignAtoms.Model.Math.Utils.EqualsOfFloatNumbers(72, (double)dpi))
            {
                rotationCenter.Scale(dpi / 72f, dpi / 72f);
            }

            return rotationCenter;
        }

        /// <summary>
        /// Creation path without a hook on the bounding paths; the crop check in MeasureText calls
        /// the private overload to add one.
        /// </summary>
        protected override Text CreateAdvancedText(string text, Graphics graphics, bool isVector, FontRegistry fontRegistry)
        {
            return CreateAdvancedText(text, graphics, null, isVector, fontRegistry);
        }

        /// <summary>
        /// Builds a GraphicsMill PathBoundedText from the item's text, styles and bounding paths in
        /// pixels at the graphics DPI; modifyBoundingPaths, when given, may edit the path
        /// collection after scaling and before the text is fitted.
        /// </summary>
        private Text CreateAdvancedText(string text, Graphics graphics,
            Action<System.Collections.ObjectModel.Collection<GmPath>> modifyBoundingPaths,
            bool isVector, FontRegistry fontRegistry)
        {
            var font = this.CreateGmFont(graphics, fontRegistry, isVector, ref text);
            float dpi = graphics.DpiX;

            var advancedText = new PathBoundedText(text, font)
            {
                ParagraphStyle =
                {
                    Alignment = Convert.JustificationConverter.FromModelToGm(this.Alignment),
                    FirstLineIndent = ParagraphSettings.FirstLineIndent,
                    SpaceAfter = ParagraphSettings.SpaceAfter,
                    SpaceBefore = ParagraphSettings.SpaceBefore,
                    LeftIndent = ParagraphSettings.LeftIndent,
                    RightIndent = ParagraphSettings.RightIndent,
                },
                Underline = Underline,
                CharStyle =
                {
                    FauxBold = ((BaseTextItem)Item).Font.FauxBold,
                    FauxItalic = ((BaseTextItem)Item).Font.FauxItalic,
                    Tracking = this.Tracking,
                    Leading = this.GetAdvancedTextLeading(),
                    AllCaps = ((BaseTextItem)Item).Font.AllCaps
                },
                Vertical = IsVertical,
            };

            foreach (var bp in GetDrawingBoundingPaths(dpi))
            {
                // With a horizontal or vertical text scale other than 1, the paths are shrunk by
                // its inverse and the whole text is scaled back below, so glyphs are stretched
                // while the area they fill keeps its size. Example: HorizontalScale 2 turns a
                // 200-pixel-wide path into 100 pixels for layout, and the scale of 2 brings it
                // back to 200.
                if (!DesignAtoms.Model.Math.Utils.EqualsOfFloatNumbers(1, (double)HorizontalScale) || !DesignAtoms.Model.Math.Utils.EqualsOfFloatNumbers(1, (double)VerticalScale))
                {
                    bp.Scale(1 / HorizontalScale, 1 / VerticalScale);
                }

                advancedText.BoundingPaths.Add(bp.ToAdvancedPath());
            }

            // Runs after the paths are in unscaled layout space, so any path it adds is scaled
            // back together with the rest.
            modifyBoundingPaths?.Invoke(advancedText.BoundingPaths);

            if (!DesignAtoms.Model.Math.Utils.EqualsOfFloatNumbers(1, (double)HorizontalScale) ||
                !DesignAtoms.Model.Math.Utils.EqualsOfFloatNumbers(1, (double)VerticalScale))
            {
                advancedText.Transform.Scale(HorizontalScale, VerticalScale);
            }

            // Empty text has no glyphs to fit, so the paths are not grown.
            if (!string.IsNullOrEmpty(text))
            {
                ExtendPath(advancedText, fontRegistry, dpi);
            }

            // Wrap-around geometry is built from the union rectangle of the paths and their
            // rotation center; a result without points is not added.
            var wrappingPath = TextUtils.GetGmWrappingPath(_configuration, this, GetDrawingTextRectangle(), GetDrawingRotationCenter(), dpi);
            if (wrappingPath.Points.Count > 0)
            {
                advancedText.WrappingPaths.Add(wrappingPath);
            }

            return advancedText;
        }

        /// <summary>
        /// When no text fits at all (an empty black box), grows the paths slightly about an anchor
        /// chosen by alignment until some text fits, trying at most 20 sizes and restoring the
        /// original paths if none works.
        /// </summary>
        private void ExtendPath(PathBoundedText text, FontRegistry fontRegistry, float dpi)
        {
            // Keeps the original paths so each attempt scales from them instead of compounding
            // earlier attempts.
            var paths = new List<GmPath>();
            paths.AddRange(text.BoundingPaths);

            var blackBox = text.GetBlackBox(fontRegistry, dpi, dpi);
            if (!blackBox.IsEmpty || text.BoundingPaths.Count == 0)
            {
                return;
            }

            var iteration = 0;

            var rect = text.BoundingPaths.Select(x => x.GetBounds()).Aggregate(RectangleF.Union);
            var originPoint = GetOriginPoint(text, rect);

            do
            {
                text.BoundingPaths.Clear();

                foreach (var path in paths)
                {
                    // Copies each original so the kept originals stay unscaled.
                    var p = new GmPath(path);

                    // Moving the anchor to the origin before scaling and back afterwards keeps the
                    // anchor fixed while the path grows away from it.
                    p.Translate(-originPoint.X, -originPoint.Y);

                    // Grows by 0.1% per attempt: 1.001 on the first try, 1.002 on the second, up
                    // to 1.02 on the twentieth.
                    var scale = 1 + 0.1f * (iteration + 1) / 100f;
                    p.Scale(scale, scale);

                    p.Translate(originPoint.X, originPoint.Y);
                    text.BoundingPaths.Add(p);
                }

                iteration++;

                blackBox = text.GetBlackBox(fontRegistry, dpi, dpi);
                if (!blackBox.IsEmpty)
                {
                    return;
                }
            } while (iteration < 20);

            // No size worked, so the text gets its original, unscaled paths back.
            text.BoundingPaths.Clear();

            foreach (var p in paths)
            {
                text.BoundingPaths.Add(p);
            }
        }
        /// <summary>
        /// Picks the point of the union rectangle that stays fixed while the paths grow: top-right
        /// for right alignment, top-center for center alignment and top-left for any other
        /// alignment.
        /// </summary>
        private static System.Drawing.PointF GetOriginPoint(Text text, RectangleF rect)
        {
            var point = rect.Location;
            if (text.ParagraphStyle.Alignment == TextAlignment.Right)
            {
                point = new System.Drawing.PointF(rect.Right, rect.Top);
            }
            else if (text.ParagraphStyle.Alignment == TextAlignment.Center)
            {
                point = new System.Drawing.PointF(rect.Left + rect.Width / 2, rect.Top);
            }

            return point;
        }

        /// <summary>
        /// Measures with the base logic without margins, then passes that result, the bounding
        /// paths' rectangle at dpi and a margin of RenderingMargin (or 0) to
        /// MeasureTextWithRectangle.
        /// </summary>
        protected internal override RectangleF MeasureText(float dpi = 72, bool includeMargins = true,
            Func<string, Graphics, bool, FontRegistry, Text> createAdvancedText = null,
            bool withShadowAndStroke = true)
        {
            return base.MeasureText(dpi, includeMargins: false, createAdvancedText, withShadowAndStroke).MeasureTextWithRectangle(GetDrawingTextRectangle(dpi).ToRectangleF(), includeMargins ? this.RenderingMargin : 0);
        }

        /// <summary>
        /// Accurate MeasureText method. Supports wrapping.
        /// </summary>
        /// <param name="textCropped">Is text cropped.</param>
        /// <param name="dpi">DPI.</param>
        /// <param name="includeMargins">Include margins flag.</param>
        /// <returns> Measured text rectangle.</returns>
        protected internal override RectangleF MeasureText(out bool? textCropped,
            float dpi = 72, bool includeMargins = true)
        {
            // Crop detection compares two measurements, one with the usual paths and one with an
            // extra square region added; differing bounds mean the text did not fit.
            if (this.CheckTextCrop)
            {
                RectangleF baseBounds = this.MeasureText(dpi, includeMargins, this.CreateAdvancedText);

                RectangleF extendedBounds = this.MeasureText(dpi, includeMargins,
                    (text, graphics, isVector, custFontReg) =>
                        {
                            Action<System.Collections.ObjectModel.Collection<GmPath>> modifyBoundingPaths = paths =>
                                                    {
                                                        // The square is placed against the bounds of the
                                                        // last path in the collection; with no paths, the
                                                        // empty rectangle puts it at (0, 1).
                                                        GmPath previousPath = paths.LastOrDefault();

                                                        RectangleF lastWord = previousPath?.GetBounds() ?? RectangleF.Empty;

                                                        // The square's side comes from
                                                        // CalcMaxSideLengthOfCharBoundsPx at this dpi.
                                                        int charBoundsPx = CalcMaxSideLengthOfCharBoundsPx(dpi);

                                                        // Add rectangle bounding path one pixel below the bounds of the text to crop off part of it.
                                                        // If the text does not overflow the allocated area, then this path will not cause the the text to change
                                                        GmPath rectangle = Model.Math.Path.CreateRectanglePath(lastWord.X, lastWord.Bottom + 1, charBoundsPx, charBoundsPx)
                                                                                      .ToAdvancedPath();

                                                        paths.Add(rectangle);
                                                    };

                            return this.CreateAdvancedText(text, graphics, modifyBoundingPaths, isVector, custFontReg);
                        });

                // Compared with Model.Math.Utils.EqualsOfRectangleF rather than exact equality.
                textCropped = !Model.Math.Utils.EqualsOfRectangleF(baseBounds, extendedBounds);
            }
            else
            {
                // null means the check was not run, as opposed to false, which means it ran and
                // found no crop.
                textCropped = null;
            }

            // The returned rectangle comes from a third, plain measurement, independent of the
            // crop check.
            return MeasureText(dpi, includeMargins);
        }

        /// <summary>
        /// Extends the base byte sequence with each value that shapes the layout here: path SVG
        /// strings, wrapping path, paragraph settings, vertical flag and both first-baseline
        /// values, so a change in any of them changes the bytes.
        /// </summary>
        protected override List<byte> GetBytes()
        {
            List<byte> bytes = base.GetBytes();

            foreach (Path path in this.BoundingPaths)
            {
                bytes.AddRange(Encoding.UTF8.GetBytes(path.ToSvgString()));
            }

            bytes.AddRange(TextUtils.GetBytesForWrappingPath(_configuration, this, GetDrawingTextRectangle(), GetDrawingRotationCenter()));

            bytes.AddRange(TextUtils.GetBytesForParagraphSettings(ParagraphSettings));

            bytes.AddRange(BitConverter.GetBytes(this.IsVertical));
            bytes.AddRange(BitConverter.GetBytes((int)Item.FirstBaselineOffset));
            bytes.AddRange(BitConverter.GetBytes(Item.FirstBaselineMinOffset));

            return bytes;
        }

        /// <summary>
        /// Lazily yields a converted copy of each bounding path; copies are made on every
        /// enumeration, so callers may scale or rotate them without touching the item's paths.
        /// </summary>
        private IEnumerable<Path> GetDrawingBoundingPaths(float dpi = 72)
        {
            if (this.BoundingPaths.Length == 0)
            {
                yield break;
            }

            // get normalized paths to pixels
            foreach (var sourcePath in this.BoundingPaths)
            {
                var path = (Path)sourcePath.Clone();

                // Converts coordinates from points to pixels at dpi.
                path = Model.Math.Utils.ConvertPointsToPixels(dpi, path);

                yield return path;
            }
        }

        /// <summary>
        /// Returns the bounding box of the union of all paths at dpi, tagged with the item's Angle;
        /// with no paths the box is empty.
        /// </summary>
        private RotatedRectangleF GetDrawingTextRectangle(float dpi = 72)
        {
            GmPath result = null;
            foreach (var rotatedPath in GetDrawingBoundingPaths(dpi))
            {
                // On the first pass result is null, so the first path is unioned with itself.
                result = GmPath.Union(result ?? rotatedPath.ToAdvancedPath(), rotatedPath.ToAdvancedPath());
            }

            return new RotatedRectangleF(result?.GetBounds() ?? RectangleF.Empty, (float)this.Angle);
        }

        /// <summary>
        /// Builds the item's border outline: each path at dpi is rotated by Angle about the paths'
        /// center, since stored paths carry no rotation, then offset by the border width and added
        /// to one combined path.
        /// </summary>
        protected internal override GmPath GetDrawingPath(float dpi = 72.0f)
        {
            float borderWidth = this.GetBorderWidth(dpi);

            var paths = GetDrawingBoundingPaths(dpi);

            GmPath result = new GmPath();
            foreach (var sourcePath in paths)
            {
                if (!Model.Math.Utils.EqualsOfFloatNumbers(Angle, 0))
                {
                    sourcePath.RotateAt(Angle, this.GetDrawingRotationCenter(dpi));
                }
                
                using (GmPath path = sourcePath.ToAdvancedPath())
                {
                    // The offset uses the border width computed for this dpi.
                    path.OffsetContour(borderWidth);
                    result.DrawPath(path);
                }
            }

            return result;
        }
    }
}
