namespace Dalrivex.GraphicsMill.Codecs
{
    /// <summary>
    /// Numbering has gaps at 9, 10 and 12; keep existing values fixed.
    /// </summary>
    public enum CompressionType
    {
        Unknown = 0,
        None = 1,
        Rle = 2,
        Jpeg = 3,
        Zip = 4,
        CcittRle = 5,
        Ccitt3 = 6,
        Ccitt4 = 7,
        Lzw = 8,
        Ojpeg = 11,
        Png = 13,

        /// <summary>Deflate compression: the same as Zip, under the name PDF gives it.</summary>
        Flate = Zip,

        /// <summary>CCITT one-dimensional modified Huffman run-length coding: the same as CcittRle.</summary>
        Ccitt1D = CcittRle,

        /// <summary>PackBits run-length compression: the same as Rle.</summary>
        Packbits = Rle,

        Gzip = 14,
        Jpeg2000 = 15,

        /// <summary>The compression the codec chooses by default.</summary>
        Default = 16
    }
}
