/*
 * Two contracts over user design states. IStatesInfoService reports state info per user,
 * optionally extended and paged. IStatesService loads, saves, copies, deletes and hashes states
 * and checks whether they exist, mostly asynchronously. SaveStateAsync takes a saveSynchronously
 * flag, QueueDelayedSaveStateTasks queues pending save tasks, and the WaitAllSaveStateTasksAsync
 * overloads wait for outstanding save tasks, either for all users or for one.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Dalrivex.DesignAtoms.StorageServices;
using Dalrivex.DesignEditor.Code.Model;

namespace Dalrivex.DesignEditor.Code.StateManagement
{
    public interface IStatesInfoService
    {
        Model.StatesInfoResult GetStatesInfo(string userId);

        Model.StatesInfoResult GetStatesInfo(string userId, bool isExtended, int? pageNumber, int? pageSize);
    }

    public interface IStatesService
    {
        Task QueueDelayedSaveStateTasks();

        IEnumerable<StateInfo> GetStateFileInfos(string userId, int? take = null, int? skip = null, string search = null);

        Task<LoadStateResult> LoadStateAsync(string userId, string stateId);

        /// <summary>
        /// Unlike the two-argument overload, this one returns the SpState itself and takes a
        /// usePublicStorage flag.
        /// </summary>
        Task<SpState> LoadStateAsync(string userId, string stateId, bool usePublicStorage);

        Task<string> SaveStateAsync(string userId, SpState state, string stateId, bool saveSynchronously);

        Task<string> SaveStateAsync(string userId, SpState state, string stateId = null);

        Task WaitAllSaveStateTasksAsync();

        Task WaitAllSaveStateTasksAsync(string userId);

        Task<byte[]> GetStateHashAsync(string userId, string stateId);

        Task<bool> DeleteStateAsync(string userId, string stateId);

        Task<string> SaveStateFromStreamAsync(string userId, string stateId, Stream stream, bool optimized = false);

        Task CopyStateAsync(string sourceUserId, string sourceStateId, string destUserId, string destStateId, bool overwrite = false);

        /// <summary>
        /// checkTempStorage defaults to true, so a call that omits it also checks temporary
        /// storage.
        /// </summary>
        Task<StateExistsResult> StateExistsAsync(string userId, string stateId, bool checkTempStorage = true);

        Task<Stream> GetStateStreamAsync(string userId, string stateId);
    }
}
