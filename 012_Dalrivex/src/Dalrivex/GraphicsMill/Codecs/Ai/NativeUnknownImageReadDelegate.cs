/*
 * Callback given a native file name, a stream pointer and a graphics container pointer; its bool
 * result is marshalled as one byte.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Dalrivex.GraphicsMill.Codecs.Ai
{
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe delegate bool NativeUnknownImageReadDelegate(NativeLayouts.NativeString* nativeFileName, ATL.IComStream* piStream,
        NativeLayouts.NativeContainerHandle* pGraphicsContainer);
}
