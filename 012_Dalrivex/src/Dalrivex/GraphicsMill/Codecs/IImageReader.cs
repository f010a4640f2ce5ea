/*
 * Stripe-wise image reading: image parameters plus a Bitmap per stripe row range.
 */
namespace Dalrivex.GraphicsMill.Codecs
{
    public interface IImageReader
    {
        Bitmap GetStripe(int stripeY, int stripeHeight);

        ImageParams GetImageParams();
    }
}
