/*
 * Opaque 16-byte native C++ class; the Size setting pads past its one long field.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace ATL.KeyMapScope
{
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    [NativeCppClass]
    internal struct keymap
    {
        private long _data;
    }
}
