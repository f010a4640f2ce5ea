/*
 * Describes a 16-byte native block for interop, with static helpers that copy one block into
 * another and release one, both through Module1.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace NativeLayouts
{
    /// <summary>
    /// Size=16 fixes the struct at 16 bytes, although its one declared field takes 8.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size=16), NativeCppClass]
    internal struct NativeBlock2
    {
        [SpecialName]
        public static unsafe void CopyFrom(NativeBlock2* target, NativeBlock2* source)
        {
            // A null target makes the copy a no-op; the source is passed on without a check.
            if (target != null)
            {
                Module1.CopyBlock(target, source);
            }
        }

        [SpecialName]
        public static unsafe void Release(NativeBlock2* block)
        {
            Module1.ReleaseBlock(block);
        }


        // Fields
        private long _storage;
    }
}
