/*
 * Root of the violation settings hierarchy, with three toggles for safety lines, bleed area and
 * region, each raising PropertyChanged only when its value changes. Subclasses add toggles and
 * extend equality, which requires an exact runtime type match. They also override DeepClone so
 * that each level creates its own type when no target is given, copies its own flags and defers to
 * its base for the rest. Clone starts that chain.
 */
using System.ComponentModel;
using Dalrivex.DesignAtoms.Model.Annotations;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace Dalrivex.DesignAtoms.Model.Items
{
	public class ViolationSettings : INotifyPropertyChanged
    {
        private bool _allowSafetyLines;
        public bool AllowSafetyLines
        {
            get { return _allowSafetyLines; }
            set
            {
                if (_allowSafetyLines == value) return;
                _allowSafetyLines = value;
                OnPropertyChanged();
            }
        }

        private bool _allowBleedArea;
        public bool AllowBleedArea
        {
            get { return _allowBleedArea; }
            set
            {
                if (_allowBleedArea == value) return;
                _allowBleedArea = value;
                OnPropertyChanged();
            }
        }

        private bool _allowRegion;
        public bool AllowRegion
        {
            get { return _allowRegion; }
            set
            {
                if (_allowRegion == value) return;
                _allowRegion = value;
                OnPropertyChanged();
            }
        }

        public ViolationSettings() : this(true)
        {
        }

        /// <summary>
        /// All three flags take the same default, and the parameterless constructor passes true.
        /// </summary>
        public ViolationSettings(bool defaultValue)
        {
            AllowSafetyLines = defaultValue;
            AllowRegion = defaultValue;
            AllowBleedArea = defaultValue;
        }

        #region Equals

        protected bool Equals(ViolationSettings other)
        {
            return AllowSafetyLines.Equals(other.AllowSafetyLines) 
                && AllowRegion.Equals(other.AllowRegion) 
                && AllowBleedArea.Equals(other.AllowBleedArea);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((ViolationSettings) obj);
        }

        #endregion

        /// <summary>
        /// Returns the same clone it was given after filling it, so subclasses can pass their own
        /// instance down the chain and get it back.
        /// </summary>
        public virtual TViolationSettings DeepClone<TViolationSettings>(TViolationSettings clone = null) where TViolationSettings : ViolationSettings
        {
            if (clone == null)
            {
                clone = new ViolationSettings() as TViolationSettings;
            }
            clone.AllowRegion = AllowRegion;
            clone.AllowSafetyLines = AllowSafetyLines;
            clone.AllowBleedArea = AllowBleedArea;

            return clone;
        }

        public ViolationSettings Clone()
        {
            // DeepClone is virtual, so this runs the most derived override. Cloning a
            // TextViolationSettings therefore returns a TextViolationSettings, typed as
            // ViolationSettings.
            return DeepClone<ViolationSettings>();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // CallerMemberName supplies the calling property's name, so each setter reports itself
            // without passing a string.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
