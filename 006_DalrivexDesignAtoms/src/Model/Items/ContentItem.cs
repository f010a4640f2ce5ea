/*
 * Abstract base for items that show source content on top of a rectangle item. The constructor
 * sets an included zero-width border and a transparent fill, and turns on the toolbar edit button
 * while _ignorePermissionsChange is raised. ApplyPermissionsConstrain narrows the permissions in
 * two stages. First, the parent placeholder's cover mode can lock grips and rotation, after which
 * the placeholder applies its own constraints. Second, when the render type is not normal, opacity
 * and colour changes are locked. MaskOpacity takes part in equality and cloning.
 */
using Newtonsoft.Json;
using Dalrivex.DesignAtoms.Model.Utils;
using System;
using Dalrivex.DesignAtoms.Model.Color;

namespace Dalrivex.DesignAtoms.Model.Items
{
    using Utils = Dalrivex.DesignAtoms.Model.Math.Utils;

    /// <summary>
    /// Base class for all items which basically displays source file content.
    /// </summary>
    public abstract class ContentItem : RectangleItem
    {
        /// <summary>
        /// Initializes instance of <see cref="ContentItem"/>.
        /// </summary>
        protected ContentItem()
        {
            IncludeBorder = true;
            BorderWidth = 0;
            FillColor = RgbColor.Transparent;

            // The flag is raised only around this one toolbar permission edit and lowered straight
            // after it.
            _ignorePermissionsChange = true;
            ItemPermissions.ItemToolbarPermissions.ShowEditButton = true;
            _ignorePermissionsChange = false;
        }

        /// <summary>
        /// <see cref="PlaceholderItem"/> owning this content item.
        /// </summary>
        [JsonIgnore]
        public PlaceholderItem ParentPlaceholder;

        /// <summary>
        /// Defaults to 0.45; the setter compares with EqualsOfFloatNumbers, so tiny differences
        /// raise no notification.
        /// </summary>
        private double _maskOpacity = 0.45d;
        /// <summary>
        /// Sets or gets whole content item opacity.
        /// </summary>
        public double MaskOpacity
        {
            get
            {
                return _maskOpacity;
            }
            set
            {
                if (Model.Math.Utils.EqualsOfFloatNumbers(_maskOpacity, value))
                    return;
                _maskOpacity = value;
                OnPropertyChanged(nameof(MaskOpacity));
            }
        }

        public override void ApplyPermissionsConstrain()
        {
            // Without a parent placeholder only the render-type check below runs.
            if (ParentPlaceholder != null)
            {
                // In cover mode, edge grips, arbitrary corner grips and rotation are all disabled
                // on this content item.
                if (ParentPlaceholder.IsCoverMode)
                {
                    ManipulationPermissions.ResizeGrips.Edge = false;
                    ManipulationPermissions.ResizeGrips.CornerArbitrary = false;
                    ManipulationPermissions.AllowRotate = false;
                }
                // The placeholder applies its own constraints after this item's grips have been
                // adjusted.
                ParentPlaceholder.ApplyPermissionsConstrain();
            }
            // In the normal render type the opacity and colour permissions are left as they are.
            if (IsRenderTypeIsNormal)
                return;
            //Restrict some mask permissions when the render type is not normal.

            ItemPermissions.AllowOpacityChange = false;
            ShapePermissions.AllowChangeBorderColor = false;
            ShapePermissions.AllowChangeFillColor = false;
        }

        protected bool Equals(ContentItem other)
        {
            var shapeEquals = base.Equals(other);
            // Compared exactly with double.Equals, while the setter uses a tolerance.
            var maskOpacityMatches = MaskOpacity.Equals(other.MaskOpacity);
            return shapeEquals && maskOpacityMatches;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((ContentItem)obj);
        }

        protected override bool CanSetIsVariable()
        {
            return true;
        }

        public override TItem DeepClone<TItem>(TItem clone = null, bool keepIds = false)
        {
            // MaskOpacity is set through its setter, so the clone raises PropertyChanged if its
            // value differed.
            base.DeepClone(clone, keepIds);
            (clone as ContentItem).MaskOpacity = this.MaskOpacity;
            return clone;
        }
    }
}
