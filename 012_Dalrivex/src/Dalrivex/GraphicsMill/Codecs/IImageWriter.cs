/*
 * Stripe-wise writing: Init takes image parameters, WriteStripe takes one Bitmap each.
 */
namespace Dalrivex.GraphicsMill.Codecs
{
    public interface IImageWriter
    {
        void Init(ImageParams imageParams);

        void WriteStripe(Bitmap stripe);
    }
}
