/*
 * Adds a per-channel selection to the masked transform: a five-element flag array and an
 * apply-on-alpha flag. Both constructors start with all five flags set and apply-on-alpha off. If
 * that setup throws, they call _Destroy and rethrow. Public members wrap the internal accessors in
 * Lock and Unlock. ExportChannelsSettings copies the flags into the native transform at a fixed
 * byte offset from its pointer, first clearing them there and then setting each selected index.
 * The ApplyTransform and ApplyMaskTransform overrides only forward to the base class.
 */
using System;
using System.Runtime.InteropServices;
using Dalrivex.GraphicsMill.AdvancedDrawing;

namespace Dalrivex.GraphicsMill.Transforms
{
    /// <include file='Transforms/PerChannelBitmapTransform_Class.doc.xml' path='doc/member[@name="PerChannelBitmapTransform"]/*'/>
    public class PerChannelBitmapTransform : MaskedBitmapTransform
    {
        // Fields.
        /// <exclude/>
        private protected bool[] m_pChannels;
        /// <exclude/>
        private protected bool m_bApplyOnAlpha;

        // Constructors.
        /// <include file='Transforms/PerChannelBitmapTransform_PerChannelBitmapTransform.doc.xml' path='doc/member[@name="M:PerChannelBitmapTransform.#ctor"]/*'/>
        protected internal PerChannelBitmapTransform(BitmapChange change)
            : base(change)
        {
            try
            {
                // The array must exist before _SelectAllChannels writes into it.
                m_pChannels = new bool[5];
                _SelectAllChannels();
                _ApplyOnAlpha = false;
            }
            catch
            {
                // Any exception during setup leads to _Destroy and then rethrows the original
                // exception; the parameterless constructor below repeats this.
                _Destroy();
                throw;
            }
        }
        /// <exclude/>
        protected internal PerChannelBitmapTransform()
        {
            try
            {
                m_pChannels = new bool[5];
                _SelectAllChannels();
                _ApplyOnAlpha = false;
            }
            catch
            {
                _Destroy();
                throw;
            }
        }

        // Methods.
        /// <include file='Transforms/PerChannelBitmapTransform_ApplyTransform_BitmapData.doc.xml' path='doc/member[@name="M:PerChannelBitmapTransform.ApplyTransform(BitmapData)"]/*'/>
        public override void ApplyTransform(BitmapData bitmapData)
        {
            // Forwards unchanged; the same holds for every ApplyTransform and ApplyMaskTransform
            // override below.
            base.ApplyTransform(bitmapData);
        }
        // Methods.
        /// <include file='Transforms/PerChannelBitmapTransform_ApplyTransform_Bitmap.doc.xml' path='doc/member[@name="M:PerChannelBitmapTransform.ApplyTransform(Bitmap)"]/*'/>
        public override void ApplyTransform(Bitmap bitmap)
        {
            base.ApplyTransform(bitmap);
        }
        /// <include file='Transforms/PerChannelBitmapTransform_ApplyTransform_BitmapData_Bitmap.doc.xml' path='doc/member[@name="M:PerChannelBitmapTransform.ApplyTransform(BitmapData,Bitmap)"]/*'/>
        public override void ApplyTransform(BitmapData source, Bitmap destination)
        {
            base.ApplyTransform(source, destination);
        }
        /// <include file='Transforms/PerChannelBitmapTransform_ApplyTransform_Bitmap_Bitmap.doc.xml' path='doc/member[@name="M:PerChannelBitmapTransform.ApplyTransform(Bitmap,Bitmap)"]/*'/>
        public override void ApplyTransform(Bitmap source, Bitmap destination)
        {
            base.ApplyTransform(source, destination);
        }

        public override void ApplyMaskTransform(BitmapData source, Bitmap mask, Bitmap destination)
        {
            base.ApplyMaskTransform(source, mask, destination);
        }

        public override void ApplyMaskTransform(BitmapData bitmapData, Bitmap mask)
        {
            base.ApplyMaskTransform(bitmapData, mask);
        }

        public override void ApplyMaskTransform(Bitmap source, Bitmap mask, Bitmap destination)
        {
            base.ApplyMaskTransform(source, mask, destination);
        }

        public override void ApplyMaskTransform(Bitmap bitmap, Bitmap mask)
        {
            base.ApplyMaskTransform(bitmap, mask);
        }

