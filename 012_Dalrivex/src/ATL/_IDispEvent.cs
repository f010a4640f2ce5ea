/*
 * Opaque 48-byte native C++ structure marked UnsafeValueType; sized by Size, not by its long.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace ATL
{
    [StructLayout(LayoutKind.Sequential, Size = 48)]
    [NativeCppClass]
    [UnsafeValueType]
    internal struct _IDispEvent
    {
        private long _data;
    }
}
