using System;

namespace Dalrivex.ImageUploaderFlash
{
	/// <summary>
	/// Represents an error that occurred during uploading.
	/// </summary>
	public class UploadException : Exception
	{
		/// <summary>
		/// Carries only a message; no inner exception is attached.
		/// </summary>
		public UploadException(string message) : base(message)
		{			
		}
	}
}
