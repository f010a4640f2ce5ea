using System.Drawing;
using Dalrivex.DesignAtoms.Model.Math;

namespace Dalrivex.DesignAtoms.Model.Items
{
    using Path = Dalrivex.DesignAtoms.Model.Math.Path;

    /// <summary>
    /// A rectangular shape. SourceRectangle and SourcePath describe the same rectangle; with
    /// IncludeBorder the border counts towards the item's bounds.
    /// </summary>
    public class RectangleItem : ShapeItem
    {
        private bool _includeBorder;

        public RectangleItem()
        {
        }

        public RectangleItem(RectangleF rectangle)
        {
            SourceRectangle = rectangle;
        }

        public RectangleItem(float x, float y, float width, float height)
            : this(new RectangleF(x, y, width, height))
        {
        }

        public bool IncludeBorder
        {
            get => _includeBorder;
            set
            {
                if (_includeBorder == value)
                    return;
                _includeBorder = value;
                OnPropertyChanged(nameof(IncludeBorder));
            }
        }

        public override void Accept(ItemVisitor visitor)
        {
            visitor.Visit(this);
        }

        public override T Accept<T>(ItemVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }

        protected bool Equals(RectangleItem other)
        {
            return base.Equals(other) && IncludeBorder == other.IncludeBorder;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj.GetType() == GetType() && Equals((RectangleItem)obj);
        }

        public override int GetHashCode()
        {
            return (base.GetHashCode() * 397) ^ IncludeBorder.GetHashCode();
        }

        public override TItem DeepClone<TItem>(TItem clone = null, bool keepIds = false)
        {
            if (clone == null)
                clone = new RectangleItem() as TItem;

            base.DeepClone(clone, keepIds);
            (clone as RectangleItem).IncludeBorder = IncludeBorder;
            return clone;
        }
    }
}
