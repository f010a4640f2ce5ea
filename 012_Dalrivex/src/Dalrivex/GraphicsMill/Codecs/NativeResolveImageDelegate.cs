/*
 * Callback given an href and pointers to an image handle and graphics container; its bool result
 * is marshalled as one byte.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Dalrivex.GraphicsMill.Codecs
{
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe delegate bool NativeResolveImageDelegate(NativeLayouts.NativeString* href, NativeLayouts.NativeImageHandle* pImage,
        NativeLayouts.NativeContainerHandle* pGraphicsContainer);
}
