/*
 * Temporary state storage keyed by user and state id, which also provides file protection flags
 * and rollback through its two base interfaces. AddState returns a string, GetState validates only
 * when asked, and GetDelayedTempStates lists states as key-value string pairs.
 */
using System.Collections.Generic;
using Dalrivex.DesignEditor.Code.Model;

namespace Dalrivex.DesignEditor.Code.StateManagement
{
    public interface ITempStateStorage : IFileProtectionProvider, IRollbackStateStorage
    {
        KeyValuePair<string, string>[] GetDelayedTempStates();

        string AddState(string userId, string stateId, SpState state);

        SpState GetState(string userId, string stateId, bool validate = false);

        void RemoveState(string userId, string stateId);

        bool StateExists(string userId, string stateId);

        byte[] GetStateHash(string userId, string stateId);
    }
}
