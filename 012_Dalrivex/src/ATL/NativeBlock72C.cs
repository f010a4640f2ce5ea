/*
 * Opaque 72-byte native C++ block; same size as its siblings but a distinct type.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace ATL
{
    [StructLayout(LayoutKind.Sequential, Size = 72)]
    [NativeCppClass]
    internal struct NativeBlock72C
    {
        private long _data;
    }
}
