/*
 * Stores three settings of a bitmap transform: a Matrix, a background color and an interpolation
 * mode. Each public property takes the base class lock, reads or writes an internal member, and
 * releases the lock in a finally block, so a setter that throws does not leave the lock held. The
 * internal accessors for the matrix and the background color reject null with
 * ArgumentNullException, so a failed set keeps the previous value. FreeResources forces
 * finalization immediately instead of waiting for the collector.
 */
using Dalrivex.GraphicsMill;
using System;
using System.Drawing;
using System.Web;
using System.Windows.Forms;

namespace Dalrivex.GraphicsMill.Transforms
{
    public sealed partial class ApplyMatrixTransform : BitmapTransform
    {
        /// <summary>
        /// Written by the _Transform setter only after its null check.
        /// </summary>
        private Dalrivex.GraphicsMill.Matrix m_pTransform;

        public sealed override void Dispose()
        {
            base.Dispose();
        }

        public Dalrivex.GraphicsMill.Matrix Transform
        {
            get
            {
                Dalrivex.GraphicsMill.Matrix RetVal = null;
                Lock();
                try
                {
                    RetVal = _Transform;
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
                    _Transform = value;
                }
                finally
                {
                    Unlock();
                }
            }
        }

        public Color BackgroundColor
        {
            get
            {
                // The null start value is never returned: the read either replaces it or throws,
                // and the exception passes out after Unlock has run.
                Dalrivex.GraphicsMill.Color RetVal = null;
                Lock();
                try
                {
                    RetVal = _BackgroundColor;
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
                    _BackgroundColor = value;
                }
                finally
                {
                    Unlock();
                }
            }
        }

        public InterpolationMode InterpolationMode
        {
            get
            {
                Dalrivex.GraphicsMill.InterpolationMode RetVal;
                Lock();
                try
                {
                    RetVal = _InterpolationMode;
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
                    _InterpolationMode = value;
                }
                finally
                {
                    Unlock();
                }
            }
        }

        /// <summary>
        /// Takes no lock itself; the public Transform property wraps it in Lock and Unlock.
        /// </summary>
        internal Dalrivex.GraphicsMill.Matrix _Transform
        {
            get
            {
                Dalrivex.GraphicsMill.Matrix RetVal__ = m_pTransform;
                return RetVal__;
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("transform");
                }
                m_pTransform = value;
            }
        }

        internal Dalrivex.GraphicsMill.Color _BackgroundColor
        {
            get
            {
                Dalrivex.GraphicsMill.Color RetVal__ = m_pBackgroundColor;
                return RetVal__;
            }
            set
            {
                // The exception's ParamName is "background", not the property name.
                if (value == null)
                {
                    throw new System.ArgumentNullException("background");
                }
                m_pBackgroundColor = value;
            }
        }

        public void FreeResources()
        {
            System.GC.SuppressFinalize(this);
            // Invoked through reflection, Finalize goes to this instance's own finalizer if it has
            // one; suppressing first keeps the collector from calling it again later.
            typeof(object).GetMethod("Finalize", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(this, null);
        }
    }
}
