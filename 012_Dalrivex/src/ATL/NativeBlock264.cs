/*
 * Opaque 264-byte native C++ block, marked UnsafeValueType; sized by Size, not by its long.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace ATL
{
    [StructLayout(LayoutKind.Sequential, Size = 264)]
    [NativeCppClass]
    [UnsafeValueType]
    internal struct NativeBlock264
    {
        private long _data;
    }
}
