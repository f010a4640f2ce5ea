/*
 * Models clipart as a group whose nested items cannot be selected or ungrouped, and whose shape
 * colors are edited through color groups. A color group ties one color to a list of targets. Each
 * target names a shape by id and says whether the shape's fill or its border uses that color.
 * Groups are derived from the shapes at construction unless supplied, kept in step through the
 * group's item added and removed events, and applied by SetColor. DeepClone clones the groups and
 * rewrites their target ids to the clone's item ids.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Newtonsoft.Json;
using Dalrivex.DesignAtoms.Model.Color;
using Dalrivex.DesignAtoms.ExtensionMethods;

namespace Dalrivex.DesignAtoms.Model.Items
{
    using Color = Dalrivex.DesignAtoms.Model.Color.Color;
    public class ClipartItem : GroupItem
    {
        #region ColorGroup classes

        public class ColorGroup
        {
            public enum ItemColorProperty
            {
                BorderColor,
                FillColor
            }

            public List<ColorGroupTarget> Targets { get; set; } = new List<ColorGroupTarget>();

            public Color Color { get; set; }

            /// <summary>
            /// Copies each target into a new object, so retargeting ids in the copy, as DeepClone
            /// does, leaves the original group untouched. The Color is assigned as is.
            /// </summary>
            public ColorGroup Clone()
            {
                return new ColorGroup
                {
                    Color = Color,
                    Targets = Targets.Select(target => new ColorGroupTarget {ItemId = target.ItemId, Prop = target.Prop}).ToList()
                };
            }
        }

        public class ColorGroupTarget
        {
            public string ItemId { get; set; }
            public ColorGroup.ItemColorProperty Prop { get; set; }
        }

        #endregion

        public ClipartItem(IList<Item> items = null, List<ColorGroup> colorGroups = null) : base(items)
        {
            // _ignorePermissionsChange is true only while these two permission defaults are
            // written.
            _ignorePermissionsChange = true;
            GroupItemPermissions.AllowSelectNestedItems = false;
            GroupItemPermissions.AllowUngroup = false;
            _ignorePermissionsChange = false;

            // Supplied color groups are used as given and are not checked against Items. Otherwise
            // the groups are derived from the current shapes.
            ColorGroups = colorGroups ?? GenerateColorGroups(Items);

            // The handlers are attached after ColorGroups exists, because both of them read and
            // change it.
            ItemAddedEvent += OnItemAdded;
            ItemRemovedEvent += OnItemRemoved;
        }

        public override TItem DeepClone<TItem>(TItem clone = null, bool keepIds = false)
        {
            if (clone == null)
            {
                clone = new ClipartItem() as TItem;
            }
            base.DeepClone(clone, keepIds);

            // Ids are paired by position: the i-th item of the original is taken to match the i-th
            // item of the clone. For example, a target pointing at the original item at index 2 is
            // rewritten to the id of the clone's item at index 2.
            var originalIds = Items.Select(item => item.Id).ToList();
            var clonedIds = ((ClipartItem) (object) clone).Items.Select(item => item.Id).ToList();
            
            var clonedColorGroups = ColorGroups.Select(colorGroup => colorGroup.Clone()).ToList();
            for (var i = 0; i < clonedIds.Count; i++)
            {
                var oldItemId = originalIds[i];
                var newItemId = clonedIds[i];

                clonedColorGroups
                    .SelectMany(colorGroup => colorGroup.Targets)
                    .Where(target => target.ItemId == oldItemId)
                    .ForEach(target => target.ItemId = newItemId);
            }

            ((ClipartItem) (object) clone).ColorGroups = clonedColorGroups;

            return clone;
        }

        public override void ApplyPermissionsConstrain()
        {
            base.ApplyPermissionsConstrain();

            // Runs after the base call, so both of these constraint flags end up true whatever the
            // base call left them as.
            GroupItemPermissions.AllowSelectNestedItemsConstraint = true;
            GroupItemPermissions.AllowUngroupConstraint = true;
        }

        public List<ColorGroup> ColorGroups { get; set; }

        public void SetColor(ColorGroup colorGroup, Color color)
        {
            // Rejects any group that this clipart does not hold, such as a group taken from a
            // clone whose targets name a different set of items.
            if (!ColorGroups.Contains(colorGroup)) throw new GraphicsMill.UnexpectedException("Unexpected colorGroup");

            colorGroup.Targets.ForEach(target =>
            {
                // Targets whose id matches no shape item are skipped without error, and the
                // group's color is still updated.
                if (Items.FirstOrDefault(item => item.Id == target.ItemId) is ShapeItem shapeItem)
                {
                    SetShapeItemColor(target.Prop, shapeItem, color);
                }
            });

            colorGroup.Color = color;
        }

        private void OnItemAdded(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Builds groups for the new items alone, then merges each into an existing group whose
            // Color compares equal with ==. So adding a red shape to clipart that already has a
            // red group extends that group instead of creating a second one.
            GenerateColorGroups(e.NewItems.OfType<Item>().ToList()).ForEach(newColorGroup =>
            {
                var colorGroup = ColorGroups.FirstOrDefault(cg => cg.Color == newColorGroup.Color);
                if (colorGroup != null)
                {
                    colorGroup.Targets.AddRange(newColorGroup.Targets);
                    return;
                }

                ColorGroups.Add(newColorGroup);
            });
        }

        private void OnItemRemoved(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Drops every target that points at a removed item, then removes any group left with
            // no targets.
            var removedItems = e.OldItems.OfType<Item>().ToList();
            ColorGroups.ForEach(colorGroup =>
            {
                // ToList copies the matching targets first, since removing from Targets while
                // enumerating it would throw.
                colorGroup.Targets.Where(target => removedItems.Any(item => item.Id == target.ItemId)).ToList().ForEach(
                    t => colorGroup.Targets.Remove(t));
            });

            ColorGroups.RemoveAll(colorGroup => colorGroup.Targets.Count == 0);
        }

        private void SetShapeItemColor(ColorGroup.ItemColorProperty prop, ShapeItem item, Color color)
        {
            switch (prop)
            {
                case ColorGroup.ItemColorProperty.FillColor:
                    item.FillColor = color;
                    break;
                case ColorGroup.ItemColorProperty.BorderColor:
                    item.BorderColor = color;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(prop), prop, null);
            }
        }

        /// <summary>
        /// Each shape always gets a fill target, and gets a border target only when BorderWidth is
        /// above zero. Fill and border share groups by color, so a shape with a red fill and a red
        /// border yields one group with two targets.
        /// </summary>
        private static List<ColorGroup> GenerateColorGroups(IEnumerable<Item> items)
        {
            var shapeItems = items.OfType<ShapeItem>().ToList();
            var result = new List<ColorGroup>();

            foreach (var shapeItem in shapeItems)
            {
                var fillColorGroup = result.FirstOrDefault(colorGroup => shapeItem.FillColor == (colorGroup.Color));
                if (fillColorGroup == null)
                {
                    fillColorGroup = new ColorGroup {Color = shapeItem.FillColor};
                    result.Add(fillColorGroup);
                }

                fillColorGroup.Targets.Add(new ColorGroupTarget
                {
                    ItemId = shapeItem.Id,
                    Prop = ColorGroup.ItemColorProperty.FillColor
                });

                // A zero, negative or NaN border width fails the test, so that shape's border
                // color forms no group and gets no target.
                if (!(shapeItem.BorderWidth > 0f)) continue;

                var borderColorGroup = shapeItem.BorderWidth > 0f
                    ? result.FirstOrDefault(colorGroup => shapeItem.BorderColor == colorGroup.Color)
                    : null;

                if (borderColorGroup == null)
                {
                    borderColorGroup = new ColorGroup {Color = shapeItem.BorderColor};
                    result.Add(borderColorGroup);
                }

                borderColorGroup.Targets.Add(new ColorGroupTarget
                {
                    ItemId = shapeItem.Id,
                    Prop = ColorGroup.ItemColorProperty.BorderColor
                });
            }

            return result;
        }

        public override void Accept(ItemVisitor visitor)
        {
            visitor.Visit(this);
        }

        public override T Accept<T>(ItemVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
