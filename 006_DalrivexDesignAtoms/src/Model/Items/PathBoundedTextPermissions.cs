/*
 * Holds a single switch for whether the user may change the column count of path-bounded text. Its
 * setter raises PropertyChanged only when the value actually changes. Instances compare by value,
 * and Clone does not carry over subscribers.
 */
using System.ComponentModel;

namespace Dalrivex.DesignAtoms.Model.Items
{
    /// <summary>
    /// Class describing the user's allowance to change the number of text columns.
    /// </summary>
    public class PathBoundedTextPermissions : BasePermissions
    {
        private bool _allowChangeColumnCount;

        /// <summary>
        /// Determines whether the user can change the number of columns.
        /// </summary>
        public bool AllowChangeColumnCount
        {
            get => _allowChangeColumnCount;
            set
            {
                if (_allowChangeColumnCount == value)
                {
                    return;
                }
                _allowChangeColumnCount = value;
                OnPropertyChanged(nameof(AllowChangeColumnCount));
            }
        }

        /// <summary>
        /// A new instance allows the change unless false is passed.
        /// </summary>
        public PathBoundedTextPermissions() : this(true)
        {
        }

        public PathBoundedTextPermissions(bool defaultValue)
        {
            AllowChangeColumnCount = defaultValue;
        }

        protected bool Equals(PathBoundedTextPermissions other)
        {
            return AllowChangeColumnCount.Equals(other.AllowChangeColumnCount);
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            return obj.GetType() == GetType() && Equals((PathBoundedTextPermissions)obj);
        }

        public PathBoundedTextPermissions Clone()
        {
            var clone = (PathBoundedTextPermissions)MemberwiseClone();
            // MemberwiseClone copies the event's delegate field, so it is cleared to keep the
            // original's subscribers off the copy.
            clone.PropertyChanged = null;
            return clone;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public override object GetSimplifiedObject()
        {
            // The anonymous object's member is named after the backing field.
            return new {_allowChangeColumnCount};
        }
    }
}
