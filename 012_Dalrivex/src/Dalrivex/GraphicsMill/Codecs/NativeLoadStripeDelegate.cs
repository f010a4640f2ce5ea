/*
 * Callback loading a stripe: bitmap pointer plus unsigned start row and height.
 */
using System.Runtime.CompilerServices;

namespace Dalrivex.GraphicsMill.Codecs
{
    internal unsafe delegate NativeLayouts.NativeBitmap* NativeLoadStripeDelegate(NativeLayouts.NativeBitmap* p0, uint stripeY, uint stripeHeight);
}
