/*
 * Opaque 72-byte native C++ structure; the Size setting pads past its one long field.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace ATL
{
    [StructLayout(LayoutKind.Sequential, Size = 72)]
    [NativeCppClass]
    internal struct _ATL_OBJMAP_ENTRY30
    {
        private long _data;
    }
}
