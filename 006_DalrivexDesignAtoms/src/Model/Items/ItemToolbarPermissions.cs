/*
 * Stores which toolbar buttons an item shows: delete, edit, select and handle. Edit and select
 * each have a nullable constraint that, when set, overrides the stored value on read without
 * replacing it, so clearing the constraint brings back the stored value. Setters compare and
 * notify against the stored value. Equality uses the effective values, and cloning copies both
 * layers.
 */
using System;

namespace Dalrivex.DesignAtoms.Model.Items
{
    using System.ComponentModel;

    public class ItemToolbarPermissions : BasePermissions
    {
        private bool _showDeleteButton;

        public bool ShowDeleteButton
        {
            get { return _showDeleteButton; }
            set
            {
                if (_showDeleteButton == value)
                {
                    return;
                }

                _showDeleteButton = value;
                OnPropertyChanged(nameof(ShowDeleteButton));
            }
        }

        /// <summary>
        /// A public field, so setting it raises no PropertyChanged. Example: stored true with
        /// constraint false reads false; setting the constraint to null makes it read true again.
        /// </summary>
        public bool? ShowEditButtonConstraint;
        private bool _showEditButton;

        public bool ShowEditButton
        {
            get { return ShowEditButtonConstraint ?? _showEditButton; }
            set
            {
                // The setter compares with the stored field, not the effective value, so it still
                // records and notifies while a constraint hides the result.
                if (_showEditButton == value)
                {
                    return;
                }

                _showEditButton = value;
                OnPropertyChanged(nameof(ShowEditButton));
            }
        }

        public bool? ShowSelectButtonConstraint;
        private bool _showSelectButton;        

        public bool ShowSelectButton
        {
            get { return ShowSelectButtonConstraint ?? _showSelectButton; }
            set
            {
                if (_showSelectButton == value)
                {
                    return;
                }

                _showSelectButton = value;
                OnPropertyChanged(nameof(ShowSelectButton));
            }
        }

        private bool _showHandleButton;

        public bool ShowHandleButton
        {
            get { return _showHandleButton; }
            set
            {
                if (_showHandleButton == value)
                {
                    return;
                }

                _showHandleButton = value;
                OnPropertyChanged(nameof(ShowHandleButton));
            }
        }

        public ItemToolbarPermissions() : this(true) { }

        public ItemToolbarPermissions(bool defaultValue)
        {
            ShowDeleteButton = defaultValue;
            ShowEditButton = defaultValue;
            ShowSelectButton = defaultValue;
            ShowHandleButton = defaultValue;
        }

        protected bool Equals(ItemToolbarPermissions other)
        {
            // Compares effective values, so objects whose stored values differ under the same
            // constraints are equal.
            return ShowDeleteButton.Equals(other.ShowDeleteButton)
                   && ShowSelectButton.Equals(other.ShowSelectButton)
                   && ShowEditButton.Equals(other.ShowEditButton)
                   && ShowHandleButton.Equals(other.ShowHandleButton);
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
            return Equals((ItemToolbarPermissions)obj);
        }

        /// <summary>
        /// Copies stored fields and constraints separately, so the clone reads the same values and
        /// keeps the stored layer underneath.
        /// </summary>
        public ItemToolbarPermissions Clone()
        {
            return new ItemToolbarPermissions
            {
                ShowDeleteButton = ShowDeleteButton,
                ShowSelectButton = _showSelectButton,
                ShowEditButton = _showEditButton,
                ShowEditButtonConstraint = ShowEditButtonConstraint,
                ShowSelectButtonConstraint = ShowSelectButtonConstraint,
                ShowHandleButton = _showHandleButton
            };
        }

        /// <summary>
        /// Exposes the raw stored fields and constraints rather than the effective values.
        /// ShowHandleButton has no constraint, so its property equals its field.
        /// </summary>
        public override object GetSimplifiedObject() =>
            new
            {
                _showDeleteButton,
                _showEditButton,
                _showSelectButton,
                ShowEditButtonConstraint,
                ShowSelectButtonConstraint,
                ShowHandleButton
            };

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
