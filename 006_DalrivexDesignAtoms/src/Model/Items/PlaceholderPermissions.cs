using System.ComponentModel;

namespace Dalrivex.DesignAtoms.Model.Items
{
    /// <summary>
    /// What a user may do with a placeholder and its content.
    /// </summary>
    public class PlaceholderPermissions : BasePermissions
    {
        private bool _allowEditContent;
        private bool _showSelectButton;
        private bool _showHandleButton;
        private bool _showDoneButton;

        public bool AllowEditContent
        {
            get { return _allowEditContent; }
            set
            {
                // Unchanged values raise no event.
                if (_allowEditContent == value)
                {
                    return;
                }

                _allowEditContent = value;
                OnPropertyChanged(nameof(AllowEditContent));
            }
        }

        public bool ShowSelectButton
        {
            get { return _showSelectButton; }
            set
            {
                // Unchanged values raise no event.
                if (_showSelectButton == value)
                {
                    return;
                }

                _showSelectButton = value;
                OnPropertyChanged(nameof(ShowSelectButton));
            }
        }

        public bool ShowHandleButton
        {
            get { return _showHandleButton; }
            set
            {
                // Unchanged values raise no event.
                if (_showHandleButton == value)
                {
                    return;
                }

                _showHandleButton = value;
                OnPropertyChanged(nameof(ShowHandleButton));
            }
        }

        public bool ShowDoneButton
        {
            get { return _showDoneButton; }
            set
            {
                // Unchanged values raise no event.
                if (_showDoneButton == value)
                {
                    return;
                }

                _showDoneButton = value;
                OnPropertyChanged(nameof(ShowDoneButton));
            }
        }

        /// <summary>
        /// Every permission defaults to true.
        /// </summary>
        public PlaceholderPermissions() : this(true)
        {
        }

        public PlaceholderPermissions(bool defaultValue)
        {
            // No handler can be attached yet, so these assignments raise nothing.
            AllowEditContent = defaultValue;
            ShowSelectButton = defaultValue;
            ShowHandleButton = defaultValue;
            ShowDoneButton = defaultValue;
        }

        protected bool Equals(PlaceholderPermissions other)
        {
            return AllowEditContent.Equals(other.AllowEditContent)
                && ShowSelectButton.Equals(other.ShowSelectButton)
                && ShowHandleButton.Equals(other.ShowHandleButton)
                && ShowDoneButton.Equals(other.ShowDoneButton);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj.GetType() == GetType() && Equals((PlaceholderPermissions)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = 0;
                hashCode = (hashCode * 397) ^ AllowEditContent.GetHashCode();
                hashCode = (hashCode * 397) ^ ShowSelectButton.GetHashCode();
                hashCode = (hashCode * 397) ^ ShowHandleButton.GetHashCode();
                hashCode = (hashCode * 397) ^ ShowDoneButton.GetHashCode();
                return hashCode;
            }
        }

        /// <summary>
        /// MemberwiseClone also copies the PropertyChanged field. It is cleared so the copy does
        /// not notify the original's subscribers.
        /// </summary>
        public PlaceholderPermissions Clone()
        {
            var clone = (PlaceholderPermissions)MemberwiseClone();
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
            return new { AllowEditContent, ShowSelectButton, ShowHandleButton, ShowDoneButton };
        }
    }
}
