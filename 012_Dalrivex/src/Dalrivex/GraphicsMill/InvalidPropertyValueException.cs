/*
 * Declares an exception for invalid property values. It adds nothing to GMException and only
 * forwards the message, inner exception and serialization data.
 */
namespace Dalrivex.GraphicsMill
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    public class InvalidPropertyValueException : GMException
    {
        protected InvalidPropertyValueException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public InvalidPropertyValueException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public InvalidPropertyValueException(string message) : base(message)
        {
        }

        /// <summary>
        /// The message comes from GMException's parameterless constructor.
        /// </summary>
        public InvalidPropertyValueException()
        {
        }
    }
}
