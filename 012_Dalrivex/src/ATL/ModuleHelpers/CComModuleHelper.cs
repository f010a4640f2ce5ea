/*
 * Opaque 32-byte native C++ class; the Size setting pads past its one long field.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace ATL.ModuleHelpers
{
    [StructLayout(LayoutKind.Sequential, Size = 32)]
    [NativeCppClass]
    internal struct CComModuleHelper
    {
        private long _data;
    }
}
