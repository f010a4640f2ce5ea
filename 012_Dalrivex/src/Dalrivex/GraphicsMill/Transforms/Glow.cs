/*
 * Stores four settings of a bitmap transform: a color, an intensity, a radius and a flag for
 * enlarging to fit. Every public property follows one pattern: take the base class lock, access an
 * internal member, and release the lock in finally, so an exception from a setter cannot leave the
 * lock held. Of the accessors shown here, _GlowColor checks its input, throwing
 * ArgumentNullException on null and keeping the previous color. FreeResources triggers
 * finalization immediately.
 */
using Dalrivex.GraphicsMill;
using System;
using System.Drawing;
using System.Web;
using System.Windows.Forms;

namespace Dalrivex.GraphicsMill.Transforms
{
    public sealed partial class Glow : BitmapTransform
    {
        public sealed override void Dispose()
        {
            base.Dispose();
        }

        public Color GlowColor
        {
            get
            {
                Dalrivex.GraphicsMill.Color RetVal = null;
                Lock();
                try
                {
                    RetVal = _GlowColor;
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
                    _GlowColor = value;
                }
                finally
                {
                    Unlock();
                }
            }
        }

        public float Intensity
        {
            get
            {
                // The 0 is never returned: either the value of _Intensity replaces it or the read
                // throws.
                float RetVal = 0;
                Lock();
                try
                {
                    RetVal = _Intensity;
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
                    _Intensity = value;
                }
                finally
                {
                    Unlock();
                }
            }
        }

        public float Radius
        {
            get
            {
                float RetVal = 0;
                Lock();
                try
                {
                    RetVal = _Radius;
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
                    _Radius = value;
                }
                finally
                {
                    Unlock();
                }
            }
        }

        public bool EnlargeToFit
        {
            // Marshals the returned bool as a single byte when the getter is called across an
            // unmanaged boundary, instead of the default wider boolean form.
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                bool RetVal = false;
                Lock();
                try
                {
                    RetVal = _EnlargeToFit;
                }
                finally
                {
                    Unlock();
                }
                return RetVal;
            }
            // Applies the same one-byte marshaling to the incoming value.
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            set
            {
                Lock();
                try
                {
                    _EnlargeToFit = value;
                }
                finally
                {
                    Unlock();
                }
            }
        }

        /// <summary>
        /// Rejects null with an ArgumentNullException named glowColor before storing, so a null set
        /// through GlowColor leaves the stored color as it was.
        /// </summary>
        internal Dalrivex.GraphicsMill.Color _GlowColor
        {
            get
            {
                Dalrivex.GraphicsMill.Color RetVal__ = m_pGlowColor;
                return RetVal__;
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("glowColor");
                }
                m_pGlowColor = value;
            }
        }

        public void FreeResources()
        {
            System.GC.SuppressFinalize(this);
            // Reflection dispatches Finalize to this instance's own finalizer and runs it now;
            // SuppressFinalize above keeps the collector from running it again.
            typeof(object).GetMethod("Finalize", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(this, null);
        }
    }
}
