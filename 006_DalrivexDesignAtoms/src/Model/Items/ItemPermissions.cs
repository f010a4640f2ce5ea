/*
 * Holds per-item flags for z-order changes, opacity changes and removal on layout change, plus a
 * nested set of toolbar button flags, and reports each change through PropertyChanged. Changes
 * inside the nested toolbar object are re-raised under the ItemToolbarPermissions name, so an
 * owner listening to this object hears about both levels. Equality and cloning work by value and
 * include the nested object.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.Contracts;

namespace Dalrivex.DesignAtoms.Model.Items
{
    public class ItemPermissions : INotifyPropertyChanged
    {
        private bool _allowZOrderChange;

        public bool AllowZOrderChange
        {
            get { return _allowZOrderChange; }
            set
            {
                // Only an actual change notifies, so re-setting a flag to its current value does
                // not make an owning Item rerun its constraints.
                if (_allowZOrderChange == value)
                {
                    return;
                }

                _allowZOrderChange = value;
                OnPropertyChanged(nameof(AllowZOrderChange));
            }
        }

        private bool _allowOpacityChange;

        public bool AllowOpacityChange
        {
            get { return _allowOpacityChange; }
            set
            {
                if (_allowOpacityChange == value)
                {
                    return;
                }

                _allowOpacityChange = value;
                OnPropertyChanged(nameof(AllowOpacityChange));
            }
        }

        private bool _allowRemoveOnLayoutChange;

        public bool AllowRemoveOnLayoutChange
        {
            get { return _allowRemoveOnLayoutChange; }
            set
            {
                if (_allowRemoveOnLayoutChange == value)
                {
                    return;
                }

                _allowRemoveOnLayoutChange = value;
                OnPropertyChanged(nameof(AllowRemoveOnLayoutChange));
            }
        }

        private ItemToolbarPermissions _itemToolbarPermissions;

        public ItemToolbarPermissions ItemToolbarPermissions
        {
            get { return _itemToolbarPermissions; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("ItemToolbarPermissions cannot be null");
                }

                // A value-equal object is ignored and the current instance kept, so later edits to
                // the passed object are not forwarded from here.
                if (Equals(_itemToolbarPermissions, value))
                {
                    return;
                }
                // Null only during construction, before the first assignment.
                if (_itemToolbarPermissions != null)
                {
                    ItemToolbarPermissions.PropertyChanged -= ItemToolbarPermissions_PropertyChanged;
                }
                _itemToolbarPermissions = value;
                ItemToolbarPermissions.PropertyChanged += ItemToolbarPermissions_PropertyChanged;
                OnPropertyChanged(nameof(ItemToolbarPermissions));
            }
        }

        public ItemPermissions() : this(true)
        {
            
        }

        /// <summary>
        /// The setters notify when defaultValue is true, but nothing can be subscribed yet.
        /// </summary>
        public ItemPermissions(bool defaultValue)
        {
            AllowZOrderChange = defaultValue;
            AllowOpacityChange = defaultValue;
            AllowRemoveOnLayoutChange = defaultValue;
            ItemToolbarPermissions = new ItemToolbarPermissions(defaultValue);
        }

        protected bool Equals(ItemPermissions other)
        {
            // The nested comparison uses the toolbar's effective values, constraints included.
            return AllowZOrderChange.Equals(other.AllowZOrderChange) 
                && AllowOpacityChange.Equals(other.AllowOpacityChange) 
                && AllowRemoveOnLayoutChange.Equals(other.AllowRemoveOnLayoutChange)
                && ItemToolbarPermissions.Equals(other.ItemToolbarPermissions);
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
            return Equals((ItemPermissions)obj);
        }

        /// <summary>
        /// Starts from an all-true instance and overwrites each flag, so the copy carries none of
        /// the original's subscribers and gets its own toolbar flags.
        /// </summary>
        public ItemPermissions Clone()
        {
            return new ItemPermissions
            {
                AllowOpacityChange = AllowOpacityChange,
                AllowRemoveOnLayoutChange = AllowRemoveOnLayoutChange,
                AllowZOrderChange = AllowZOrderChange,
                ItemToolbarPermissions = ItemToolbarPermissions.Clone()
            };
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Only the outer property name is raised; the name of the toolbar flag that changed is not
        /// passed on.
        /// </summary>
        private void ItemToolbarPermissions_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(nameof(ItemToolbarPermissions));
        }
    }
}
