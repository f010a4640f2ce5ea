/*
 * Declares an opaque eight-byte value type flagged as a native C++ class.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

#pragma warning disable 618

namespace ImagingFramework
{
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct AbstractWriter
    {
        private long data;
    }

}
