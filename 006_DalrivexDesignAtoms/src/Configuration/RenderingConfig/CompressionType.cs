namespace Dalrivex.DesignAtoms.Configuration.RenderingConfig
{
    /// <summary>
    /// Compression of rendered output files.
    /// </summary>
    public enum CompressionType
    {
        Default,
        None,
        Lzw,
        Flate,
        Gzip,
        Jpeg,
        Jpeg2000,
        Ccitt1D,
        Ccitt3,
        Ccitt4,
        JpegPreferred
    }
}
