/*
 * Asynchronous access to font streams by path and to font file listings, plus a
 * font-collection-changed event.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Dalrivex.DesignAtoms
{
    public interface IFontStorage
    {
        event EventHandler<EventArgs> FontCollectionChanged;

        Task<Stream> GetFontStreamByPath(string fileName);

        Task<IEnumerable<string>> GetFontFilesAsync(string path, bool includeSubfolders);
    }
}
