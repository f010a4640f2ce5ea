/*
 * Gives manager states read-only access to stored profiles keyed by string.
 */
using System.Collections.Generic;

namespace Dalrivex.DesignAtoms.ColorManagement.Storage
{
    internal interface IColorProfileManagerStateContext
    {
        IReadOnlyDictionary<string, StoredColorProfile> ColorProfiles { get; }
    }
}
