namespace Dalrivex.GraphicsMill.Codecs
{
    public sealed partial class CustomImageReader
    {
        /// <summary>
        /// Creates the engine decoder that asks the delegates for the image parameters and the
        /// stripes; the stand-in engine has no custom decoder, so reading frames through it fails.
        /// </summary>
        private static unsafe ImagingFramework.ImageDecoder* CreateInstance(NativeLoadStripeDelegate loadStripeDelegate, NativeImageParamsDelegate imageParamsDelegate, ImagingFramework.BottomTopOrder bottomTopOrder, bool useSeekDelegate)
        {
            return ImagingHelper.NewDecoder("custom");
        }
    }

    public abstract unsafe partial class ImageReader
    {
        /// <summary>Creates a reader over a decoder block made by a derived reader.</summary>
        private protected ImageReader(ImagingFramework.ImageDecoder* decoder)
            : this("CustomImageReader")
        {
            SetupInternalDecoder(decoder);
        }
    }
}
