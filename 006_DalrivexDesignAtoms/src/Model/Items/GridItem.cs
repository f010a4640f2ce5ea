/*
 * Models a grid item: a location plus column and row counts, a step for each axis, a line width,
 * and separate colors for vertical and horizontal lines. Colors are limited to non-extended
 * values, the item always reports itself as locked, and visitors reach it through double dispatch.
 * DeepClone creates a GridItem when no target is given, lets the base class copy the shared state,
 * then copies the grid fields. Equals compares those fields except Location, FixedLineWidth and
 * LinesUnit.
 */
using System;
using System.Drawing;
using Dalrivex.DesignAtoms.Canvas.ItemHandlers;
using Dalrivex.DesignAtoms.Model.Conditions.Items;
using Dalrivex.DesignAtoms.Model.Math;
using Dalrivex.DesignAtoms.Model.Utils;
using Dalrivex.DesignAtoms.Model.Color;
using Newtonsoft.Json;

namespace Dalrivex.DesignAtoms.Model.Items
{
    using PointF = System.Drawing.PointF;
    using Color = Dalrivex.DesignAtoms.Model.Color.Color;
    /// <summary>
    /// Represents grid item.
    /// </summary>
    public class GridItem : Item
    {
        /// <summary>
        /// The default grid sits at the origin with one column, one row and zero steps, which
        /// replaces the field initializer values of 3 and 1.
        /// </summary>
        public GridItem()
            : this(0, 0, 1, 1, 0, 0)
        {
        }

        public float LineWidth = 1;
        public int Cols = 3;
        public int Rows = 3;
        public float StepX = 1;
        public float StepY = 1;

        Color _verticalLineColor;
        Color _horizontalLineColor;

        public bool FixedLineWidth;
        public ItemUnitType LinesUnit;

        /// <summary>
        /// On top of the given geometry, sets a fixed line width of 1, black lines in both
        /// directions and no text wrapping.
        /// </summary>
        public GridItem(float x, float y, int cols, int rows, float stepX, float stepY)
        {
            Location = new PointF(x, y);
            Cols = cols;
            Rows = rows;
            StepX = stepX;
            StepY = stepY;
            
            FixedLineWidth = true;
            LineWidth = 1f;
            VerticalLineColor = RgbColor.Black;
            HorizontalLineColor = RgbColor.Black;
            TextWrappingMode = TextWrappingMode.None;
        }

        public Color VerticalLineColor
        {
            get
            {
                return _verticalLineColor;
            }

            set
            {
                // Extended colors are refused with NotSupportedException, so a failed assignment
                // leaves the previous color in place; the horizontal setter follows the same rule.
                if (value.IsExtended)
                    throw new NotSupportedException("16-bit colors are not supported.");

                _verticalLineColor = value;
            }
        }

        public Color HorizontalLineColor
        {
            get
            {
                return _horizontalLineColor;
            }

            set
            {
                if (value.IsExtended)
                    throw new NotSupportedException("16-bit colors are not supported.");

                _horizontalLineColor = value;
            }
        }

        /// <summary>
        /// Reads always return true and writes are discarded, so the grid stays locked whatever
        /// callers assign.
        /// </summary>
        public override bool Locked { get => true; set {  } }

        public override void Accept(ItemVisitor visitor)
        {
            // Double dispatch: the visitor's GridItem overload is chosen at compile time from
            // this.
            visitor.Visit(this);
        }

        public override TResult Accept<TResult>(ItemVisitor<TResult> visitor)
        {
            return visitor.Visit(this);
        }

        protected bool Equals(GridItem other)
        {
            // Line width is compared within the shared float tolerance, while the steps must match
            // exactly; colors are compared through ColorUtils.
            return base.Equals(other)
                   && Math.Utils.EqualsOfFloatNumbers(LineWidth, other.LineWidth, Math.Utils.DefaultTolerance)
                   && Cols == other.Cols
                   && Rows == other.Rows
                   && StepX.Equals(other.StepX)
                   && StepY.Equals(other.StepY)
                   && Model.Utils.ColorUtils.EqualsOfColor(VerticalLineColor, other.VerticalLineColor)
                   && Model.Utils.ColorUtils.EqualsOfColor(HorizontalLineColor, other.HorizontalLineColor);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((GridItem) obj);
        }

        public PointF Location { get; set; }

        public override TItem DeepClone<TItem>(TItem clone = default(TItem), bool keepIds = false)
        {
            if (ReferenceEquals(clone, null))
            {
                // When no target is given, a fresh default GridItem is created and cast to TItem.
                clone = new GridItem() as TItem;
            }

            // Base state is copied first, and the grid fields written next replace whatever the
            // default constructor put there.
            base.DeepClone(clone, keepIds);
            var gridItemClone = clone as GridItem;

            gridItemClone.Cols = Cols;
            gridItemClone.Rows = Rows;

            gridItemClone.FixedLineWidth = FixedLineWidth;
            // Colors go back through the setters, so the extended-color check also applies to the
            // clone.
            gridItemClone.HorizontalLineColor = HorizontalLineColor;
            gridItemClone.VerticalLineColor = VerticalLineColor;
            gridItemClone.LineWidth = LineWidth;

            gridItemClone.LinesUnit = LinesUnit;
            gridItemClone.StepX = StepX;
            gridItemClone.StepY = StepY;

            gridItemClone.Location = Location;

            return clone;
        }
    }
}
