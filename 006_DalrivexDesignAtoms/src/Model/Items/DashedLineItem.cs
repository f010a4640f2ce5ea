using Dalrivex.DesignAtoms.Model.Math;
using Dalrivex.DesignAtoms.Model.Utils;
using Dalrivex.DesignAtoms.Model.Color;

namespace Dalrivex.DesignAtoms.Model.Items
{
    using Color = Dalrivex.DesignAtoms.Model.Color.Color;
    /// <summary>
    /// Represents dashed line object.
    /// </summary>
    public class DashedLineItem : LineItem
    {
        public DashedLineItem() : this(0, 0, 0, 0)
        {
        }

        public DashedLineItem(PointF p1, PointF p2) : this(p1.X, p1.Y, p2.X, p2.Y)
        {
        }

        /// <summary>
        /// Initializes instance of <see cref="DashedLineItem"/> with predefined coordinates, colors and other settings.
        /// </summary>
        public DashedLineItem(float x1, float y1, float x2, float y2) : base(x1, y1, x2, y2)
        {
            // AltColor is set through the property, so the pixel-format check below applies to the
            // default too.
            AltColor = RgbColor.Transparent;
            DashWidth = 3;
            AltDashWidth = 3;
        }

        private Color _altColor;

        /// <summary>
        /// Second color used for filling the line.
        /// </summary>
        public Color AltColor
        {
            get { return _altColor; }
            set
            {
                // The format is checked before equality, so an extended-format colour throws even
                // when it would otherwise count as unchanged.
                if (value.IsExtended)
                {
                    throw new System.NotSupportedException("16-bit colors are not supported.");
                }
                if (_altColor == value)
                    return;
                _altColor = value;
                OnPropertyChanged(nameof(AltColor));
            }
            
        }

        /// <summary>
        /// The width of the line dash.
        /// </summary>
        public float DashWidth = 3;

        /// <summary>
        /// The width of the dash line dash part.
        /// </summary>
        public float AltDashWidth = 3;

        public override void Accept(ItemVisitor visitor)
        {
            visitor.Visit(this);
        }

        public override T Accept<T>(ItemVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }

        /// <summary>
        /// The dash widths are compared exactly, while colours go through Model.Utils.ColorUtils.EqualsOfColor.
        /// </summary>
        protected bool Equals(DashedLineItem other)
        {
            return base.Equals(other) && DashWidth.Equals(other.DashWidth) && 
                   AltDashWidth.Equals(other.AltDashWidth) && Model.Utils.ColorUtils.EqualsOfColor(AltColor, other.AltColor);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((DashedLineItem)obj);
        }

        public override TItem DeepClone<TItem>(TItem clone = null, bool keepIds = false)
        {
            if (clone == null) clone = new DashedLineItem() as TItem;
            base.DeepClone(clone, keepIds);
            var typedClone = clone as DashedLineItem;
            // Dash widths are public fields, so assigning them raises no notification. Only
            // AltColor notifies.
            typedClone.AltColor = AltColor;
            typedClone.DashWidth = DashWidth;
            typedClone.AltDashWidth = AltDashWidth;
            return clone;
        }
    }
}
