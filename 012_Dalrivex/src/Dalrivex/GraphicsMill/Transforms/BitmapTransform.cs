/*
 * Base for transforms that run on a bitmap and hand back native result data. A run records the
 * source BitmapData and an optional destination Bitmap, and SetDestinationData stores the native
 * result pointer. When the run stops, OnThreadStopping attaches that result to the destination, or
 * to the source bitmap when there is no destination. It then releases the locks on both bitmaps
 * and raises the changed event. The public members here take this object's Lock and release it in
 * a finally block around the internal call. Changing and changed events go to an explicit bitmap
 * if one is given, else the destination, else the source data's bitmap.
 */
using System;
using System.Runtime.InteropServices;
using Dalrivex.GraphicsMill.AdvancedDrawing;

namespace Dalrivex.GraphicsMill.Transforms
{
    /// <include file='Transforms/BitmapTransform_Class.doc.xml' path='doc/member[@name="BitmapTransform"]/*'/>
    public partial class BitmapTransform: UnitConverterHandler, IPixelFormatSupport
    {
        // Fields.
        /// <exclude/>
        private protected BitmapChange m_enBitmapChange;
        /// <exclude/>
        private protected BitmapData m_pSrcBitmapData;
        /// <exclude/>
        private protected Bitmap m_pDestBitmap;
        /// <exclude/>
        private protected bool m_bDisposeSrcBitmapData;
        
        /// <exclude/>
        private protected unsafe ImagingFramework.BitmapData* m_pInternalBitmapDataToAttach;
        /// <exclude/>
        private protected unsafe ImagingFramework.Transform* m_pInternalTransform;

        
        // Constructors.
        /// <include file='Transforms/BitmapTransform_BitmapTransform.doc.xml' path='doc/member[@name="M:BitmapTransform.#ctor"]/*'/>
        protected internal BitmapTransform(BitmapChange change)
        {
            try
            {
                this.m_enBitmapChange = change;
            }
            catch
            {
                _Destroy();
                throw;
            }
        }
        
        /// <exclude/>
        protected internal BitmapTransform()
        {

        }
        
        // Methods.
        public override void Dispose()
        {
            base.Dispose();
        }
        
        // Properties.
        /// <include file='Transforms/BitmapTransform_SupportedPixelFormats.doc.xml' path='doc/member[@name="P:BitmapTransform.SupportedPixelFormats"]/*'/>
        public virtual PixelFormat[] SupportedPixelFormats
        {
            get
            {
                PixelFormat[] retValue = null;
                // Unlock sits in finally so the lock is released even if reading the formats
                // throws; IsPixelFormatSupported below uses the same pattern.
                this.Lock();
                try
                {
                    retValue = get__SupportedPixelFormats();
                }
                finally
                {
                    this.Unlock();
                }
                return retValue;
                
            
            }
        }
        
        // Methods.
        /// <include file='Transforms/BitmapTransform_IsPixelFormatSupported.doc.xml' path='doc/member[@name="M:BitmapTransform.IsPixelFormatSupported(AGMPixelFormat)"]/*'/>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsPixelFormatSupported(PixelFormat format)
        {
            bool retValue;
            this.Lock();
            try
            {
                retValue = _IsPixelFormatSupported(format);
            }
            finally
            {
                this.Unlock();
            }
            return retValue;
        }
        
