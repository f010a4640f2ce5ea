/*
 * A straight line item given by two source points, a stroke width, a color and an overprint flag.
 * Its own LinePermissions joins the permission handling inherited from Item. The constructor hides
 * the edit and select toolbar buttons, and the constraint step pins both off. Outside Normal
 * rendering it also forbids line color changes. Equality compares the endpoints after each side's
 * transform instead of the raw points, and DeepClone can create its own target.
 */
using System;
using System.Diagnostics.Contracts;
using System.Drawing;
using Dalrivex.DesignAtoms.Canvas.ItemHandlers;
using Dalrivex.DesignAtoms.Model.Math;
using Dalrivex.DesignAtoms.Model.Utils;
using Dalrivex.DesignAtoms.Model.Color;
using PointF = System.Drawing.PointF;


namespace Dalrivex.DesignAtoms.Model.Items
{
    using Color = Dalrivex.DesignAtoms.Model.Color.Color;
    public class LineItem : Item
    {
        #region Main properties

        public PointF SourcePoint0;
        public PointF SourcePoint1;

        public float Width = 4;

        public bool FixedWidth;

        /// <summary>
        /// Chains to the parameterless constructor first, so permissions and defaults exist before
        /// the points are set.
        /// </summary>
        public LineItem(float x0, float y0, float x1, float y1) : this()
        {
            SourcePoint0 = new PointF(x0, y0);
            SourcePoint1 = new PointF(x1, y1);
        }

        private Color _color = RgbColor.Black;

        public Color Color
        {
            set
            {
                // Extended colors are rejected before any comparison; null passes through.
                if (value != null && value.IsExtended)
                {
                    throw new NotSupportedException("16-bit colors are not supported.");
                }

                if (_color == value)
                {
                    return;
                }
                _color = value;
                OnPropertyChanged(nameof(Color));
            }
            get { return _color; }
        }

        private bool _overprintStroke;

        public bool OverprintStroke
        {
            get { return _overprintStroke; }
            set
            {
                if (value == _overprintStroke)
                {
                    return;
                }
                _overprintStroke = value;
                OnPropertyChanged(nameof(OverprintStroke));
            }
        }
        #endregion

        #region Constructors, Destructors

        private LinePermissions _linePermissions;

        public LineItem()
        {
            TextWrappingMode = TextWrappingMode.None;

            _linePermissions = new LinePermissions();
            _linePermissions.PropertyChanged += OnPermissionsChanged;

            // Item's constructor has already subscribed to ItemPermissions, which re-raises nested
            // toolbar changes. The flag keeps these two edits from each running
            // OnPermissionsChanged.
            _ignorePermissionsChange = true;

            this.ItemPermissions.ItemToolbarPermissions.ShowEditButton = false;
            this.ItemPermissions.ItemToolbarPermissions.ShowSelectButton = false;

            _ignorePermissionsChange = false;

            // With no parent container yet, the rendering type is Normal, so this only sets the
            // edit and select constraints. Those are fields and raise no events.
            ApplyPermissionsConstrain();
        }

        public LinePermissions LinePermissions
        {
            get { return _linePermissions; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("LinePermissions cannot be null");
                }

                // Same handler swap and constraint rerun as the permission setters in Item.
                _linePermissions.PropertyChanged -= OnPermissionsChanged;
                _linePermissions = value;
                _linePermissions.PropertyChanged += OnPermissionsChanged;
                OnPermissionsChanged();
            }
        }

        /// <summary>
        /// LinePermissions joins the detach and reattach around the constraint step, because that
        /// step writes AllowChangeLineColor.
        /// </summary>
        protected override void SubscribeToPermissionChanged()
        {
            base.SubscribeToPermissionChanged();
            _linePermissions.PropertyChanged += OnPermissionsChanged;
        }

        protected override void UnsubscribeFromPermissionChanged()
        {
            base.UnsubscribeFromPermissionChanged();
            _linePermissions.PropertyChanged -= OnPermissionsChanged;
        }