        // Properties.
        /// <include file='Transforms/PerChannelBitmapTransform_Channels.doc.xml' path='doc/member[@name="P:PerChannelBitmapTransform.Channels"]/*'/>
        public bool[] Channels
        {
            get
            {
                bool[] retValue = null;
                // Lock and Unlock bracket only the read; the returned array stays shared with the
                // transform after the lock is released.
                this.Lock();
                try
                {
                    // Returns the stored array itself, not a copy, so a caller writing into it
                    // changes the transform's selection.
                    retValue = _Channels;
                }
                finally
                {
                    this.Unlock();
                }
                return retValue;
            }
            set
            {
                this.Lock();
                try
                {
                    // Validation happens in _Channels: null, or a length other than five, throws.
                    _Channels = value;
                }
                finally
                {
                    this.Unlock();
                }
            }
        }
        /// <include file='Transforms/PerChannelBitmapTransform_SelectAllChannels.doc.xml' path='doc/member[@name="M:PerChannelBitmapTransform.SelectAllChannels()"]/*'/>
        public void SelectAllChannels()
        {
            this.Lock();
            try
            {
                _SelectAllChannels();
            }
            finally
            {
                this.Unlock();
            }
        }
        /// <include file='Transforms/PerChannelBitmapTransform_DeselectAllChannels.doc.xml' path='doc/member[@name="M:PerChannelBitmapTransform.DeselectAllChannels()"]/*'/>
        public void DeselectAllChannels()
        {
            this.Lock();
            try
            {
                _DeselectAllChannels();
            }
            finally
            {
                this.Unlock();
            }
        }
        /// <include file='Transforms/PerChannelBitmapTransform_ApplyOnAlpha.doc.xml' path='doc/member[@name="P:PerChannelBitmapTransform.ApplyOnAlpha"]/*'/>
        public bool ApplyOnAlpha
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                bool retValue;
                this.Lock();
                try
                {
                    // Access through this property is under the lock, while ExportChannelsSettings
                    // reads the backing field directly.
                    retValue = _ApplyOnAlpha;
                }
                finally
                {
                    this.Unlock();
                }
                return retValue;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this.Lock();
                try
                {
                    _ApplyOnAlpha = value;
                }
                finally
                {
                    this.Unlock();
                }
            }
        }
        /// <exclude/>
        internal bool[] _Channels
        {
            get
            {
                bool[] retValue = this.m_pChannels;
                return retValue;
            }
            set
            {
                // Null gives ArgumentNullException and a wrong length gives
                // ArgumentOutOfRangeException, both naming channels; a valid array is kept by
                // reference, not copied.
                if (value == null)
                {
                    throw new ArgumentNullException("channels");
                }
                if (value.Length != 5)
                {
                    throw new ArgumentOutOfRangeException("channels", "The array should have " + Convert.ToString(5) + " elements.");
                }
                this.m_pChannels = value;
            }
        }
        /// <exclude/>
        internal void _SelectAllChannels()
        {
            int i;
            {
                // Writes into the current array in place, so an array the caller passed to
                // Channels changes too; _DeselectAllChannels does the same with false.
                for (i = 0; i < 5; i++)
                {
                    this.m_pChannels[i] = true;
                }
            }
        }
        /// <exclude/>
        internal void _DeselectAllChannels()
        {
            int i;
            {
                for (i = 0; i < 5; i++)
                {
                    this.m_pChannels[i] = false;
                }
            }
        }
        /// <exclude/>
        internal bool _ApplyOnAlpha
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                bool retValue = this.m_bApplyOnAlpha;
                return retValue;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this.m_bApplyOnAlpha = value;
            }
        }
        /// <exclude/>
        protected internal unsafe void ExportChannelsSettings()
        {
            int i;
            // Precondition: m_pInternalTransform must already point to a native per-channel
            // transform, since it is cast and offset directly.
            ImagingFramework.PerChannelTransform* internalTransform = (ImagingFramework.PerChannelTransform*)this.m_pInternalTransform;
            // All three native calls address the same item at byte offset 68 from the transform
            // pointer. Clear runs before the loop because the loop only sets flags and never
            // unsets them.
            ImagingFramework.per_channel_methods.clear((ImagingFramework.PerChannelItem*)((long)internalTransform + 68));
            for (i = 0; i < 5; i++)
            {
                if (this.m_pChannels[i])
                {
                    // Example: flags {true, false, true, false, false} lead to set_channel calls
                    // for indexes 0 and 2 only.
                    ImagingFramework.per_channel_methods.set_channel((ImagingFramework.PerChannelItem*)((long)internalTransform + 68), (uint)i, 1);
                }
            }
            ImagingFramework.per_channel_methods.set_apply_on_alpha((ImagingFramework.PerChannelItem*)((long)internalTransform + 68), this.m_bApplyOnAlpha ? 1 : 0);
        }
    }
}
