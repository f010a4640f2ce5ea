/*
 * Opaque 4-byte native C++ class, exactly filled by its one private int.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace ATL
{
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    [NativeCppClass]
    internal struct NativeWordSix
    {
        private int _data;
    }
}