        // Properties.
        /// <exclude/>
        internal unsafe System.IntPtr _Transform
        {
            get
            {
                System.IntPtr retValue;
                void* _tmp_retValue;
                // Yields IntPtr.Zero while no native transform pointer is stored.
                _tmp_retValue = m_pInternalTransform;
                retValue = new System.IntPtr(_tmp_retValue);
                return retValue;
            }
        }
        /// <exclude/>
        internal BitmapData _SourceBitmapData
        {
            get
            {
                BitmapData retValue = this.m_pSrcBitmapData;
                return retValue;
            }
        }
        /// <exclude/>
        internal Bitmap _DestinationBitmap
        {
            get
            {
                Bitmap retValue = this.m_pDestBitmap;
                return retValue;
            }
        }
        /// <exclude/>
        protected internal override unsafe void OnThreadStopping(System.Exception exception)
        {
            Bitmap sourceBitmap = null;
            Bitmap destinationBitmap = null;
            if (exception == null)
            {
                // With a destination, the result is attached to it and the pointer is cleared, so
                // the source branch below cannot attach it a second time.
                if (this.m_pDestBitmap != null)
                {
                    m_pDestBitmap._Attach(this.m_pInternalBitmapDataToAttach);
                    m_pDestBitmap.Unlock();
                    this.m_pInternalBitmapDataToAttach = null;
                }
                if (this.m_pSrcBitmapData != null)
                {
                    if (this.m_bDisposeSrcBitmapData)
                    {
                        // The source bitmap is taken from the data before the data is unlocked and
                        // the field cleared, because the changed event below still needs that
                        // bitmap.
                        sourceBitmap = this.m_pSrcBitmapData._Bitmap;
                        this.m_pSrcBitmapData._UnlockWithoutBitmap();
                        sourceBitmap._UnlockBits(this.m_pSrcBitmapData);
                        this.m_pSrcBitmapData = null;
                        // The pointer is still set only when there was no destination; the result
                        // then goes onto the source bitmap itself.
                        if (this.m_pInternalBitmapDataToAttach != null)
                        {
                            sourceBitmap._Attach(this.m_pInternalBitmapDataToAttach);
                            this.m_pInternalBitmapDataToAttach = null;
                        }
                        sourceBitmap.Unlock();
                        if (this.m_pDestBitmap != null)
                        {
                            // The bitmap is passed explicitly because m_pSrcBitmapData is already
                            // null, so the parameterless fallback could not reach the source.
                            RaiseBitmapChangedEvent(this.m_pDestBitmap);
                        }
                        else
                        {
                            RaiseBitmapChangedEvent(sourceBitmap);
                        }
                    }
                    else
                    {
                        this.m_pSrcBitmapData.Unlock();
                        // Here m_pSrcBitmapData is still set, so the fallback raises the event on
                        // the destination if there is one, otherwise on the source data's bitmap.
                        RaiseBitmapChangedEvent();
                    }
                }
            }
            else
            {
                // On failure the locks are released in the same way, but nothing is attached and
                // no changed event is raised; the stored result pointer is simply dropped below.
                if (this.m_pSrcBitmapData != null)
                {
                    if (m_bDisposeSrcBitmapData)
                    {
                        destinationBitmap = m_pSrcBitmapData._Bitmap;
                        m_pSrcBitmapData._UnlockWithoutBitmap();
                        destinationBitmap._UnlockBits(m_pSrcBitmapData);
                        destinationBitmap.Unlock();
                    }
                    else
                    {
                        this.m_pSrcBitmapData.Unlock();
                    }
                }
                if (this.m_pDestBitmap != null)
                {
                    this.m_pDestBitmap.Unlock();
                }
            }
            // Clearing all three references lets the next run start from empty state, whichever
            // branch ran.
            this.m_pDestBitmap = null;
            this.m_pSrcBitmapData = null;
            this.m_pInternalBitmapDataToAttach = null;
            try
            {
                // The final Unlock runs even if the base handler throws.
                base.OnThreadStopping(exception);
            }
            finally
            {
                this.Unlock();
            }
        }
        
        /// <exclude/>
        [return: MarshalAs(UnmanagedType.U1)]
        protected internal virtual unsafe bool SetDestinationData(System.IntPtr destBitmapData)
        {
            // A null pointer throws ArgumentNullException; otherwise the pointer is only stored
            // for OnThreadStopping, and false is returned.
            if (destBitmapData.ToPointer() == null)
            {
                throw new ArgumentNullException("destBitmapData");
            }
            this.m_pInternalBitmapDataToAttach = (ImagingFramework.BitmapData*)destBitmapData.ToPointer();
            bool retValue = false;
            return retValue;
        }
        /// <exclude/>
        protected internal virtual System.Drawing.Rectangle OnTransforming()
        {
            System.Drawing.Rectangle retValue = System.Drawing.Rectangle.Empty;
            return retValue;
        }
        /// <exclude/>
        protected internal override float GetHorizontalResolution()
        {
            // Falls back to 72 when no source data is set; with source data, the source bitmap's
            // resolution is used. The vertical method below follows the same rule.
            float retValue = 72.0f;
            if (this.m_pSrcBitmapData != null)
            {
                retValue = this.m_pSrcBitmapData._Bitmap._HorizontalResolution;
            }
            return retValue;
        }
        /// <exclude/>
        protected internal override float GetVerticalResolution()
        {
            float retValue = 72.0f;
            if (this.m_pSrcBitmapData != null)
            {
                retValue = this.m_pSrcBitmapData._Bitmap._VerticalResolution;
            }
            return retValue;
        }
        /// <exclude/>
        protected internal void RaiseBitmapChangingEvent(Bitmap bitmap)
        {
            // Target order is the given bitmap, else the destination, else the source data's
            // bitmap; if all three are null, no event is raised. The changed event below uses the
            // same order.
            if (bitmap != null)
            {
                bitmap._RaiseChangingEvent(this.m_enBitmapChange);
            }
            else if (this.m_pDestBitmap != null)
            {
                this.m_pDestBitmap._RaiseChangingEvent(this.m_enBitmapChange);
            }
            else if (this.m_pSrcBitmapData != null)
            {
                this.m_pSrcBitmapData._Bitmap._RaiseChangingEvent(this.m_enBitmapChange);
            }
        }
        /// <exclude/>
        protected internal void RaiseBitmapChangingEvent()
        {
            // Passing null lets the method choose the destination or source bitmap.
            RaiseBitmapChangingEvent(null);
        }
        /// <exclude/>
        protected internal void RaiseBitmapChangedEvent(Bitmap bitmap)
        {
            if (bitmap != null)
            {
                bitmap._RaiseChangedEvent(this.m_enBitmapChange);
            }
            else if (this.m_pDestBitmap != null)
            {
                this.m_pDestBitmap._RaiseChangedEvent(this.m_enBitmapChange);
            }
            else if (this.m_pSrcBitmapData != null)
            {
                this.m_pSrcBitmapData._Bitmap._RaiseChangedEvent(this.m_enBitmapChange);
            }
        }
        /// <exclude/>
        protected internal void RaiseBitmapChangedEvent()
        {
            RaiseBitmapChangedEvent(null);
        }
    }
}
