using System;

namespace Dalrivex.DesignAtoms.StorageServices
{
    /// <summary>
    /// Raised by a state storage after a state of a user was saved or deleted.
    /// </summary>
    public class StateChangedEventArgs : EventArgs
    {
        public StateChangedEventArgs(string userId, string stateId)
        {
            UserId = userId;
            StateId = stateId;
        }

        public string UserId { get; }

        public string StateId { get; }
    }
}
