/*
 * Holds the group-level permissions to ungroup, select nested items and replace content. Each has
 * a stored value and an optional nullable constraint. The getter returns the constraint when it
 * has a value and the stored value otherwise, while the setter only writes the stored value and
 * raises PropertyChanged when that value changes. Equality uses the effective values, and the
 * simplified object exposes the stored ones.
 */
using System.ComponentModel;

namespace Dalrivex.DesignAtoms.Model.Items
{
    public class GroupItemPermissions : BasePermissions
	{
		/// <summary>
		/// When it has a value, this overrides the stored value in AllowUngroup's getter; null
		/// leaves the stored value in effect.
		/// </summary>
		public bool? AllowUngroupConstraint;
		public bool _allowUngroup;

		public bool? AllowSelectNestedItemsConstraint;
        public bool _allowSelectNestedItems;

        public bool? AllowReplaceContentConstraint;
        private bool _allowReplaceContent;

		public GroupItemPermissions() : this(true)
		{
		}
		/// <summary>
		/// All three permissions start at the same value, and the parameterless form uses true.
		/// </summary>
		public GroupItemPermissions(bool defaultValue)
		{
			AllowReplaceContent = defaultValue;
			AllowUngroup = defaultValue;
			AllowSelectNestedItems = defaultValue;
		}

		public bool AllowUngroup
		{
			// Example: with AllowUngroupConstraint set to false, setting AllowUngroup to true
			// stores true and raises the event, but the getter still returns false.
			get { return AllowUngroupConstraint ?? _allowUngroup; }
			set
			{
			    // The check runs against the stored field, not the constrained value.
			    if (_allowUngroup == value)
			        return;
                
                _allowUngroup = value;
				OnPropertyChanged("AllowUngroup");
			}
		}

		public bool AllowSelectNestedItems
        {
			get { return AllowSelectNestedItemsConstraint ?? _allowSelectNestedItems; }
            set
            {
                if (_allowSelectNestedItems == value)
                    return;

                _allowSelectNestedItems = value;
                OnPropertyChanged("AllowSelectNestedItems");
            }
        }

		public bool AllowReplaceContent
		{
			get { return AllowReplaceContentConstraint ?? _allowReplaceContent; }
			set
			{
			    if (_allowReplaceContent == value)
			        return;

                _allowReplaceContent = value;
				OnPropertyChanged("AllowReplaceContent");
			}
		}

		public override object GetSimplifiedObject()
		{
			// Reads the backing fields, so constraints do not show up in this object.
			return new
				{
					AllowReplaceContent = this._allowReplaceContent,
					AllowUngroup = this._allowUngroup,
					AllowSelectNestedItems = this._allowSelectNestedItems,
				};
		}

		protected bool Equals(GroupItemPermissions other)
	    {
			// Compares the constrained values, so two objects with different stored values can
			// still be equal when their constraints agree.
			return AllowReplaceContent.Equals(other.AllowReplaceContent) && AllowSelectNestedItems.Equals(other.AllowSelectNestedItems) && AllowUngroup.Equals(other.AllowUngroup);
	    }

	    public override bool Equals(object obj)
	    {
		    if (ReferenceEquals(null, obj))
			    return false;
		    if (ReferenceEquals(this, obj))
			    return true;
		    if (obj.GetType() != GetType())
			    return false;
		    return Equals((GroupItemPermissions) obj);
	    }

		public GroupItemPermissions Clone()
		{
			// The shallow copy keeps the constraints but not the PropertyChanged subscribers of
			// the source.
			var clone = (GroupItemPermissions) MemberwiseClone();
			clone.PropertyChanged = null;
			return clone;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string name)
		{
			var handler = this.PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(name));
		}
	}
}
