using System.ComponentModel;

namespace Dalrivex.DesignAtoms.Model.Items
{
    /// <summary>
    /// What a user may change in the outline and fill of an item.
    /// </summary>
    public class ShapePermissions : BasePermissions
    {
        private bool _allowChangeBorderWidth;
        private bool _allowChangeFillColor;
        private bool _allowChangeBorderColor;

        public bool AllowChangeBorderWidth
        {
            get { return _allowChangeBorderWidth; }
            set
            {
                // Unchanged values raise no event.
                if (_allowChangeBorderWidth == value)
                {
                    return;
                }

                _allowChangeBorderWidth = value;
                OnPropertyChanged(nameof(AllowChangeBorderWidth));
            }
        }

        public bool AllowChangeFillColor
        {
            get { return _allowChangeFillColor; }
            set
            {
                // Unchanged values raise no event.
                if (_allowChangeFillColor == value)
                {
                    return;
                }

                _allowChangeFillColor = value;
                OnPropertyChanged(nameof(AllowChangeFillColor));
            }
        }

        public bool AllowChangeBorderColor
        {
            get { return _allowChangeBorderColor; }
            set
            {
                // Unchanged values raise no event.
                if (_allowChangeBorderColor == value)
                {
                    return;
                }

                _allowChangeBorderColor = value;
                OnPropertyChanged(nameof(AllowChangeBorderColor));
            }
        }

        /// <summary>
        /// Every permission defaults to true.
        /// </summary>
        public ShapePermissions() : this(true)
        {
        }

        public ShapePermissions(bool defaultValue)
        {
            // No handler can be attached yet, so these assignments raise nothing.
            AllowChangeBorderWidth = defaultValue;
            AllowChangeFillColor = defaultValue;
            AllowChangeBorderColor = defaultValue;
        }

        protected bool Equals(ShapePermissions other)
        {
            return AllowChangeBorderWidth.Equals(other.AllowChangeBorderWidth)
                && AllowChangeFillColor.Equals(other.AllowChangeFillColor)
                && AllowChangeBorderColor.Equals(other.AllowChangeBorderColor);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj.GetType() == GetType() && Equals((ShapePermissions)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = 0;
                hashCode = (hashCode * 397) ^ AllowChangeBorderWidth.GetHashCode();
                hashCode = (hashCode * 397) ^ AllowChangeFillColor.GetHashCode();
                hashCode = (hashCode * 397) ^ AllowChangeBorderColor.GetHashCode();
                return hashCode;
            }
        }

        /// <summary>
        /// MemberwiseClone also copies the PropertyChanged field. It is cleared so the copy does
        /// not notify the original's subscribers.
        /// </summary>
        public ShapePermissions Clone()
        {
            var clone = (ShapePermissions)MemberwiseClone();
            clone.PropertyChanged = null;
            return clone;
        }

        public new event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public override object GetSimplifiedObject()
        {
            return new { AllowChangeBorderWidth, AllowChangeFillColor, AllowChangeBorderColor };
        }
    }
}
