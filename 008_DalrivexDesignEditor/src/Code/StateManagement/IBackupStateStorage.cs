/*
 * Keeps backup copies of states per user and state id: it writes them from a stream
 * asynchronously, reads them back as a stream, tests whether they exist, removes them, and lists
 * all of them as key-value string pairs.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Dalrivex.DesignEditor.Code.StateManagement
{
    public interface IBackupStateStorage
    {
        bool IsStateExists(string userId, string stateId);

        Task BackupState(string userId, string stateId, Stream stream);

        void RemoveState(string userId, string stateId);

        Task<Stream> GetState(string userId, string stateId);

        KeyValuePair<string, string>[] GetStates();
    }
}
