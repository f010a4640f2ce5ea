/*
 * Holds three barcode editing flags (type, content and color), each raising PropertyChanged only
 * when its value actually changes. The parameterless constructor sets the type and content flags
 * to true, and the color flag stays false unless it is set. Equality compares all three flags, and
 * Clone produces a copy with no subscribers. GetSimplifiedObject exposes the flags as a plain
 * anonymous object.
 */
using System.ComponentModel;

namespace Dalrivex.DesignAtoms.Model.Items
{
    public class BarcodePermissions:BasePermissions
    {
        private bool _allowChangeBarcodeType;
        private bool _allowChangeBarcodeContent;
        private bool _allowChangeBarcodeColor;

        public bool AllowChangeBarcodeType
        {
            get { return _allowChangeBarcodeType; }
            set
            {
                if (_allowChangeBarcodeType == value)
                {
                    return;
                }
                _allowChangeBarcodeType = value;
                OnPropertyChanged(nameof(AllowChangeBarcodeType));
            }
        }

        public bool AllowChangeBarcodeContent
        {
            get { return _allowChangeBarcodeContent; }
            set
            {
                if (_allowChangeBarcodeContent == value)
                {
                    return;
                }
                _allowChangeBarcodeContent = value;
                OnPropertyChanged(nameof(AllowChangeBarcodeContent));
            }
        }

        public BarcodePermissions() : this(true)
        {
        }

        /// <summary>
        /// Only type and content are initialised from defaultValue. The color flag keeps the bool
        /// default of false, so new BarcodePermissions(true) yields Type = true, Content = true,
        /// Color = false.
        /// </summary>
        public BarcodePermissions(bool defaultValue)
        {
            AllowChangeBarcodeType = defaultValue;
            AllowChangeBarcodeContent = defaultValue;
        }

        public bool AllowChangeBarcodeColor
        {
            get { return _allowChangeBarcodeColor; }
            set
            {
                if (_allowChangeBarcodeColor == value)
                {
                    return;
                }
                _allowChangeBarcodeColor = value;
                OnPropertyChanged(nameof(AllowChangeBarcodeColor));
            }
        }

        protected bool Equals(BarcodePermissions other)
        {
            // All three flags must match. The exact type check in Equals(object) runs before this
            // cast.
            return AllowChangeBarcodeType.Equals(other.AllowChangeBarcodeType) &&
                   AllowChangeBarcodeColor.Equals(other.AllowChangeBarcodeColor) &&
                   AllowChangeBarcodeContent.Equals(other.AllowChangeBarcodeContent);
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
            return obj.GetType() == GetType() && Equals((BarcodePermissions) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Only the content and type flags are mixed into the seed 67. Objects that differ
                // only in the color flag share a hash, and Equals still tells them apart.
                var hashCode = 67;
                hashCode = (hashCode * 397) ^ AllowChangeBarcodeContent.GetHashCode();
                hashCode = (hashCode * 397) ^ AllowChangeBarcodeType.GetHashCode();
                return hashCode;
            }
        }

        /// <summary>
        /// MemberwiseClone also copies the PropertyChanged delegate. It is cleared so the copy does
        /// not notify the source's subscribers.
        /// </summary>
        public BarcodePermissions Clone()
        { 
            var clone = (BarcodePermissions) MemberwiseClone();
            clone.PropertyChanged = null;
            return clone;
        }
        
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            // Null-conditional invoke: with no subscribers, for example on a fresh Clone, this
            // does nothing.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        
        public override object GetSimplifiedObject()
        {
            // Reads the backing fields into an anonymous object with the three flags and no event.
            return new {AllowChangeBarcodeType = _allowChangeBarcodeType, AllowChangeBarcodeContent = _allowChangeBarcodeContent, AllowChangeBarcodeColor = _allowChangeBarcodeColor};
        }
    }
}
