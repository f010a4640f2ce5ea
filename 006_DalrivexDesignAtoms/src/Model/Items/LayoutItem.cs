/*
 * Adds layout settings and a source rectangle to a group item, and carries both through equality
 * and deep cloning.
 */
using System.Drawing;
using Newtonsoft.Json;

namespace Dalrivex.DesignAtoms.Model.Items
{
    public partial class LayoutItem : GroupItem
    {
        protected const string _layoutItemsOrderKey = "$layoutItemsOrder";

        public LayoutItem() : base()
        {
        }

        /// <summary>
        /// Starts as DefaultLayoutSettings, so a new layout item has settings until null is
        /// assigned.
        /// </summary>
        public LayoutSettings LayoutSettings = new DefaultLayoutSettings();

        private RectangleF _sourceRectangle;

        public override TItem DeepClone<TItem>(TItem clone = null, bool keepIds = false)
        {
            if (clone == null)
            {
                clone = new LayoutItem() as TItem;
            }
            // The base clone runs first. The layout settings, which stay null if this item's are
            // null, the source rectangle and the item order are then applied to the same clone
            // object.
            base.DeepClone(clone, keepIds);

            ((LayoutItem) (object) clone).LayoutSettings = LayoutSettings?.Clone();
            ((LayoutItem) (object) clone).SourceRectangle = this.SourceRectangle;

            this._cloneLayoutItemsOrder((LayoutItem) (object) clone);

            return clone;
        }

        public RectangleF SourceRectangle
        {
            get { return _sourceRectangle; }
            set
            {
                // A value within Math.Utils.DefaultTolerance of the current rectangle is ignored,
                // so float noise raises no change event.
                if (Math.Utils.EqualsOfRectangleF(value, _sourceRectangle, Math.Utils.DefaultTolerance)) return;
                _sourceRectangle = value;
                OnPropertyChanged();
            }
        }

        #region Equals

        protected bool Equals(LayoutItem other)
        {
            var baseEquals = base.Equals(other);
            // Unlike the setter, this comparison is exact and uses RectangleF value equality with
            // no tolerance.
            var sourceRectEquals = Equals(SourceRectangle, other.SourceRectangle);
            // The static Equals also returns true when both settings are null.
            var layoutEquals = Equals(LayoutSettings, other.LayoutSettings);

            return baseEquals && sourceRectEquals && layoutEquals;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((LayoutItem) obj);
        }

        #endregion
    }
}
