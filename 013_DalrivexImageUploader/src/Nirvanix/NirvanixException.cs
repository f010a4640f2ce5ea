using System;
using System.Runtime.Serialization;
namespace Dalrivex.ImageUploader.Nirvanix
{
    /// <summary>
    ///     Provides information about an exception that is triggered by Nirvanix services.
    /// </summary>
	[Serializable]
	public class NirvanixException : Exception, ISerializable
	{
		/// <summary>
		///     Initialize a new instance of NirvanixException.
		/// </summary>
		public NirvanixException()
			: base()
		{
		}

		/// <summary>
		///     Initialize a new instance of NirvanixException with specified parameters.
		/// </summary>
		public NirvanixException(string message)
			: base(message)
		{
		}

		/// <summary>
		///     Initialize a new instance of NirvanixException with specified parameters.
		/// </summary>
		public NirvanixException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		/// <summary>
		///     Serialization constructor.
		/// </summary>
		protected NirvanixException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			// Base constructor is sufficient
		}
	}
}
