/*
 * Holds the on/off switches that control whether a design object may be deleted, moved along each
 * axis, rotated, dragged and resized, and reports each change through PropertyChanged. Each flag
 * setter raises the notification only when the stored value actually changes. The nested
 * ResizeGripsPermissions object is watched, and its own change notifications are re-raised by this
 * object under their original property names. Equality compares the five flags and the resize
 * grips by value. Clone produces a copy with no subscribers, whose resize grips are a separate
 * clone wired back to the copy.
 */
using System;
using System.ComponentModel;

namespace Dalrivex.DesignAtoms.Model.Items
{
    /// <summary>
    /// Class describes user can resize or rotate an object.
    /// </summary>
    public class ManipulationPermissions : BasePermissions
    {
        private bool _allowDelete;
        private bool _allowMoveHorizontal;
        private bool _allowMoveVertical;
        private bool _allowRotate;
        private bool _allowDragAndDrop;
        /// <summary>
        /// Assigned by both constructors; the setter rejects null.
        /// </summary>
        private ResizeGripsPermissions _resizeGrips;

        /// <summary>
        /// Allow user-deleting the object
        /// </summary>
        public bool AllowDelete
        {
            get => _allowDelete;
            set
            {
                // Assigning the current value returns early, so PropertyChanged fires only on a
                // real change; the other flag setters follow the same pattern.
                if (_allowDelete == value)
                {
                    return;
                }
                _allowDelete = value;
                OnPropertyChanged(nameof(AllowDelete));
            }
        }

        /// <summary>
        /// Allow user-move for Horizontal
        /// </summary>
        public bool AllowMoveHorizontal
        {
            get => _allowMoveHorizontal;
            set
            {
                if (_allowMoveHorizontal == value)
                {
                    return;
                }
                _allowMoveHorizontal = value;
                OnPropertyChanged(nameof(AllowMoveHorizontal));
            }
        }

        /// <summary>
        /// Allow user-move for Vertical
        /// </summary>
        public bool AllowMoveVertical
        {
            get => _allowMoveVertical;
            set
            {
                if (_allowMoveVertical == value)
                {
                    return;
                }
                _allowMoveVertical = value;
                OnPropertyChanged(nameof(AllowMoveVertical));
            }
        }

        /// <summary>
        /// Allow user-rotating the object
        /// </summary>
        public bool AllowRotate
        {
            get => _allowRotate;
            set
            {
                if (_allowRotate == value)
                {
                    return;
                }
                _allowRotate = value;
                OnPropertyChanged(nameof(AllowRotate));
            }
        }

        /// <summary>
        /// Allow user-drag and drop the object
        /// </summary>
        public bool AllowDragAndDrop
        {
            get => _allowDragAndDrop;

            set
            {
                if (_allowDragAndDrop == value)
                {
                    return;
                }
                _allowDragAndDrop = value;
                OnPropertyChanged(nameof(AllowDragAndDrop));
            }
        }

        /// <summary>
        /// Determines whether the object can be resized by user
        /// </summary>
        public ResizeGripsPermissions ResizeGrips
        {
            get => _resizeGrips;
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException($"{nameof(ResizeGrips)} cannot be null");
                }
                // Static object.Equals compares by value here, so an equal but distinct instance
                // is not stored and the existing one stays subscribed.
                if (Equals(_resizeGrips, value))
                {
                    return;
                }
                // The old grips object is detached first so its later changes no longer reach this
                // object.
                if (_resizeGrips != null)
                {
                    _resizeGrips.PropertyChanged -= ResizeGrips_PropertyChanged;
                }
                _resizeGrips = value;
                _resizeGrips.PropertyChanged += ResizeGrips_PropertyChanged;
                OnPropertyChanged(nameof(ResizeGrips));
            }
        }

        /// <summary>
        /// A default instance permits every manipulation.
        /// </summary>
        public ManipulationPermissions() : this(true)
        {
        }

        public ManipulationPermissions(bool defaultValue)
        {
            // Fields start false, so with defaultValue false these setters return early without
            // notifying; ResizeGrips is always given a fresh object and subscribed.
            AllowDelete = defaultValue;
            AllowMoveHorizontal = defaultValue;
            AllowMoveVertical = defaultValue;
            AllowRotate = defaultValue;
            AllowDragAndDrop = defaultValue;
            ResizeGrips = new ResizeGripsPermissions(defaultValue);
        }

        /// <summary>
        /// Re-raises with the inner property name, so listeners receive ResizeGripsPermissions
        /// property names rather than "ResizeGrips".
        /// </summary>
        private void ResizeGrips_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(e.PropertyName);
        }

        /// <summary>
        /// Resize grips match if both are null, or if this one is set and equals the other's.
        /// </summary>
        protected bool Equals(ManipulationPermissions other)
        {
            return _allowDelete.Equals(other._allowDelete) &&
                   _allowMoveHorizontal.Equals(other._allowMoveHorizontal) &&
                   _allowMoveVertical.Equals(other._allowMoveVertical) &&
                   _allowRotate.Equals(other._allowRotate) &&
                   _allowDragAndDrop.Equals(other._allowDragAndDrop) &&
                   (Equals(_resizeGrips, null) && Equals(other._resizeGrips, null) ||
                    !Equals(_resizeGrips, null) && _resizeGrips.Equals(other._resizeGrips));
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // The runtime types must match exactly before the value comparison runs, so a subclass
            // instance never equals a plain ManipulationPermissions.
            return obj.GetType() == GetType() && Equals((ManipulationPermissions)obj);
        }

        public ManipulationPermissions Clone()
        {
            var result = (ManipulationPermissions)MemberwiseClone();
            // MemberwiseClone copies the event's delegate field, so it is cleared to keep the
            // original's subscribers off the copy.
            result.PropertyChanged = null;
            if (!Equals(ResizeGrips, null))
            {
                // Otherwise the copy would share the grips object, which is wired only to the
                // original's handler; the copy gets its own grips clone that forwards changes to
                // the copy.
                result._resizeGrips = (ResizeGripsPermissions)ResizeGrips.Clone();
                result._resizeGrips.PropertyChanged += result.ResizeGrips_PropertyChanged;
            }

            return result;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public override object GetSimplifiedObject()
        {
            // The anonymous object's member names are the field names, leading underscore
            // included.
            return new {_allowDelete, _allowMoveHorizontal, _allowMoveVertical, _allowRotate, _allowDragAndDrop, _resizeGrips};
        }
    }
}
