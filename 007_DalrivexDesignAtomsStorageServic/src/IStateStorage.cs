/*
 * Stores design state by state id and raises StateChanged on changes. An optimized flag is passed
 * when a state is saved and reported when it is read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Dalrivex.DesignAtoms.StorageServices
{
    public interface IStateStorage
    {
        bool DeleteState(string stateId);

        Task SaveStateAsync(Stream stateStream, string stateId, bool isOptimized);
        void CopyState(string sourceStateId, string destUserId, string destStateId, bool overwrite = false);

        byte[] GetStateHash(string stateId);

        /// <summary>
        /// The out flag tells the caller which form the stream holds. The second StateExists
        /// overload reports the same flag without opening a stream.
        /// </summary>
        Stream GetStateStream(string stateId, out bool optimizedState);

        bool StateExists(string stateId);

        bool StateExists(string stateId, out bool optimized);

        IEnumerable<StateInfo> GetStateFileInfos(int? take = null, int? skip = null, string search = null);

        event EventHandler<StateChangedEventArgs> StateChanged;

    }
}
