/*
 * Holds two flags that control whether a line's width and color may be changed. Both are allowed
 * by default, and PropertyChanged is raised only when one actually changes.
 */
using System;
using System.ComponentModel;

namespace Dalrivex.DesignAtoms.Model.Items
{
    public class LinePermissions : BasePermissions
    {
        private bool _allowChangeLineWidth;

        public bool AllowChangeLineWidth
        {
            get { return _allowChangeLineWidth; }
            set
            {
                if (_allowChangeLineWidth == value)
                {
                    return;
                }

                _allowChangeLineWidth = value;
                OnPropertyChanged(nameof(AllowChangeLineWidth));
            }
        }

        private bool _allowChangeLineColor;
        public bool AllowChangeLineColor
        {
            get { return _allowChangeLineColor; }
            set
            {
                if (_allowChangeLineColor == value)
                {
                    return;
                }

                _allowChangeLineColor = value;
                OnPropertyChanged(nameof(AllowChangeLineColor));
            }
        }

        public LinePermissions() : this(true) { }

        /// <summary>
        /// The setters are used, but no handler can be attached yet.
        /// </summary>
        public LinePermissions(bool defaultValue)
        {
            AllowChangeLineWidth = defaultValue;
            AllowChangeLineColor = defaultValue;
        }

        protected bool Equals(LinePermissions other)
        {
            return AllowChangeLineWidth.Equals(other.AllowChangeLineWidth) &&
                   AllowChangeLineColor.Equals(other.AllowChangeLineColor);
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
            return Equals((LinePermissions)obj);
        }

        public LinePermissions Clone()
        {
            // MemberwiseClone also copies the event's delegate field, which is then cleared.
            // Without that, the copy would notify the original's subscribers, such as the owning
            // LineItem.
            var clone = (LinePermissions)MemberwiseClone();
            clone.PropertyChanged = null;
            return clone;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Anonymous object holding the two raw flags.
        /// </summary>
        public override object GetSimplifiedObject() =>
            new
            {
                _allowChangeLineWidth,
                _allowChangeLineColor
            };
    }
}
