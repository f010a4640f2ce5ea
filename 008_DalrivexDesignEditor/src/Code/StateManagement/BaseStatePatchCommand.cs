/*
 * Base class for commands that patch an SpState using a file cache. DownloadToCache reads a URL
 * through WebClient, stores the stream in the cache under a new GUID and returns that GUID. Type
 * reports the concrete subclass name.
 */
using System.Net;
using Dalrivex.DesignAtoms.Storage;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.DesignEditor.Code.Model;
using System;
using System.Threading.Tasks;

namespace Dalrivex.DesignEditor.Code.StateManagement
{
    public abstract class BaseStatePatchCommand : IStatePatchCommand
    {
        public abstract Task Patch(SpState state, IFileCache fileCache);

        protected async Task<string> DownloadToCache(string url, IFileCache fileCache)
        {
            using (var webClient = new WebClient())
            using (var stream = await webClient.OpenReadTaskAsync(url))
            {
                var guid = Guid.NewGuid().ToString();
                fileCache.AddFileWithId(guid, stream, false);
                return guid;
            }
        }

        public string Type { get { return GetType().Name; } }
    }
}
