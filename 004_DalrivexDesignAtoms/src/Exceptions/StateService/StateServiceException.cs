/*
 * Base for the state service exceptions. It carries the user id and state id of the affected
 * state, both set once in the constructor.
 */
using System;

namespace Dalrivex.DesignAtoms.Exceptions.StateService
{
    public class StateServiceException : Exception
    {
        public string UserId { get; }

        public string StateId { get; }

        /// <summary>
        /// The state id comes before the user id, and the derived classes pass them in the same
        /// order.
        /// </summary>
        public StateServiceException(string message, Exception innerException, string stateId, string userId) : base(message, innerException)
        {
            StateId = stateId;
            UserId = userId;
        }

        public StateServiceException(string message, string stateId, string userId) : this(message, null, stateId, userId)
        {
        }
    }
}
