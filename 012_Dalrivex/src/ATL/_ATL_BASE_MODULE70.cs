/*
 * Opaque 96-byte native C++ structure; the Size setting pads past its one long field.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace ATL
{
    [StructLayout(LayoutKind.Sequential, Size = 96)]
    [NativeCppClass]
    internal struct _ATL_BASE_MODULE70
    {
        private long _data;
    }
}
