/*
 * Turns a set of CcFileInfo entries into a list of full paths, ordered and filtered by the
 * FilesHandlerOptions given at construction. GetFiles sorts first, using GetSortFunction to pick
 * the key, then narrows by extension and by a name substring, and finally projects each entry to
 * FullName.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Dalrivex.DesignEditor.Code.Controllers
{
    public class FilesHandler
    {
        private readonly FilesHandlerOptions _filesHandlerOptions;

        public FilesHandler(FilesHandlerOptions filesHandlerOptions)
        {
            // A null options argument means defaults: sort by date ascending with no filtering.
            _filesHandlerOptions = filesHandlerOptions ?? new FilesHandlerOptions();
        }


        public List<string> GetFiles(IEnumerable<CcFileInfo> fileInfos)
        {
            fileInfos = _filesHandlerOptions.Reversed
                ? fileInfos.OrderByDescending(x => GetSortFunction(x, _filesHandlerOptions.FileOrderBy))
                : fileInfos.OrderBy(x => GetSortFunction(x, _filesHandlerOptions.FileOrderBy));

            if (_filesHandlerOptions.AllowedExtensions != null)
            {
                var allowedExtensions = _filesHandlerOptions.AllowedExtensions.Where(x => !string.IsNullOrEmpty(x)).ToArray();
                if (allowedExtensions.Any())
                {
                    // The file's extension is lowercased and its dot removed before an exact
                    // match, so an entry "png" admits photo.PNG while "PNG" or ".png" admits
                    // nothing. Files without an extension yield an empty string, which never
                    // matches because empty entries were dropped above.
                    fileInfos = fileInfos.Where(file => Array.IndexOf(allowedExtensions,
                            Path.GetExtension(file.Name)?.Replace(".", "").ToLowerInvariant()) != -1)
                        .ToList();
                }
            }

            if (!string.IsNullOrWhiteSpace(_filesHandlerOptions.Filter))
            {
                // Case-insensitive ordinal substring test against the file name only, not the full
                // path.
                fileInfos = fileInfos.Where(x => (CultureInfo.InvariantCulture.CompareInfo.IndexOf(x.Name, _filesHandlerOptions.Filter, CompareOptions.OrdinalIgnoreCase) >= 0)).ToList();
            }

            return fileInfos.Select(x => x.FullName).ToList();
        }

        /// <summary>
        /// Returns the key boxed as object; ordering works because a given FileOrderBy always
        /// yields one type (DateTime, long or string), and any other value falls back to the name.
        /// </summary>
        private object GetSortFunction(CcFileInfo fileInfo, FileOrderBy type)
        {
            switch (type)
            {
                case FileOrderBy.Date:
                    return fileInfo.CreationTime;
                case FileOrderBy.Size:
                    return fileInfo.Length;
                case FileOrderBy.Extension:
                    return Path.GetExtension(fileInfo.Name);
                default:
                    return fileInfo.Name;
            }
        }
    }
}
