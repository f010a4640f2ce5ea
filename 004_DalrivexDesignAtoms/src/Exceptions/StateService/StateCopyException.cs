/*
 * State service exception for a failed copy. It records the target state and user ids and whether
 * overwriting was requested, in addition to the source ids held by the base.
 */
using System;

namespace Dalrivex.DesignAtoms.Exceptions.StateService
{
    public class StateCopyException : StateServiceException
    {
        public string TargetStateId { get; }

        public string TargetUserId { get; }

        public bool Overwrite { get; }

        /// <summary>
        /// The source ids go to the base StateId and UserId; in both pairs the state id comes
        /// before the user id.
        /// </summary>
        public StateCopyException(string message, Exception innerException, string sourceStateId, string sourceUserId, 
                                   string targetStateId, string targetUserId, bool overwrite)
            : base(message, innerException, sourceStateId, sourceUserId)
        {
            TargetStateId = targetStateId;
            TargetUserId = targetUserId;
            Overwrite = overwrite;
        }

        /// <summary>
        /// Chains to the full constructor with a null inner exception.
        /// </summary>
        public StateCopyException(string message, string sourceStateId, string sourceUserId,
                                       string targetStateId, string targetUserId, bool overwrite)
            : this(message, null, sourceStateId, sourceUserId, targetStateId, targetUserId, overwrite)
        {
        }
    }
}
