/*
 * Opaque 184-byte native C++ structure marked UnsafeValueType; sized by Size, not by its long.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace ATL
{
    [StructLayout(LayoutKind.Sequential, Size = 184)]
    [NativeCppClass]
    [UnsafeValueType]
    internal struct _ATL_WNDCLASSINFOA
    {
        private long _data;
    }
}
