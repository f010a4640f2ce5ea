/*
 * Creates a state storage for a given user or a shared public one, and raises StateChanged with
 * StateChangedEventArgs.
 */
using System;
using Dalrivex.DesignAtoms.StorageServices;

namespace Dalrivex.DesignEditor.ServiceFactory
{
    public interface IStateStorageFactory
    {
        IStateStorage CreateUserStorage(string userId);

        IStateStorage CreatePublicStorage();

        event EventHandler<StateChangedEventArgs> StateChanged;
    }
}
