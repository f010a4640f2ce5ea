/*
 * Holds the options an SvgReader is built from: font registry, horizontal and vertical resolution,
 * color bit depth and two optional callbacks. The constructor starts from installed fonts, 72 by
 * 72 dpi and 8-bit color. Each validated setter throws rather than store a null registry, a
 * resolution that is not a finite positive number, or an undefined bit depth, so those four values
 * stay usable. The SvgReader constructors that take a registry and dpi build one of these through
 * CreateSettings.
 */
using System;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.AdvancedDrawing;


namespace Dalrivex.GraphicsMill.Codecs
{
    public sealed class SvgReaderSettings
    {
        private FontRegistry _fontRegistry;
        private float _dpiX;
        private float _dpiY;
        private ColorBitDepth _colorBitDepth;
        private ResolveProfileCallback _resolveProfile;
        private ResolveImageCallback _resolveImage;

        /// <summary>
        /// These defaults equal the values the SvgReader constructors pass when no resolution is
        /// given.
        /// </summary>
        public SvgReaderSettings()
            :base()
        {
            this._fontRegistry = FontRegistry.Installed;
            this._dpiX = 72;
            this._dpiY = 72;
            this._colorBitDepth = ColorBitDepth.Bit8;
        }

        public FontRegistry FontRegistry
        {
            get
            {
                return this._fontRegistry;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                this._fontRegistry = value;
            }
        }

        public float DpiX
        {
            get
            {
                return this._dpiX;
            }
            set
            {
                // Written as !(value > 0) so NaN also fails, because every comparison with NaN is
                // false; 0, -1, NaN and positive infinity all throw.
                if (!(value > 0) || float.IsInfinity(value))
                {
                    throw new ArgumentOutOfRangeException("value", ExceptionMessages.NEGATIVE_RESOLUTION); 
                }
                this._dpiX = value;
            }
        }

        public float DpiY
        {
            get
            {
                return this._dpiY;
            }
            set
            {
                if (!(value > 0) || float.IsInfinity(value))
                {
                    throw new ArgumentOutOfRangeException("value", ExceptionMessages.NEGATIVE_RESOLUTION); 
                }
                this._dpiY = value;
            }
        }

        public ColorBitDepth ColorBitDepth
        {
            get
            {
                return this._colorBitDepth;
            }
            set
            {
                // Rejects an integer cast to ColorBitDepth that names no member.
                if (!Enum.IsDefined(typeof(ColorBitDepth), value))
                {
                    throw new ArgumentOutOfRangeException("value", ExceptionMessages.ENUM_WRONG_VALUE);
                }
                this._colorBitDepth = value;
            }
        }

        public ResolveProfileCallback ResolveProfile
        {
            get
            {
                return this._resolveProfile;
            }
            set
            {
                this._resolveProfile = value;
            }
        }

        public ResolveImageCallback ResolveImage
        {
            get
            {
                return this._resolveImage;
            }
            set
            {
                this._resolveImage = value;
            }
        }
    }
}
