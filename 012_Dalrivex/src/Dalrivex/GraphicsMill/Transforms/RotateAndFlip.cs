/*
 * Exposes the RotateFlipType mode of a bitmap transform through a Mode property that takes the
 * base class lock around each read and write and releases it in finally. FreeResources runs
 * finalization at once.
 */
using Dalrivex.GraphicsMill;
using System;
using System.Drawing;
using System.Web;
using System.Windows.Forms;

namespace Dalrivex.GraphicsMill.Transforms
{
    public sealed partial class RotateAndFlip : BitmapTransform
    {
        public sealed override void Dispose()
        {
            base.Dispose();
        }

        public System.Drawing.RotateFlipType Mode
        {
            get
            {
                // RotateNoneFlipNone is only a start value; _Mode replaces it, or the read throws.
                System.Drawing.RotateFlipType RetVal = System.Drawing.RotateFlipType.RotateNoneFlipNone;
                Lock();
                try
                {
                    RetVal = _Mode;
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
                    _Mode = value;
                }
                finally
                {
                    Unlock();
                }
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
