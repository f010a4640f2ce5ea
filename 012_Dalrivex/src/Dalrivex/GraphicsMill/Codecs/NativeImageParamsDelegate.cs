/*
 * Callback that takes and returns a native image parameters pointer.
 */
using System.Runtime.CompilerServices;

namespace Dalrivex.GraphicsMill.Codecs
{
    internal unsafe delegate NativeLayouts.NativeImageParams* NativeImageParamsDelegate(NativeLayouts.NativeImageParams* p0);
}
