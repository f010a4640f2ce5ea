/*
 * Callback given a native profile name and a stream pointer, returning nothing.
 */
using System.Runtime.CompilerServices;

namespace Dalrivex.GraphicsMill.Codecs
{
    internal unsafe delegate void NativeResolveProfileDelegate(NativeLayouts.NativeString* profileName, ATL.IComStream* piStream);
}
