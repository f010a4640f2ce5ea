/*
 * Gives a group item an observable list of child items and keeps each child's ParentGroupItem in
 * step with membership. Collection changes are forwarded to the ItemAddedEvent and
 * ItemRemovedEvent delegates, whose default handlers set or clear the parent link. The group also
 * carries its own GroupItemPermissions, whose change notifications feed OnPermissionsChanged, and
 * it hides the toolbar's edit and select buttons and pins their constraints.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Dalrivex.DesignAtoms.Model.Conditions.Items;
using Newtonsoft.Json;

namespace Dalrivex.DesignAtoms.Model.Items
{
    /// <summary>
    /// Group element - logical object that can be considered as one item in DesignerApplication.ItemManipulator. 
    /// Group element has items collection. This items specify children elements of this group. 
    /// Group element as well as any other designer object has properties, that identify it's behavior: Permissions and Constraints.
    /// </summary>
    public partial class GroupItem : Item
    {
        public GroupItem(IList<Item> items = null)
        {
            ((INotifyCollectionChanged) Items).CollectionChanged += Items_CollectionChanged;
            // The collection handler is attached just above and these handlers here, both before
            // Items is assigned, so items passed to the constructor already get this group as
            // their parent.
            ItemAddedEvent += OnItemAdded;
            ItemRemovedEvent += OnItemRemoved;

            Items = items ?? new List<Item>();

            // The permissions object is created and subscribed before any of its values change, so
            // OnPermissionsChanged sees later edits.
            _groupItemPermissions = new GroupItemPermissions();
            _groupItemPermissions.PropertyChanged += OnPermissionsChanged;

            // The _ignorePermissionsChange flag is true only while AllowReplaceContent is switched
            // to false, the one group permission that differs from the all-true default.
            _ignorePermissionsChange = true;
            GroupItemPermissions.AllowReplaceContent = false;
            _ignorePermissionsChange = false;

            ItemPermissions.ItemToolbarPermissions.ShowEditButton = false;
            ItemPermissions.ItemToolbarPermissions.ShowSelectButton = false;

            // Runs the constraint step after the toolbar values are set, which pins both button
            // constraints to false.
            ApplyPermissionsConstrain();
        }

	    #region Items

        [JsonIgnore]
        public EventHandler<NotifyCollectionChangedEventArgs> ItemAddedEvent;

        [JsonIgnore]
        public EventHandler<NotifyCollectionChangedEventArgs> ItemRemovedEvent;

        [JsonIgnore]
        private IList<Item> _items = new ObservableCollection<Item>();

        /// <summary>
        /// Represents child elements.
        /// </summary>
        public IList<Item> Items
        {
            get { return _items; }
            // Items are removed and added one at a time so the collection raises a Remove or an
            // Add for each entry. Null only clears the collection.
            set
            {
                while (Items.Count > 0)
                    Items.RemoveAt(Items.Count - 1);
                if (value != null)
                {
                    foreach (var item in value)
                    {
                        Items.Add(item);
                    }
                }
            }
        }

        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add and Remove are forwarded; Replace, Move and Reset raise neither delegate.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                if (ItemAddedEvent != null)
                    ItemAddedEvent(sender, e);
            }

            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                if (ItemRemovedEvent != null)
                    ItemRemovedEvent(sender, e);
            }
        }

        private void OnItemAdded(object sender, NotifyCollectionChangedEventArgs e)
        {
            // OfType skips any entries in the change that are not Items.
            foreach (var newItem in e.NewItems.OfType<Item>())
            {
                newItem.ParentGroupItem = this;
            }
        }

        private void OnItemRemoved(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (var newItem in e.OldItems.OfType<Item>())
            {
                newItem.ParentGroupItem = null;
            }
        }

        #endregion

        #region Visitor

        public override void Accept(ItemVisitor visitor)
        {
            visitor.Visit(this);
        }

        public override T Accept<T>(ItemVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
        #endregion
    }

    public partial class GroupItem : Item
    {
        /// <summary>
        /// Resets Permissions properties according to item-specific Constraints.
        /// </summary>
        public override void ApplyPermissionsConstrain()
        {
            // The base constraints are applied first, then the two toolbar constraints are forced
            // to false for groups.
            base.ApplyPermissionsConstrain();

            ItemPermissions.ItemToolbarPermissions.ShowEditButtonConstraint = false;
            ItemPermissions.ItemToolbarPermissions.ShowSelectButtonConstraint = false;
        }

        private GroupItemPermissions _groupItemPermissions;

        public GroupItemPermissions GroupItemPermissions
        {
            get
            {
                return _groupItemPermissions;
            }

            set
            {
                // Null is rejected before anything changes, so the old object stays subscribed.
                if (value == null)
                    throw new ArgumentNullException("GroupItemPermissions cannot be null");

                // Moves the subscription from the old object to the new one, so only the current
                // permissions notify this item.
                _groupItemPermissions.PropertyChanged -= OnPermissionsChanged;

                _groupItemPermissions = value;
                _groupItemPermissions.PropertyChanged += OnPermissionsChanged;

                // Called once with a null sender and null args, so the newly assigned values are
                // handled as a change.
                OnPermissionsChanged(null, null);
            }
        }

        protected override void SubscribeToPermissionChanged()
        {
            base.SubscribeToPermissionChanged();
            // Extends the base subscription to the group permissions;
            // UnsubscribeFromPermissionChanged mirrors it.
            _groupItemPermissions.PropertyChanged += OnPermissionsChanged;
        }

        protected override void UnsubscribeFromPermissionChanged()
        {
            base.UnsubscribeFromPermissionChanged();
            _groupItemPermissions.PropertyChanged -= OnPermissionsChanged;
        }
    }
}
