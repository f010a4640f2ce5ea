/*
 * Opaque 8-byte native C++ class with explicit layout: its long sits at offset 0.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace ATL
{
    [StructLayout(LayoutKind.Explicit, Size = 8)]
    [NativeCppClass]
    internal struct ClassesAllowedInStream
    {
        [FieldOffset(0)] private long _data;
    }
}
