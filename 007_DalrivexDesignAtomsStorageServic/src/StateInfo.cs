using System;

namespace Dalrivex.DesignAtoms.StorageServices
{
    /// <summary>
    /// A stored state as listed by IStateStorage.GetStateFileInfos: its id and when it last
    /// changed.
    /// </summary>
    public class StateInfo
    {
        public string StateId { get; set; }

        public DateTime LastModified { get; set; }
    }
}
