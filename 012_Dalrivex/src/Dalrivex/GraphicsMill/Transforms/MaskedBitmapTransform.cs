/*
 * Adds masked application to the bitmap transform. When m_bApplyMasked is set, the native result
 * handed to SetDestinationData is not stored for attaching. Instead, BlendWithSourceData processes
 * it against the source data, using the mask bitmap if one is set and a row copy otherwise, and
 * true is returned. OnThreadStopping clears the masked flag and releases the mask before the base
 * class releases the source and destination. The ApplyTransform overrides only forward to the base
 * class.
 */
using System;
using System.Runtime.InteropServices;
using Dalrivex.GraphicsMill.AdvancedDrawing;

namespace Dalrivex.GraphicsMill.Transforms
{
    /// <include file='Transforms/MaskedBitmapTransform_Class.doc.xml' path='doc/member[@name="MaskedBitmapTransform"]/*'/>
    public partial class MaskedBitmapTransform : BitmapTransform
    {
        // Fields.
        /// <exclude/>
        private protected bool m_bApplyMasked;
        /// <exclude/>
        private protected Bitmap m_pMask;

        // Constructors.
        /// <include file='Transforms/MaskedBitmapTransform_MaskedBitmapTransform.doc.xml' path='doc/member[@name="M:MaskedBitmapTransform.#ctor"]/*'/>
        protected internal MaskedBitmapTransform(BitmapChange change)
            : base(change)
        {

        }
        /// <exclude/>
        protected internal MaskedBitmapTransform()
        {

        }


        // Methods.
        /// <include file='Transforms/MaskedBitmapTransform_ApplyTransform_Bitmap.doc.xml' path='doc/member[@name="M:MaskedBitmapTransform.ApplyTransform(Bitmap)"]/*'/>
        public override void ApplyTransform(Bitmap bitmap)
        {
            base.ApplyTransform(bitmap);
        }
        // Methods.
        /// <include file='Transforms/MaskedBitmapTransform_ApplyTransform_BitmapData_Bitmap.doc.xml' path='doc/member[@name="M:MaskedBitmapTransform.ApplyTransform(BitmapData,Bitmap)"]/*'/>
        public override void ApplyTransform(BitmapData source, Bitmap destination)
        {
            base.ApplyTransform(source, destination);
        }
        /// <include file='Transforms/MaskedBitmapTransform_ApplyTransform_Bitmap_Bitmap.doc.xml' path='doc/member[@name="M:MaskedBitmapTransform.ApplyTransform(Bitmap,Bitmap)"]/*'/>
        public override void ApplyTransform(Bitmap source, Bitmap destination)
        {
            base.ApplyTransform(source, destination);
        }
        /// <exclude/>
        protected internal override void OnThreadStopping(System.Exception exception)
        {
            // The flag and the mask are cleared before base.OnThreadStopping, so the base class
            // releases the source and destination only after the mask is unlocked.
            this.m_bApplyMasked = false;
            if (m_pMask != null)
            {
                m_pMask.Unlock();
                m_pMask = null;
            }
            base.OnThreadStopping(exception);
        }
        /// <exclude/>
        [return: MarshalAs(UnmanagedType.U1)]
        protected internal override unsafe bool SetDestinationData(System.IntPtr destBitmapData)
        {
            if (destBitmapData.ToPointer() == null)
                throw new ArgumentNullException("destBitmapData");
            bool retValue = false;
            // Returns true after blending; the base path stores the pointer for OnThreadStopping
            // and returns false.
            if (m_bApplyMasked)
            {
                BlendWithSourceData((ImagingFramework.BitmapData*)destBitmapData.ToPointer());
                retValue = true;
            }
            else
            {
                retValue = base.SetDestinationData(destBitmapData);
            }
            return retValue;
        }

        private unsafe void BlendWithSourceData(ImagingFramework.BitmapData* bitmapData)
        {
            if (bitmapData == null)
                throw new ArgumentNullException("bitmapData");
            // Both checks compare against the stored source data, so the native result must match
            // the source in pixel format, width and height, or ArgumentException is thrown.
            if (m_pSrcBitmapData._PixelFormat != ImagingFramework.pixel_format_methods.to_pixel_format(ImagingFramework.bitmap_data_methods.bitmap_pixel_format(bitmapData)))
                throw new ArgumentException("Pixel formats of source bitmap and resulting bitmap are not the same.");
            if ((m_pSrcBitmapData._Width != (int)ImagingFramework.bitmap_data_methods.bitmap_width(bitmapData)) || (m_pSrcBitmapData._Height != (int)ImagingFramework.bitmap_data_methods.bitmap_height(bitmapData)))
                throw new ArgumentException("Dimensions of source bitmap and resulting bitmap are not the same.");

            if (m_pMask != null)
            {
                // With a mask, the three 16-bit formats listed are rejected before
                // BlendWithBinaryMask is called.
                if ((m_pSrcBitmapData._PixelFormat == PixelFormat.Format16bppRgb555) || (m_pSrcBitmapData._PixelFormat == PixelFormat.Format16bppRgb565) || (m_pSrcBitmapData._PixelFormat == PixelFormat.Format16bppArgb1555))
                    throw new UnsupportedPixelFormatException(); ;
                BlendWithBinaryMask(bitmapData);
            }
            else
            {
                int i;
                int stride;
                int height;
                ImagingFramework.BitmapData* srcData;

                height = (int)ImagingFramework.bitmap_data_methods.bitmap_height(bitmapData);
                // Bytes per row: the buffer size of a block one row high and as wide as the
                // result. The checks above make this the same for the source.
                stride = (int)ImagingFramework.pixel_format_methods.pixel_format_get_pixel_block_buffer_size(ImagingFramework.bitmap_data_methods.bitmap_width(bitmapData), ImagingFramework.bitmap_data_methods.bitmap_pixel_format(bitmapData), 1);
                srcData = m_pSrcBitmapData._InternalBitmapData;

                for (i = 0; i < height; i++)
                {
                    // memcpy receives the source row first and the result row second, with one
                    // call per row for every row of the result height.
                    ImagingFramework.memory_methods.memcpy(ImagingFramework.bitmap_data_methods.bitmap_get_row_ptr(srcData, (uint)i), ImagingFramework.bitmap_data_methods.bitmap_get_row_ptr(bitmapData, (uint)i), (uint)stride);
                }
            }
        }
    }
}
