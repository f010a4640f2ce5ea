/*
 * State service exception for a failed delete, carrying the state and user ids and an optional
 * inner cause.
 */
using System;

namespace Dalrivex.DesignAtoms.Exceptions.StateService
{
    public class StateDeleteException : StateServiceException
    {
        public StateDeleteException(string message, Exception innerException, string stateId, string userId) : base(message, innerException, stateId, userId)
        {
           
        }

        /// <summary>
        /// Chains with a null inner exception.
        /// </summary>
        public StateDeleteException(string message, string stateId, string userId) : this(message, null, stateId, userId)
        {
            
        }
    }
}
