/*
 * Repairs an image given by path or by stream, returning a string either way.
 */
namespace Dalrivex.DesignAtoms.Storage.FileStorage
{
    using System.IO;

    public interface IFileRepairer
    {
        string FixFile(string imagePath);

        string FixFile(Stream image);
    }
}
