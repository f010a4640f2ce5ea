using System.Collections.Generic;
using System.Linq;
using Dalrivex.DesignAtoms.Model.Color;

namespace Dalrivex.DesignAtoms.Model.Items
{
    using Color = Dalrivex.DesignAtoms.Model.Color.Color;
    using PointF = System.Drawing.PointF;

    /// <summary>
    /// An open line through SourcePoints, drawn Width wide in Color. The points are stored before
    /// the item's Transform.
    /// </summary>
    public class PolylineItem : Item
    {
        private IList<PointF> _sourcePoints = new List<PointF>();
        private float _width = 1;
        private bool _fixedWidth;
        private Color _color = RgbColors.Black;

        public IList<PointF> SourcePoints
        {
            get => _sourcePoints;
            set
            {
                _sourcePoints = value ?? new List<PointF>();
                OnPropertyChanged(nameof(SourcePoints));
            }
        }

        public float Width
        {
            get => _width;
            set
            {
                if (Model.Math.Utils.EqualsOfFloatNumbers(_width, value))
                    return;
                _width = value;
                OnPropertyChanged(nameof(Width));
            }
        }

        /// <summary>
        /// A fixed width stays the same in screen pixels whatever the zoom.
        /// </summary>
        public bool FixedWidth
        {
            get => _fixedWidth;
            set
            {
                if (_fixedWidth == value)
                    return;
                _fixedWidth = value;
                OnPropertyChanged(nameof(FixedWidth));
            }
        }

        public Color Color
        {
            get => _color;
            set
            {
                if (Equals(_color, value))
                    return;
                _color = value;
                OnPropertyChanged(nameof(Color));
            }
        }

        public override void SetColorProfile(string profile, ColorSpace colorSpace)
        {
            base.SetColorProfile(profile, colorSpace);
            if (_color != null && (profile == null || _color.ColorSpace == colorSpace))
                _color.Profile = profile;
        }

        public override void Accept(ItemVisitor visitor)
        {
            visitor.Visit(this);
        }

        public override T Accept<T>(ItemVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }

        protected bool Equals(PolylineItem other)
        {
            return base.Equals(other)
                && SourcePoints.SequenceEqual(other.SourcePoints)
                && Model.Math.Utils.EqualsOfFloatNumbers(Width, other.Width)
                && FixedWidth == other.FixedWidth
                && Equals(Color, other.Color);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((PolylineItem)obj);
        }

        public override int GetHashCode()
        {
            return (base.GetHashCode() * 397) ^ SourcePoints.Count;
        }

        public override TItem DeepClone<TItem>(TItem clone = null, bool keepIds = false)
        {
            if (clone == null) clone = new PolylineItem() as TItem;
            base.DeepClone(clone, keepIds);
            var typedClone = clone as PolylineItem;
            typedClone.SourcePoints = SourcePoints.ToList();
            typedClone.Width = Width;
            typedClone.FixedWidth = FixedWidth;
            typedClone.Color = Color;
            return clone;
        }
    }
}
