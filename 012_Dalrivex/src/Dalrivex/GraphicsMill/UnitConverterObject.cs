/*
 * Gives a LockableObject a measurement unit and horizontal and vertical resolutions, and converts
 * between pixels and that unit along either axis. Each public member takes the object's lock and
 * hands off to an underscore-prefixed internal counterpart that does the work without locking.
 * Resolutions are read and written through four abstract methods of the derived class. Conversions
 * pass the resolution, the value and the current unit to UnitConverter. Internal code that already
 * holds the lock must call the underscore members, because Lock throws ObjectLockedException when
 * the holding thread calls it again.
 */
namespace Dalrivex.GraphicsMill
{
    public abstract partial class UnitConverterObject :
        LockableObject, IUnitConverter
    {

        /// <summary>
        /// The Dispose in the finally runs only if the _Unit setter's validation throws, so a
        /// failed construction does not leave its semaphore open.
        /// </summary>
        protected UnitConverterObject(Unit unit)
        {
            bool flag;
            flag = false;
            try
            {
                _Unit = unit;
                flag = true;
            }
            finally
            {
                if (!flag)
                {
                    Dispose();
                }
            }
        }

        /// <summary>
        /// Same guarded pattern, starting in Pixel units.
        /// </summary>
        protected UnitConverterObject()
        {
            bool flag;
            flag = false;
            try
            {
                _Unit = Unit.Pixel;
                flag = true;
            }
            finally
            {
                if (!flag)
                {
                    Dispose();
                }
            }
        }

        protected internal abstract float GetHorizontalResolution();

        protected internal abstract void SetHorizontalResolution(float horizontalResolution);

        protected internal abstract float GetVerticalResolution();

        protected internal abstract void SetVerticalResolution(float verticalResolution);

        /// <summary>
        /// The getter and setter both hold the lock for the whole call into the abstract resolution
        /// method. A derived implementation therefore runs with the lock held and must not call
        /// public members of this object.
        /// </summary>
        public virtual float HorizontalResolution
        {
            get
            {
                float retValue;
                Lock();
                try
                {
                    retValue = _HorizontalResolution;
                }
                finally
                {
                    Unlock();
                }
                return retValue;
            }
            set
            {
                Lock();
                try
                {
                    _HorizontalResolution = value;
                }
                finally
                {
                    Unlock();
                }
            }
        }

        /// <summary>
        /// Same locking as HorizontalResolution, routed to the vertical get and set methods.
        /// </summary>
        public virtual float VerticalResolution
        {
            get
            {
                float retValue;
                Lock();
                try
                {
                    retValue = _VerticalResolution;
                }
                finally
                {
                    Unlock();
                }
                return retValue;
            }
            set
            {
                Lock();
                try
                {
                    _VerticalResolution = value;
                }
                finally
                {
                    Unlock();
                }
            }
        }

        /// <summary>
        /// Same lock-then-delegate pattern as the resolution properties. The Pixel initial value is
        /// replaced inside the try whenever Lock succeeds.
        /// </summary>
        public virtual Unit Unit
        {
            get
            {
                Unit retValue;
                retValue = Unit.Pixel;
                Lock();
                try
                {
                    retValue = _Unit;
                }
                finally
                {
                    Unlock();
                }
                return retValue;
            }
            set
            {
                Lock();
                try
                {
                    _Unit = value;
                }
                finally
                {
                    Unlock();
                }
            }
        }

        /// <summary>
        /// Each call locks and unlocks once; the underscore versions below do the same conversion
        /// without the lock.
        /// </summary>
        public float VerticalPixelsToUnits(int pixels)
        {
            float retValue;
            Lock();
            try
            {
                retValue = _VerticalPixelsToUnits(pixels);
            }
            finally
            {
                Unlock();
            }
            return retValue;
        }

        public float HorizontalPixelsToUnits(int pixels)
        {
            float retValue;
            Lock();
            try
            {
                retValue = _HorizontalPixelsToUnits(pixels);
            }
            finally
            {
                Unlock();
            }
            return retValue;
        }

        /// <summary>
        /// Returns a whole pixel count; the float from UnitConverter is rounded, not truncated.
        /// </summary>
        public int VerticalUnitsToPixels(float units)
        {
            int retValue;
            Lock();
            try
            {
                retValue = _VerticalUnitsToPixels(units);
            }
            finally
            {
                Unlock();
            }
            return retValue;
        }

        public int HorizontalUnitsToPixels(float units)
        {
            int retValue;
            Lock();
            try
            {
                retValue = _HorizontalUnitsToPixels(units);
            }
            finally
            {
                Unlock();
            }
            return retValue;
        }

        /// <summary>
        /// Unlocked bridges to the derived class's abstract resolution methods, used by both the
        /// public properties and the conversions.
        /// </summary>
        internal float _HorizontalResolution
        {
            get
            {
                return GetHorizontalResolution();
            }
            set
            {
                SetHorizontalResolution(value);
            }
        }

        internal float _VerticalResolution
        {
            get
            {
                return GetVerticalResolution();
            }
            set
            {
                SetVerticalResolution(value);
            }
        }

        internal Unit _Unit
        {
            get
            {
                return m_enUnit;
            }
            set
            {
                Validator.ValidateEnum("unit", typeof(Unit), value);
                // The saved unit is overwritten too, so _RestoreUnit after a plain set returns
                // this same value instead of an older one.
                m_enOldUnit = value;
                m_enUnit = value;
            }
        }

        /// <summary>
        /// Validation comes first, so an invalid unit changes neither field. With A current,
        /// _SaveUnit(B) leaves B current and A saved, and _RestoreUnit returns to A. Only one level
        /// is kept, so a second _SaveUnit before restoring replaces A.
        /// </summary>
        internal void _SaveUnit(Unit unit)
        {
            Validator.ValidateEnum("unit", typeof(Unit), unit);
            m_enOldUnit = m_enUnit;
            m_enUnit = unit;
        }

        /// <summary>
        /// Does not clear the saved unit, so repeated calls keep returning to the same value.
        /// </summary>
        internal void _RestoreUnit()
        {
            m_enUnit = m_enOldUnit;
        }

        /// <summary>
        /// Conversions between the current unit and pixels at the object's resolution; pixel
        /// results are rounded to the nearest pixel.
        /// </summary>
        internal float _HorizontalPixelsToUnits(int pixels)
        {
            // Uses whatever unit is current, including one switched in temporarily by _SaveUnit.
            return UnitConverter.ConvertPixelsToUnits(_HorizontalResolution, pixels, m_enUnit);
        }

        internal float _VerticalPixelsToUnits(int pixels)
        {
            // Same conversion along the vertical axis, using the resolution from
            // GetVerticalResolution.
            return UnitConverter.ConvertPixelsToUnits(_VerticalResolution, pixels, m_enUnit);
        }

        internal int _HorizontalUnitsToPixels(float units)
        {
            // Math.Round rounds halves to even by default, so 2.5 becomes 2 and 3.5 becomes 4.
            return (int)System.Math.Round(UnitConverter.ConvertUnitsToPixels(_HorizontalResolution, units, m_enUnit));
        }

        internal int _VerticalUnitsToPixels(float units)
        {
            return (int)System.Math.Round(UnitConverter.ConvertUnitsToPixels(_VerticalResolution, units, m_enUnit));
        }

        /// <summary>
        /// The current unit, and the unit _RestoreUnit returns to.
        /// </summary>
        private protected Unit m_enUnit;
        private protected Unit m_enOldUnit;
    }
}
