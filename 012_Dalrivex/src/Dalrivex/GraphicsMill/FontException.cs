using System;

namespace Dalrivex.GraphicsMill
{
	/// <summary>
	/// The exception that is thrown when a font cannot be loaded or used.
	/// </summary>
	[Serializable]
	public class FontException : Exception
	{
		public FontException()
		{
		}

		public FontException(string message) : base(message)
		{
		}

		public FontException(string message, Exception innerException) : base(message, innerException)
		{
		}

		protected FontException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
		{
		}
	}
}
