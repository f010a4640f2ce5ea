/*
 * Opaque 24-byte native C++ structure; the Size setting pads past its one long field.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace ATL
{
    [StructLayout(LayoutKind.Sequential, Size = 24)]
    [NativeCppClass]
    internal struct _AtlCreateWndData
    {
        private long _data;
    }
}
