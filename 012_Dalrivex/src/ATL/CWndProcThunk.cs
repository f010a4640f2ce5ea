/*
 * Opaque 32-byte native C++ class; the Size setting pads past its one long field.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace ATL
{
    [StructLayout(LayoutKind.Sequential, Size = 32)]
    [NativeCppClass]
    internal struct CWndProcThunk
    {
        private long _data;
    }
}
