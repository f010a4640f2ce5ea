/*
 * Opaque 8-byte native C++ class, exactly filled by its one private long.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace ATL
{
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    [NativeCppClass]
    internal struct NativeQwordEleven
    {
        private long _data;
    }
}
