/*
 * Callback receiving one native stripe bitmap pointer to write.
 */
using System.Runtime.CompilerServices;

namespace Dalrivex.GraphicsMill.Codecs
{
    internal unsafe delegate void NativeWriteStripeDelegate(NativeLayouts.NativeBitmap* pStripe);
}