        public override void ApplyPermissionsConstrain()
        {
            base.ApplyPermissionsConstrain();

            if (this.ItemPermissions.ItemToolbarPermissions != null)
            {
                // Applied in every rendering type, so edit and select read false whatever value is
                // stored.
                ItemPermissions.ItemToolbarPermissions.ShowEditButtonConstraint = false;
                ItemPermissions.ItemToolbarPermissions.ShowSelectButtonConstraint = false;
            }

            if (IsRenderTypeIsNormal)
            {
                return;
            }

            this.LinePermissions.AllowChangeLineColor = false;
        }

        #endregion

        #region Visitor pattern

        public override void Accept(ItemVisitor visitor)
        {
            // Contract.Requires states that visitor must not be null; the visitor's LineItem
            // overload handles the call.
            Contract.Requires(visitor != null);

            visitor.Visit(this);
        }

        public override T Accept<T>(ItemVisitor<T> visitor)
        {
            Contract.Requires(visitor != null);

            return visitor.Visit(this);
        }

        #endregion

        protected bool Equals(LineItem other)
        {
            // Width must match exactly, with no tolerance. Item's equality ignores Transform, so
            // geometry is compared here. Each endpoint is transformed about its line's own
            // midpoint, for example (5,0) for (0,0)-(10,0). The results must agree within 0.001,
            // with endpoints matched in order, so a reversed copy differs.
            var isBaseEqual = base.Equals(other);
            var isWidthEqual = Width.Equals(other.Width);
            var isFixedWidthEqual = FixedWidth == other.FixedWidth;

            var isColorEqual = Model.Utils.ColorUtils.EqualsOfColor(Color, other.Color);

            var thisCenter = new Math.PointF((SourcePoint0.X + SourcePoint1.X) / 2, (SourcePoint0.Y + SourcePoint1.Y) / 2);
            var thisP0 = new Math.PointF(SourcePoint0).Transform(Transform, thisCenter);
            var thisP1 = new Math.PointF(SourcePoint1).Transform(Transform, thisCenter);

            var otherCenter = new Math.PointF((other.SourcePoint0.X + other.SourcePoint1.X) / 2, (other.SourcePoint0.Y + other.SourcePoint1.Y) / 2);
            var otherP0 = new Math.PointF(other.SourcePoint0).Transform(other.Transform, otherCenter);
            var otherP1 = new Math.PointF(other.SourcePoint1).Transform(other.Transform, otherCenter);

            var isTransformWithCenterEqual = Math.Utils.EqualsOfPointF(thisP0, otherP0, 0.001) && Math.Utils.EqualsOfPointF(thisP1, otherP1, 0.001);
            var isLineVectorChanged = _linePermissions.Equals(other._linePermissions);
            var isOverprintstroke = _overprintStroke == other._overprintStroke;

            return isBaseEqual && isWidthEqual && isFixedWidthEqual && isColorEqual && isTransformWithCenterEqual && isLineVectorChanged && isOverprintstroke;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            if (obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((LineItem)obj);
        }

        public override TItem DeepClone<TItem>(TItem clone = null, bool keepIds = false)
        {
            // If TItem is a type a LineItem cannot be cast to, the as cast gives null and
            // Item.DeepClone throws InvalidOperationException.
            if (clone == null)
            {
                clone = new LineItem() as TItem;
            }

            base.DeepClone(clone, keepIds);
            LineItem lineItem = clone as LineItem;
            // Assigned through the setter, so the clone's handler moves to the copy and its
            // constraints rerun.
            lineItem.LinePermissions = _linePermissions.Clone();
            lineItem.Width = Width;
            lineItem.Color = Color;            
            lineItem.SourcePoint0 = new PointF(SourcePoint0.X, SourcePoint0.Y);
            lineItem.SourcePoint1 = new PointF(SourcePoint1.X, SourcePoint1.Y);
            lineItem.FixedWidth = FixedWidth;
            lineItem.OverprintStroke = OverprintStroke;
            return clone;
        }
    }
}
