/*
 * State service exception for a state that was not found, carrying the state and user ids.
 */
using System;

namespace Dalrivex.DesignAtoms.Exceptions.StateService
{
    public class StateNotFoundException : StateServiceException
    {
        public StateNotFoundException(string message, Exception innerException, string stateId, string userId) : base(message, innerException, stateId, userId)
        {
        }

        /// <summary>
        /// Calls the base short constructor directly, which also leaves the inner exception null.
        /// </summary>
        public StateNotFoundException(string message,  string stateId, string userId) : base(message, stateId, userId)
        {
        }
    }
}
