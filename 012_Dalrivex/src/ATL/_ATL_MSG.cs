/*
 * Opaque 56-byte native C++ structure; the Size setting pads past its one long field.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace ATL
{
    [StructLayout(LayoutKind.Sequential, Size = 56)]
    [NativeCppClass]
    internal struct _ATL_MSG
    {
        private long _data;
    }
}
