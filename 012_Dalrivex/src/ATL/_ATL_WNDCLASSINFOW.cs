/*
 * Opaque 248-byte native C++ structure marked UnsafeValueType; sized by Size, not by its long.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace ATL
{
    [StructLayout(LayoutKind.Sequential, Size = 248)]
    [NativeCppClass]
    [UnsafeValueType]
    internal struct _ATL_WNDCLASSINFOW
    {
        private long _data;
    }
}
