/*
 * Pushes, pulls, checks, hashes and deletes states held in external storage, all asynchronously,
 * behind an Enabled flag that callers can test first.
 */
using System.IO;
using System.Threading.Tasks;

namespace Dalrivex.DesignEditor.Code.StateManagement
{
    public interface IExternalStateStorage
    {
        bool Enabled { get; }

        Task<bool> PushState(Stream stateStream, string userId, string stateId);

        Task<Stream> PullState(string userId, string stateId);

        Task<bool> IsExists(string userId, string stateId);

        Task<byte[]> GetStateHash(string userId, string stateId);

        Task<bool> DeleteStateAsync(string userId, string stateId);
    }
}
