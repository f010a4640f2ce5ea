namespace Dalrivex.DesignAtoms.Services
{
    using System.IO;
    using System.Threading.Tasks;

    /// <summary>
    /// Расширение интерфейса для работы с расширенными локациями. См. <see cref="IFontService"/>
    /// </summary>
    internal interface IFontServiceExtended
    {
        /// <summary>
        /// Returns a compressed stream of the font's data.
        /// </summary>
        Task<Stream> GetCompressedFontStreamAsync(string postscriptName);

        /// <summary>
        /// Same as the Async version.
        /// </summary>
        [System.Obsolete("This method is obsolete, use GetCompressedFontStreamAsync instead.")]
        Task<Stream> GetCompressedFontStream(string postscriptName);
    }
}
