using System.ComponentModel;

namespace Dalrivex.DesignAtoms.Model.Items
{
    /// <summary>
    /// What a user may change in a text item.
    /// </summary>
    public class TextPermissions : BasePermissions
    {
        private bool _allowChangeText;
        private bool _allowChangeFont;
        private bool _allowChangeFontSize;
        private bool _allowChangeFontColor;
        private bool _allowChangeTextAlignment;
        private bool _allowChangeTextBIU;
        private bool _allowChangeShadow;
        private bool _allowChangeStroke;
        private bool? _allowTextFormatting;
        private bool _allowChangeStrokeColor;

        public bool AllowChangeText
        {
            get { return _allowChangeText; }
            set
            {
                // Unchanged values raise no event.
                if (_allowChangeText == value)
                {
                    return;
                }

                _allowChangeText = value;
                OnPropertyChanged(nameof(AllowChangeText));
            }
        }

        public bool AllowChangeFont
        {
            get { return _allowChangeFont; }
            set
            {
                // Unchanged values raise no event.
                if (_allowChangeFont == value)
                {
                    return;
                }

                _allowChangeFont = value;
                OnPropertyChanged(nameof(AllowChangeFont));
            }
        }

        public bool AllowChangeFontSize
        {
            get { return _allowChangeFontSize; }
            set
            {
                // Unchanged values raise no event.
                if (_allowChangeFontSize == value)
                {
                    return;
                }

                _allowChangeFontSize = value;
                OnPropertyChanged(nameof(AllowChangeFontSize));
            }
        }

        public bool AllowChangeFontColor
        {
            get { return _allowChangeFontColor; }
            set
            {
                // Unchanged values raise no event.
                if (_allowChangeFontColor == value)
                {
                    return;
                }

                _allowChangeFontColor = value;
                OnPropertyChanged(nameof(AllowChangeFontColor));
            }
        }

        public bool AllowChangeTextAlignment
        {
            get { return _allowChangeTextAlignment; }
            set
            {
                // Unchanged values raise no event.
                if (_allowChangeTextAlignment == value)
                {
                    return;
                }

                _allowChangeTextAlignment = value;
                OnPropertyChanged(nameof(AllowChangeTextAlignment));
            }
        }

        public bool AllowChangeTextBIU
        {
            get { return _allowChangeTextBIU; }
            set
            {
                // Unchanged values raise no event.
                if (_allowChangeTextBIU == value)
                {
                    return;
                }

                _allowChangeTextBIU = value;
                OnPropertyChanged(nameof(AllowChangeTextBIU));
            }
        }

        public bool AllowChangeShadow
        {
            get { return _allowChangeShadow; }
            set
            {
                // Unchanged values raise no event.
                if (_allowChangeShadow == value)
                {
                    return;
                }

                _allowChangeShadow = value;
                OnPropertyChanged(nameof(AllowChangeShadow));
            }
        }

        public bool AllowChangeStroke
        {
            get { return _allowChangeStroke; }
            set
            {
                // Unchanged values raise no event.
                if (_allowChangeStroke == value)
                {
                    return;
                }

                _allowChangeStroke = value;
                OnPropertyChanged(nameof(AllowChangeStroke));
            }
        }

        /// <summary>
        /// Null until set: a template's frame config then decides.
        /// </summary>
        public bool? AllowTextFormatting
        {
            get { return _allowTextFormatting; }
            set
            {
                // Unchanged values raise no event.
                if (_allowTextFormatting == value)
                {
                    return;
                }

                _allowTextFormatting = value;
                OnPropertyChanged(nameof(AllowTextFormatting));
            }
        }

        public bool AllowChangeStrokeColor
        {
            get { return _allowChangeStrokeColor; }
            set
            {
                // Unchanged values raise no event.
                if (_allowChangeStrokeColor == value)
                {
                    return;
                }

                _allowChangeStrokeColor = value;
                OnPropertyChanged(nameof(AllowChangeStrokeColor));
            }
        }

        /// <summary>
        /// Every permission but AllowTextFormatting defaults to true.
        /// </summary>
        public TextPermissions() : this(true)
        {
        }

        public TextPermissions(bool defaultValue)
        {
            // No handler can be attached yet, so these assignments raise nothing.
            AllowChangeText = defaultValue;
            AllowChangeFont = defaultValue;
            AllowChangeFontSize = defaultValue;
            AllowChangeFontColor = defaultValue;
            AllowChangeTextAlignment = defaultValue;
            AllowChangeTextBIU = defaultValue;
            AllowChangeShadow = defaultValue;
            AllowChangeStroke = defaultValue;
            AllowChangeStrokeColor = defaultValue;
        }

        protected bool Equals(TextPermissions other)
        {
            return AllowChangeText.Equals(other.AllowChangeText)
                && AllowChangeFont.Equals(other.AllowChangeFont)
                && AllowChangeFontSize.Equals(other.AllowChangeFontSize)
                && AllowChangeFontColor.Equals(other.AllowChangeFontColor)
                && AllowChangeTextAlignment.Equals(other.AllowChangeTextAlignment)
                && AllowChangeTextBIU.Equals(other.AllowChangeTextBIU)
                && AllowChangeShadow.Equals(other.AllowChangeShadow)
                && AllowChangeStroke.Equals(other.AllowChangeStroke)
                && AllowTextFormatting.Equals(other.AllowTextFormatting)
                && AllowChangeStrokeColor.Equals(other.AllowChangeStrokeColor);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj.GetType() == GetType() && Equals((TextPermissions)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = 0;
                hashCode = (hashCode * 397) ^ AllowChangeText.GetHashCode();
                hashCode = (hashCode * 397) ^ AllowChangeFont.GetHashCode();
                hashCode = (hashCode * 397) ^ AllowChangeFontSize.GetHashCode();
                hashCode = (hashCode * 397) ^ AllowChangeFontColor.GetHashCode();
                hashCode = (hashCode * 397) ^ AllowChangeTextAlignment.GetHashCode();
                hashCode = (hashCode * 397) ^ AllowChangeTextBIU.GetHashCode();
                hashCode = (hashCode * 397) ^ AllowChangeShadow.GetHashCode();
                hashCode = (hashCode * 397) ^ AllowChangeStroke.GetHashCode();
                hashCode = (hashCode * 397) ^ AllowTextFormatting.GetHashCode();
                hashCode = (hashCode * 397) ^ AllowChangeStrokeColor.GetHashCode();
                return hashCode;
            }
        }

        /// <summary>
        /// MemberwiseClone also copies the PropertyChanged field. It is cleared so the copy does
        /// not notify the original's subscribers.
        /// </summary>
        public TextPermissions Clone()
        {
            var clone = (TextPermissions)MemberwiseClone();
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
            return new { AllowChangeText, AllowChangeFont, AllowChangeFontSize, AllowChangeFontColor, AllowChangeTextAlignment, AllowChangeTextBIU, AllowChangeShadow, AllowChangeStroke, AllowTextFormatting, AllowChangeStrokeColor };
        }
    }
}
