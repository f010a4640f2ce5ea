/*
 * Raw profile file storage: lists file names, reads and writes profile content as streams, and
 * raises an event when a profile changes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Dalrivex.DesignAtoms.ColorManagement.Storage
{
    public interface IColorProfileStorage
    {
        event EventHandler<ColorProfileEventArgs> ColorProfileChanged;

        Task<IEnumerable<string>> ListColorProfilesAsync();

        Task<Stream> LoadColorProfileAsync(string filename);

        Task SaveColorProfileAsync(string filename, Stream content);
    }
}
