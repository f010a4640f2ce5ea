/*
 * A rectangle vector object that adds an optional rotated clip rectangle, two clip flags and a
 * clip permission object. The constructors set the defaults: clipping on stop-change is on,
 * masking outside the clip is off, and the permission is a new Permission(false). Clone copies the
 * permission apart from the base clone. Swapping the permission reference raises a change
 * notification.
 */
using Dalrivex.GraphicsMill.AjaxControls.VectorObjects.Math;
namespace Dalrivex.GraphicsMill.AjaxControls.VectorObjects
{
    #region ClipVObject

    public abstract class ClipVObject : RectangleVObject
    {
        private IPermission _clipPermissions;

        /// <summary>
        /// Starts at the origin, with minDimension for both width and height.
        /// </summary>
        public ClipVObject()
            : this(0F, 0F, minDimension, minDimension)
        {
        }

        public ClipVObject(float left, float top, float width, float height)
            : base(left, top, width, height)
        {
            ClipOnStopChange = true;
            MaskRegionOutOfClip = false;
            // Goes through the property setter, so OnChanged already fires during construction.
            ClipPermissions = new Permission(false);
        }

        /// <summary>
        /// Replaces the permission reference that base.Clone left with the result of cloning it.
        /// </summary>
        public new object Clone()
        {
            ClipVObject clipVObject = (base.Clone() as ClipVObject);
            clipVObject._clipPermissions = _clipPermissions.Clone() as Permission;
            return clipVObject;
        }

        public RotatedRectangleF Clip { get; set; }

        public bool MaskRegionOutOfClip { get; set; }

        public bool ClipOnStopChange { get; set; }

        public IPermission ClipPermissions
        {
            get
            {
                return _clipPermissions;
            }
            set
            {
                // Compares by reference: assigning the same instance again raises no OnChanged.
                if (_clipPermissions != value)
                {
                    _clipPermissions = value;
                    OnChanged();
                }
            }
        }
    }

    #endregion
}
