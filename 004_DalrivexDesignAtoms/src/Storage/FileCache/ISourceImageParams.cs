/*
 * Image parameters that also expose the source file's GraphicsMill FileFormat.
 */
namespace Dalrivex.DesignAtoms.Storage.FileCache
{
    using Dalrivex.DesignAtoms.Model.Configuration;
    using Dalrivex.GraphicsMill;

    public interface ISourceImageParams : IImageParams
    {
        FileFormat FileFormat { get; }
    }
}
