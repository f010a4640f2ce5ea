/*
 * Combines SyncHandler's worker-thread handling with a measurement unit that defaults to Pixel.
 * Resolutions come from derived classes through the two abstract getters. The public Unit property
 * takes the inherited semaphore lock around the unlocked _Unit, which checks that the value is a
 * Unit enum member. _SaveUnit and _RestoreUnit let internal code switch units for a while and then
 * switch back.
 */
namespace Dalrivex.GraphicsMill
{
    public abstract class UnitConverterHandler :
        SyncHandler, IUnitConverter
    {

        /// <summary>
        /// The base SyncHandler constructor has already created the semaphore and worker. If the
        /// _Unit setter throws, the finally disposes the partly built object before the exception
        /// leaves the constructor.
        /// </summary>
        protected UnitConverterHandler(Unit unit)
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
        protected UnitConverterHandler()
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

        protected internal abstract float GetVerticalResolution();

        /// <summary>
        /// Unit is taken under the lock; internal code that already holds it uses _Unit, because a
        /// repeat Lock from the same thread throws.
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

        internal Unit _Unit
        {
            get
            {
                return m_enUnit;
            }
            set
            {
                Validator.ValidateEnum("unit", typeof(Unit), value);
                // Setting both fields means a later _RestoreUnit after a plain set keeps this
                // value.
                m_enOldUnit = value;
                m_enUnit = value;
            }
        }

        internal float _HorizontalResolution
        {
            get
            {
                return GetHorizontalResolution();
            }
        }

        internal float _VerticalResolution
        {
            get
            {
                return GetVerticalResolution();
            }
        }

        /// <summary>
        /// Keeps one level only. Starting from unit A, _SaveUnit(B) followed by _SaveUnit(Pixel)
        /// leaves B saved, so _RestoreUnit returns to B, not A.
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

        private protected Unit m_enUnit;
        private protected Unit m_enOldUnit;
    }
}
