/*
 * Callback taking a native file name and a stream pointer; its bool return is marshalled as one
 * byte.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Dalrivex.GraphicsMill.Codecs.Ai
{
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe delegate bool NativeResolveStreamDelegate(NativeLayouts.NativeString* nativeFileName, ATL.IComStream* piStream);
}
