/*
 * Extends shape violation settings with an image quality toggle that raises PropertyChanged only
 * when its value changes, and includes it in equality and deep cloning.
 */
using Newtonsoft.Json;

namespace Dalrivex.DesignAtoms.Model.Items
{
    public class ImageViolationSettings : ShapeViolationSettings
    {
        private bool _allowImageQuality;
        public bool AllowImageQuality
        {
            get { return _allowImageQuality; }
            set
            {
                if (_allowImageQuality == value) return;
                _allowImageQuality = value;
                OnPropertyChanged();
            }
        }

        public ImageViolationSettings() : this(true)
        {
        }

        /// <summary>
        /// One default value seeds every toggle: the inherited ones through the base constructor
        /// chain, and AllowImageQuality here.
        /// </summary>
        public ImageViolationSettings(bool defaultValue) : base(defaultValue)
        {
            AllowImageQuality = defaultValue;
        }

        #region Equals

        protected bool Equals(ImageViolationSettings other)
        {
            return base.Equals(other) && AllowImageQuality.Equals(other.AllowImageQuality);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((ImageViolationSettings) obj);
        }

        #endregion

        /// <summary>
        /// Creates an ImageViolationSettings when no target is given and copies its own flag. It
        /// then lets the base chain copy the inherited flags onto the same object.
        /// </summary>
        public override TItem DeepClone<TItem>(TItem clone = null)
        {
            if (clone == null)
            {
                clone = new ImageViolationSettings() as TItem;
            }

            (clone as ImageViolationSettings).AllowImageQuality = AllowImageQuality;

            return base.DeepClone(clone);
        }
    }
}
