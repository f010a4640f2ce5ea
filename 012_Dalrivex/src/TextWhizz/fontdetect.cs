using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

/// <summary>
/// Size fixes the struct at 32 bytes though its one field spans 8, so the other 24 stay opaque to
/// managed code.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size=32)]
[NativeCppClass]
internal struct StreamFontSource { // sizeof=32
    private long data;
};
namespace TextWhizz {
    [StructLayout(LayoutKind.Sequential, Size=40)]
    [NativeCppClass]
    [UnsafeValueType]
    internal struct FontStyle { // sizeof=40
        private long data;
    };
    [StructLayout(LayoutKind.Sequential, Size=32)]
    [NativeCppClass]
    internal struct FtLibrary { // sizeof=32
        private long data;
    };
    /// <summary>
    /// Here Size equals the one long field, so this struct has no opaque tail.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size=8)]
    [NativeCppClass]
    internal struct IFontRegistrySource { // sizeof=8
        private long data;
    };
}
