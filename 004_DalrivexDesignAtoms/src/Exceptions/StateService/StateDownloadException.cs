/*
 * State service exception for a failed download, carrying the state and user ids and an optional
 * inner cause.
 */
using System;

namespace Dalrivex.DesignAtoms.Exceptions.StateService
{
    /// <summary>
    /// Both constructors end in the base constructor; the short one passes a null inner exception.
    /// </summary>
    public class StateDownloadException : StateServiceException
    {
        public StateDownloadException(string message, Exception innerException, string stateId, string userId) : base(message, innerException, stateId, userId)
        {
        }

        public StateDownloadException(string message, string stateId, string userId) : this(message, null, stateId, userId)
        {
        }
    }
}
