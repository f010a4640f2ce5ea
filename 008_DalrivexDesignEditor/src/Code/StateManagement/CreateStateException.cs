/*
 * A custom exception with no members of its own, whose constructors pass any message and inner
 * exception to Exception.
 */
using System;

namespace Dalrivex.DesignEditor.Code.StateManagement
{
    public class CreateStateException : Exception
    {
        public CreateStateException()
        {
        }

        public CreateStateException(string message) : base(message)
        {
        }

        /// <summary>
        /// Keeps the causing exception in InnerException so handlers can still reach it.
        /// </summary>
        public CreateStateException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
