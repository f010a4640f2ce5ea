namespace Dalrivex.GraphicsMill
{
    internal partial class NativeHandle
    {
        /// <summary>Points the handle at another block, or at none for zero.</summary>
        public unsafe void reset(long value)
        {
            this.m_native_ptr = (ImagingFramework.lw*)value;
        }

        public unsafe void reset(ImagingFramework.lw* value)
        {
            this.m_native_ptr = value;
        }
    }
}
