/*
 * Holds the options for writing a bitmap-format file: a compression setting that may be only None
 * or Rle, which ToFrame copies onto a new BmpFrame. Both constructors also set the inherited
 * m_intMediaFormat to 2.
 */
using System;

namespace Dalrivex.GraphicsMill.Codecs
{
    /// <include file='Codecs/BmpEncoderOptions_Class.doc.xml' path='doc/member[@name="BmpEncoderOptions"]/*'/>
    public sealed class BmpEncoderOptions : EncoderOptions
    {

        // Fields.
        CompressionType m_enCompressionType;

        // Constructors.
        /// <include file='Codecs/BmpEncoderOptions_Constructor_CompressionType.doc.xml' path='doc/member[@name="M:BmpEncoderOptions.#ctor(CompressionType)"]/*'/>
        public BmpEncoderOptions(CompressionType compression)
        {
            // Goes through the property setter, so an unsupported compression throws here, before
            // m_intMediaFormat is set.
            this.Compression = compression;
            m_intMediaFormat = 2;
        }
        /// <include file='Codecs/BmpEncoderOptions_Constructor.doc.xml' path='doc/member[@name="M:BmpEncoderOptions.#ctor"]/*'/>
        public BmpEncoderOptions()
        {
            // The parameterless constructor writes the field directly; None is one of the two
            // values the setter accepts.
            m_enCompressionType = CompressionType.None;
            m_intMediaFormat = 2;
        }

       
        // Properties.
        /// <include file='Codecs/BmpEncoderOptions_Compression.doc.xml' path='doc/member[@name="P:BmpEncoderOptions.Compression"]/*'/>
        public CompressionType Compression
        {
            get
            {
                CompressionType retValue = m_enCompressionType;
                return retValue;
            }
            set
            {            
                // ValidateEnum runs first. After it, only None and Rle are stored; any other value
                // reaches the default branch and throws ArgumentException, leaving the stored
                // compression unchanged.
                Validator.ValidateEnum("compression", typeof(CompressionType), value);

                switch (value)
                {
                    case CompressionType.None:
                    case CompressionType.Rle:
                        m_enCompressionType = value;
                        break;
                    default:
                        throw new System.ArgumentException("The compression type you specified is not supported by bitmap format.", "compression");
                }
            }
        }
        // Methods.
        /// <exclude/>
        public sealed override Frame ToFrame()
        {
            BmpFrame tempVar = null;
            // Each call builds a fresh BmpFrame, so a later change to Compression does not affect
            // frames already returned.
            tempVar = new BmpFrame();
            tempVar.Compression = m_enCompressionType;
            Frame tempResult = (Frame)tempVar;
            return tempResult;
        }
    }
}
