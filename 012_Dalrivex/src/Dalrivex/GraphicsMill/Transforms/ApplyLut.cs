/*
 * Stores the Lut object that a per-channel bitmap transform uses, behind a public Lut property
 * that takes the base class lock around a null-checked internal accessor. Setting null throws
 * ArgumentNullException and keeps the previous table. FreeResources runs finalization at once
 * instead of leaving it to the collector.
 */
using Dalrivex.GraphicsMill;
using System;
using System.Web;
using System.Windows.Forms;

namespace Dalrivex.GraphicsMill.Transforms
{
    public sealed class ApplyLut : PerChannelBitmapTransform
    {
        /// <summary>
        /// Stays null until Lut is first set, since nothing else in this class assigns it, so the
        /// getter can return null before then.
        /// </summary>
        private Dalrivex.GraphicsMill.Lut m_pLut;

        public sealed override void Dispose()
        {
            base.Dispose();
        }

        public Dalrivex.GraphicsMill.Lut Lut
        {
            get
            {
                Dalrivex.GraphicsMill.Lut RetVal = null;
                Lock();
                try
                {
                    RetVal = _Lut;
                }
                finally
                {
                    Unlock();
                }
                return RetVal;
            }
            set
            {
                Lock();
                try
                {
                    _Lut = value;
                }
                finally
                {
                    Unlock();
                }
            }
        }

        internal Dalrivex.GraphicsMill.Lut _Lut
        {
            get
            {
                Dalrivex.GraphicsMill.Lut RetVal__ = m_pLut;
                return RetVal__;
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("lut");
                }
                m_pLut = value;
            }
        }

        public void FreeResources()
        {
            System.GC.SuppressFinalize(this);
            // Reflection dispatches Finalize virtually, so this instance's own finalizer runs now;
            // the SuppressFinalize above stops the collector from running it a second time.
            typeof(object).GetMethod("Finalize", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(this, null);
        }
    }
}
