/*
 * Opaque 8-byte native C++ class holding one long, with a nested 16-byte node type.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace ATL._ATL_SAFE_ALLOCA_IMPL
{
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    [NativeCppClass]
    internal struct NativeQwordTwentyNine
    {
        private long _data;

        /// <summary>
        /// The nested node is a separate 16-byte opaque type marked UnsafeValueType.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 16)]
        [NativeCppClass]
        [UnsafeValueType]
        internal struct CAtlSafeAllocBufferNode
        {
            private long _data;
        }
    }
}
