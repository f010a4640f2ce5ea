/*
 * Extends shape violation settings with toggles for text crop and in-place text, each raising
 * PropertyChanged only when it changes. The constructor seeds both from the same default as the
 * inherited toggles. DeepClone copies them first, and the base chain then copies AllowShape and
 * the general flags onto the same clone.
 */
using Newtonsoft.Json;

namespace Dalrivex.DesignAtoms.Model.Items
{
    public class TextViolationSettings : ShapeViolationSettings
    {
        private bool _allowTextCrop;

        public bool AllowTextCrop
        {
            get { return _allowTextCrop; }
            set
            {
                if (_allowTextCrop == value) return;
                _allowTextCrop = value;
                OnPropertyChanged();
            }
        }

        private bool _allowInPlaceText;

        public bool AllowInPlaceText
        {
            get { return _allowInPlaceText; }
            set
            {
                if (_allowInPlaceText == value) return;
                _allowInPlaceText = value;
                OnPropertyChanged();
            }
        }

        public TextViolationSettings() : this(true)
        {
        }

        /// <summary>
        /// For example, new TextViolationSettings(false) leaves all six toggles false: the three
        /// from ViolationSettings, AllowShape, and the two here.
        /// </summary>
        public TextViolationSettings(bool defaultValue) : base(defaultValue)
        {
            AllowTextCrop = defaultValue;
            AllowInPlaceText = defaultValue;
        }

        #region Equals

        protected bool Equals(TextViolationSettings other)
        {
            return base.Equals(other) && AllowTextCrop.Equals(other.AllowTextCrop) &&
                   AllowInPlaceText.Equals(other.AllowInPlaceText);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((TextViolationSettings) obj);
        }

        #endregion

        public override TItem DeepClone<TItem>(TItem clone = null)
        {
            if (clone == null)
            {
                clone = new TextViolationSettings() as TItem;
            }

            // The as cast yields null when the given clone is a ViolationSettings of another type,
            // and the next line then throws NullReferenceException.
            var textViolationSettings = clone as TextViolationSettings;
            textViolationSettings.AllowTextCrop = AllowTextCrop;
            textViolationSettings.AllowInPlaceText = AllowInPlaceText;

            return base.DeepClone(clone);
        }
    }
}
