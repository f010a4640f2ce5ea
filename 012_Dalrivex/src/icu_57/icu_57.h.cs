/*
 * Declares opaque value types flagged as native C++ classes, whose byte sizes are fixed by
 * StructLayout rather than by their fields. Each holds one long, and Size pads the rest, so
 * managed code can hold or pass them by value without reading any members.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

#pragma warning disable 618

namespace icu_57
{
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct ByteSink
    {
        private long data;
    }

    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct LocalUBiDiPointer
    {
        private long data;
    }

    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct LocalUCaseMapPointer
    {
        private long data;
    }

    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct Replaceable
    {
        private long data;
    }

    /// <summary>
    /// Size 16 reserves twice the width of the single long it declares.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 16)]
    internal struct StringPiece
    {
        private long data;
    }

    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct UObject
    {
        private long data;
    }

    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 64), UnsafeValueType]
    internal struct UnicodeString
    {
        private long data;

        /// <summary>
        /// A nested type only, not a field of the outer struct; explicit layout fixes 56 bytes with
        /// its one field at offset 0.
        /// </summary>
        [NativeCppClass, StructLayout(LayoutKind.Explicit, Size = 56), UnsafeValueType]
        internal struct StackBufferOrFields
        {
            [FieldOffset(0)]
            private long data;
        }
    }
}
