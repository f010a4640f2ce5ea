/*
 * Extends IFontStorage with writes and queries: adding a font file from a stream with an overwrite
 * flag, removing files or folders, and existence checks. Folder listing is synchronous and file
 * listing is asynchronous.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Dalrivex.DesignAtoms
{
    public interface IManagedFontStorage : IFontStorage
    {
        void AddFontFile(string folderPath, string fileName, Stream stream, bool overwrite);

        bool RemoveFontFile(string filePath);

        bool RemoveFontDirectory(string directoryPath);

        bool IsFontFileExists(string filePath);

        bool IsFontDirectoryExists(string folderPath);

        IEnumerable<string> GetFontFoldersByPath(string folderPath, bool includeSubfolders);

        Task<IEnumerable<string>> GetFontFilesByPathAsync(string folderPath, bool includeSubfolders);
    }
}
