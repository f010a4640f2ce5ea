/*
 * Adds operations over the whole tree to GroupItem: flattening the nested items, deep cloning a
 * group with its children, and equality over the subtree. Cloning and equality both call each
 * child's own DeepClone and Equals, so nested groups are handled at every depth.
 */
using System.Collections.Generic;
using System.Linq;
using Dalrivex.DesignAtoms.Model.Conditions.Items;
using Newtonsoft.Json;

namespace Dalrivex.DesignAtoms.Model.Items
{
    public partial class GroupItem : Item
    {
        /// <summary>
        /// Returns a list containing all nested items.
        /// </summary>
        /// <param name="excludeGroupItems"><see langword="true"/> if group items themselves should be excluded from the list; otherwise, <see langword="false"/>.</param>
        /// <returns>List of all nested items.</returns>
        public List<Item> GetNestedItems(bool excludeGroupItems = false)
        {
            var res = new List<Item>();

            // Works on a copy, so inserting children never changes Items itself.
            var recursiveItems = Items.ToList();
            for (var i = 0; i < recursiveItems.Count; i++)
            {
                var item = recursiveItems[i];
                var groupItem = item as GroupItem;
                if (groupItem != null)
                {
                    // Children are inserted right after their group and visited by the same loop,
                    // giving depth-first order: [A, G(B, C), D] becomes A, G, B, C, D, or A, B, C,
                    // D when groups are excluded.
                    recursiveItems.InsertRange(i + 1, groupItem.Items);

                    if (excludeGroupItems)
                        continue;
                }

                res.Add(item);
            }

            return res;
        }

        public override TItem DeepClone<TItem>(TItem clone = default(TItem), bool keepIds = false)
        {
            if (ReferenceEquals(clone, null))
            {
	            clone = new GroupItem() as TItem;
            }

            base.DeepClone(clone, keepIds);
            var cloneWithGroupItemProperties = (object) clone as GroupItem;

            // Permissions are cloned, so the copy neither shares the source's permission object
            // nor receives its notifications.
            cloneWithGroupItemProperties.GroupItemPermissions = GroupItemPermissions.Clone();

            var groupItem = (object) clone as GroupItem;
            if (groupItem != null)
            {
                groupItem.Items = groupItem.Items ?? new List<Item>();
                foreach (var item in Items)
                {
                    // Each child is deep-cloned with the same keepIds choice, and adding it to the
                    // clone's Items makes the clone its parent group.
                    groupItem.Items.Add(item.DeepClone<Item>(keepIds: keepIds));
                }
            }

            return clone;
        }

        protected bool Equals(GroupItem other)
	    {
			bool baseModelItemEquals = base.Equals(other);
            // Children are compared in order through their own Equals, so the same items in a
            // different order are unequal.
            bool itemsEqual = Items.SequenceEqual(other.Items); 
			// The static object.Equals form treats two null permission objects as equal.
			bool permissionsEqual = Equals(GroupItemPermissions, other.GroupItemPermissions);

			return baseModelItemEquals && itemsEqual && permissionsEqual;
	    }

	    public override bool Equals(object obj)
	    {
		    if (ReferenceEquals(null, obj))
			    return false;
		    if (ReferenceEquals(this, obj))
			    return true;
		    if (obj.GetType() != GetType())
			    return false;
		    return Equals((GroupItem) obj);
	    }
    }
}
