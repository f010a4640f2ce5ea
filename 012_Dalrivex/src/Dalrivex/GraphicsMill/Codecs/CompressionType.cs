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
        /// <summary>Deflate compression as PDF names it; the same as Zip.</summary>
        Flate = Zip,
        /// <summary>CCITT modified Huffman (one-dimensional) compression; the same as CcittRle.</summary>
        Ccitt1D = CcittRle,
        /// <summary>PackBits run-length compression; the same as Rle.</summary>
        Packbits = Rle,
        Jpeg2000 = 14,
        Gzip = 15,
        /// <summary>The compression the codec uses by default.</summary>
        Default = 16
    }
}
