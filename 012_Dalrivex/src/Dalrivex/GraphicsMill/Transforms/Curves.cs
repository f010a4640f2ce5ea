/*
 * Stores an array of PointF values for a per-channel bitmap transform behind a Points property
 * that locks around a null-checked internal accessor. Both the getter and the setter pass the
 * array reference through rather than a copy, so changing its elements afterwards changes the
 * stored points without the lock or the null check.
 */
using Dalrivex.GraphicsMill;
using System;
using System.Drawing;
using System.Web;
using System.Windows.Forms;

namespace Dalrivex.GraphicsMill.Transforms
{
    public sealed class Curves : PerChannelBitmapTransform
    {
        /// <summary>
        /// Null until Points is first assigned; assigning null throws and keeps the old array.
        /// </summary>
        private System.Drawing.PointF[] m_pPoints;

        public sealed override void Dispose()
        {
            base.Dispose();
        }

        public System.Drawing.PointF[] Points
        {
            get
            {
                System.Drawing.PointF[] RetVal = null;
                Lock();
                try
                {
                    RetVal = _Points;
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
                    _Points = value;
                }
                finally
                {
                    Unlock();
                }
            }
        }

        internal System.Drawing.PointF[] _Points
        {
            get
            {
                System.Drawing.PointF[] RetVal__ = m_pPoints;
                return RetVal__;
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("points");
                }
                m_pPoints = value;
            }
        }

        public void FreeResources()
        {
            System.GC.SuppressFinalize(this);
            // Runs this instance's finalizer now through reflection; the earlier SuppressFinalize
            // keeps the collector from repeating it.
            typeof(object).GetMethod("Finalize", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(this, null);
        }
    }
}
