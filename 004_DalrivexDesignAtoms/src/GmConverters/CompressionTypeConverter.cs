/*
 * Converts compression-type values between the rendering configuration's nested enum and the
 * imaging codec library's enum, with one switch per direction. Every case maps a member to the
 * member of the same name, except that JpegPreferred on the configuration side has no counterpart
 * and becomes Jpeg. Because of that, ToModel never yields JpegPreferred: a value sent to the
 * library and back comes back as Jpeg. Values that no case names throw NotImplementedException
 * carrying the value.
 */
using RenderingConfig = Dalrivex.DesignAtoms.Configuration.RenderingConfig;
using System;

namespace Dalrivex.DesignAtoms.GmConverters
{
    public static class CompressionTypeConverter
    {
        /// <summary>
        /// The alias RenderingConfig refers to the configuration class, so
        /// RenderingConfig.CompressionType names its nested enum.
        /// </summary>
        public static Dalrivex.GraphicsMill.Codecs.CompressionType ToGm(this Dalrivex.DesignAtoms.Configuration.RenderingConfig.CompressionType source)
        {
            switch (source)
            {
                case RenderingConfig.CompressionType.Flate:
                    return Dalrivex.GraphicsMill.Codecs.CompressionType.Flate;

                case RenderingConfig.CompressionType.Gzip:
                    return Dalrivex.GraphicsMill.Codecs.CompressionType.Gzip;

                // Both cases share one return because the library has only Jpeg, so the preference
                // JpegPreferred expresses is not carried over; for example
                // JpegPreferred.ToGm().ToModel() yields Jpeg.
                case RenderingConfig.CompressionType.Jpeg:
                case RenderingConfig.CompressionType.JpegPreferred:
                    return Dalrivex.GraphicsMill.Codecs.CompressionType.Jpeg;

                case RenderingConfig.CompressionType.Jpeg2000:
                    return Dalrivex.GraphicsMill.Codecs.CompressionType.Jpeg2000;

                case RenderingConfig.CompressionType.None:
                    return Dalrivex.GraphicsMill.Codecs.CompressionType.None;

                case RenderingConfig.CompressionType.Ccitt1D:
                    return Dalrivex.GraphicsMill.Codecs.CompressionType.Ccitt1D;

                case RenderingConfig.CompressionType.Ccitt3:
                    return Dalrivex.GraphicsMill.Codecs.CompressionType.Ccitt3;

                case RenderingConfig.CompressionType.Default:
                    return Dalrivex.GraphicsMill.Codecs.CompressionType.Default;

                case RenderingConfig.CompressionType.Ccitt4:
                    return Dalrivex.GraphicsMill.Codecs.CompressionType.Ccitt4;

                case RenderingConfig.CompressionType.Lzw:
                    return Dalrivex.GraphicsMill.Codecs.CompressionType.Lzw;

                default:
                    throw new NotImplementedException(string.Format("Unexpected CompressionType: {0}.", source));
            }
        }

        /// <summary>
        /// Inverse of ToGm for the ten library members named here; Jpeg always maps back to plain
        /// Jpeg.
        /// </summary>
        public static Dalrivex.DesignAtoms.Configuration.RenderingConfig.CompressionType ToModel(this Dalrivex.GraphicsMill.Codecs.CompressionType source)
        {
            switch (source)
            {
                case Dalrivex.GraphicsMill.Codecs.CompressionType.Flate:
                    return RenderingConfig.CompressionType.Flate;

                case Dalrivex.GraphicsMill.Codecs.CompressionType.Gzip:
                    return RenderingConfig.CompressionType.Gzip;

                case Dalrivex.GraphicsMill.Codecs.CompressionType.Jpeg:
                    return RenderingConfig.CompressionType.Jpeg;

                case Dalrivex.GraphicsMill.Codecs.CompressionType.Jpeg2000:
                    return RenderingConfig.CompressionType.Jpeg2000;

                case Dalrivex.GraphicsMill.Codecs.CompressionType.None:
                    return RenderingConfig.CompressionType.None;

                case Dalrivex.GraphicsMill.Codecs.CompressionType.Ccitt1D:
                    return RenderingConfig.CompressionType.Ccitt1D;

                case Dalrivex.GraphicsMill.Codecs.CompressionType.Ccitt3:
                    return RenderingConfig.CompressionType.Ccitt3;

                case Dalrivex.GraphicsMill.Codecs.CompressionType.Default:
                    return RenderingConfig.CompressionType.Default;

                case Dalrivex.GraphicsMill.Codecs.CompressionType.Ccitt4:
                    return RenderingConfig.CompressionType.Ccitt4;

                case Dalrivex.GraphicsMill.Codecs.CompressionType.Lzw:
                    return RenderingConfig.CompressionType.Lzw;

                // A library member with no case here, such as one the configuration enum lacks,
                // throws instead of being mapped to a nearby value.
                default:
                    throw new NotImplementedException(string.Format("Unexpected CompressionType: {0}.", source));
            }
        }
    }
}
