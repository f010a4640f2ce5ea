namespace Dalrivex.GraphicsMill
{
    internal partial class NativeHandle
    {
        /// <summary>Points the handle at another block, or at none for zero.</summary>
        public unsafe void reset(long value)
        {
            this.m_native_ptr = (ImagingFramework.NativeMetadata*)value;
        }

        public unsafe void reset(ImagingFramework.NativeMetadata* value)
        {
            this.m_native_ptr = value;
        }
    }
}
