using System.ComponentModel;

namespace Dalrivex.DesignAtoms.Model.Items
{
    /// <summary>
    /// Whether an item is left out of the print output (NoPrint) or of the editor view (NoShow).
    /// </summary>
    public class VisualizationPermissions : BasePermissions
    {
        private bool _noPrint;
        private bool _noShow;

        public bool NoPrint
        {
            get { return _noPrint; }
            set
            {
                // Unchanged values raise no event.
                if (_noPrint == value)
                {
                    return;
                }

                _noPrint = value;
                OnPropertyChanged(nameof(NoPrint));
            }
        }

        public bool NoShow
        {
            get { return _noShow; }
            set
            {
                // Unchanged values raise no event.
                if (_noShow == value)
                {
                    return;
                }

                _noShow = value;
                OnPropertyChanged(nameof(NoShow));
            }
        }

        /// <summary>
        /// Every permission defaults to false.
        /// </summary>
        public VisualizationPermissions() : this(false)
        {
        }

        public VisualizationPermissions(bool defaultValue)
        {
            // No handler can be attached yet, so these assignments raise nothing.
            NoPrint = defaultValue;
            NoShow = defaultValue;
        }

        protected bool Equals(VisualizationPermissions other)
        {
            return NoPrint.Equals(other.NoPrint)
                && NoShow.Equals(other.NoShow);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj.GetType() == GetType() && Equals((VisualizationPermissions)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = 0;
                hashCode = (hashCode * 397) ^ NoPrint.GetHashCode();
                hashCode = (hashCode * 397) ^ NoShow.GetHashCode();
                return hashCode;
            }
        }

        /// <summary>
        /// MemberwiseClone also copies the PropertyChanged field. It is cleared so the copy does
        /// not notify the original's subscribers.
        /// </summary>
        public VisualizationPermissions Clone()
        {
            var clone = (VisualizationPermissions)MemberwiseClone();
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
            return new { NoPrint, NoShow };
        }
    }
}
