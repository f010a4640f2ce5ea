/*
 * Adds an AllowShape toggle to the base violation settings, with change notification only when the
 * value changes, and includes it in equality and deep cloning.
 */
using Newtonsoft.Json;

namespace Dalrivex.DesignAtoms.Model.Items
{
    public class ShapeViolationSettings : ViolationSettings
    {
        private bool _allowShape;
        public bool AllowShape
        {
            get
            {
                return _allowShape;
            }
            set
            {
                if (_allowShape == value) return;
                _allowShape = value;
                OnPropertyChanged();
            }
        }

        public ShapeViolationSettings() : this(true)
        {
        }

        public ShapeViolationSettings(bool defaultValue) : base(defaultValue)
        {
            // Seeds AllowShape from the same default that the base constructor applies to its own
            // three toggles.
            AllowShape = defaultValue;
        }

        #region Equals

        protected bool Equals(ShapeViolationSettings other)
        {
            return base.Equals(other) && AllowShape.Equals(other.AllowShape);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((ShapeViolationSettings)obj);
        }

        #endregion

        /// <summary>
        /// Copies AllowShape onto the clone, which a subclass may already have created as its own
        /// type. The clone is then passed to the base, which copies the remaining flags.
        /// </summary>
        public override TItem DeepClone<TItem>(TItem clone = null)
        {
            if (clone == null)
            {
                clone = new ShapeViolationSettings() as TItem;
            }

            (clone as ShapeViolationSettings).AllowShape = AllowShape;

            return base.DeepClone(clone);
        }
    }
}
