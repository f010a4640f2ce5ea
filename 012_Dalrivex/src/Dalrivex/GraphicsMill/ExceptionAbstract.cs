/*
 * Gives the imaging library a managed exception hierarchy rooted at a class deriving from
 * ApplicationException, with subclasses for locked objects and bitmaps, unopened objects, a
 * missing message loop, unfinished operations, timeouts and aborts. Each class has the usual
 * message, inner-exception and serialization constructors, plus an internal one that takes a
 * native ImagingFramework.Exception pointer and passes it up to the root. The root's constructor
 * turns that pointer into text through CreateErrorString. GetManagedException and
 * ThrowManagedException take an opaque native handle and let Kernel.CreateManagedException build
 * the managed object.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Dalrivex.GraphicsMill
{
	[Serializable]
	public class Exception : ApplicationException
	{
		/// <summary>
		/// Returns an empty string when the exception pointer or its message pointer is null, so a
		/// constructor built from native data never gets a null message.
		/// </summary>
		internal static unsafe string CreateErrorString(ImagingFramework.Exception* exception)
		{
			string valueStr = "";

			if (exception != null)
			{
				if (exception->Message() != null)
				{
					// PtrToStringAuto reads characters up to the first null terminator, using the
					// platform's default character set.
					valueStr = Marshal.PtrToStringAuto(
						new IntPtr(exception->Message()));
				}
			}

			return valueStr;
		}

		/// <summary>
		/// Never returns normally: a zero handle raises ArgumentNullException inside
		/// GetManagedException, and any other handle leads to a throw of the converted exception.
		/// </summary>
		public static void ThrowManagedException(IntPtr unmanagedException)
		{
			throw GetManagedException(unmanagedException);
		}

		/// <summary>
		/// Casts the handle to a typed native pointer and leaves the choice of managed exception
		/// type to Kernel.CreateManagedException.
		/// </summary>
		public static unsafe System.Exception GetManagedException(IntPtr unmanagedException)
		{
			// Rejecting a zero handle here keeps a null pointer from reaching
			// Kernel.CreateManagedException.
			if (unmanagedException == IntPtr.Zero)
			{
				throw new ArgumentNullException("unmanagedException");
			}

			return Kernel.CreateManagedException(
				(ImagingFramework.Exception*)unmanagedException.ToPointer());
		}

		/// <summary>
		/// Deserialization constructor, which a [Serializable] exception type needs in order to be
		/// rebuilt from a stream.
		/// </summary>
		protected Exception(SerializationInfo info, 
					StreamingContext context) :
			base(info, context)
		{
		}

		public Exception(string message, System.Exception innerException) :
			base(message, innerException)
		{
		}

		public Exception(string message) :
			base(message)
		{
		}

		public Exception()
		{
		}

		/// <summary>
		/// Subclasses chain their native-pointer constructors to this one, so CreateErrorString
		/// runs once and the native text becomes the Message.
		/// </summary>
		internal unsafe Exception(ImagingFramework.Exception* exception) :
			base(CreateErrorString(exception))
		{
		}
	}

	[Serializable]
	public class ObjectLockedException: Exception
	{
		protected ObjectLockedException(SerializationInfo info, 
					StreamingContext context) :
			base(info, context)
		{
		}

		public ObjectLockedException(string message, System.Exception innerException) :
			base(message, innerException)
		{
		}

		public ObjectLockedException(string message) :
			base(message)
		{
		}

		public ObjectLockedException() : 
			base("The instance has already been locked from this thread.")
		{
		}

		/// <summary>
		/// Forwards the native pointer so the message comes from the native exception, not from the
		/// default text.
		/// </summary>
		internal unsafe ObjectLockedException(ImagingFramework.Exception* exception) :
			base(exception)
		{
		}
	}

	[Serializable]
	public class ObjectNotOpenedException: Exception
	{
		protected ObjectNotOpenedException(SerializationInfo info, 
					StreamingContext context) :
			base(info, context)
		{
		}

		public ObjectNotOpenedException(string message, System.Exception innerException) :
			base(message, innerException)
		{
		}

		/// <summary>
		/// The argument is a name, not a full message: passing "img" gives the message Object "img"
		/// has not been opened.
		/// </summary>
		public ObjectNotOpenedException(string name) :
			base(string.Format("Object \"{0}\" has not been opened.", name))
		{
		}

		public ObjectNotOpenedException() : 
			base("Object is not opened.")
		{
		}

		internal unsafe ObjectNotOpenedException(ImagingFramework.Exception* exception) :
			base(exception)
		{
		}
	}

	[Serializable]
	public class BitmapLockedException: Exception
	{
		protected BitmapLockedException(SerializationInfo info, 
					StreamingContext context) :
			base(info, context)
		{
		}

		public BitmapLockedException(string message, System.Exception innerException) :
			base(message, innerException)
		{
		}

		/// <summary>
		/// Same pattern as ObjectNotOpenedException: the name is placed inside a fixed sentence
		/// rather than used as the message itself.
		/// </summary>
		public BitmapLockedException(string name) :
			base(string.Format("Bitmap object \"{0}\" has been locked.", name))
		{
		}

		public BitmapLockedException() : 
			base("Bitmap has been locked.")
		{
		}

		internal unsafe BitmapLockedException(ImagingFramework.Exception* exception) :
			base(exception)
		{
		}
	}

	[Serializable]
	public class MessageLoopNotPresentedException: Exception
	{
		protected MessageLoopNotPresentedException(SerializationInfo info, 
					StreamingContext context) :
			base(info, context)
		{
		}

		public MessageLoopNotPresentedException(string message, System.Exception innerException) :
			base(message, innerException)
		{
		}

		public MessageLoopNotPresentedException(string message) :
			base(message)
		{
		}

		public MessageLoopNotPresentedException() : 
			base("Current thread doesn't contain message loop.")
		{
		}

		internal unsafe MessageLoopNotPresentedException(ImagingFramework.Exception* exception) :
			base(exception)
		{
		}
	}

	[Serializable]
	public class OperationNotCompletedException: Exception
	{
		protected OperationNotCompletedException(SerializationInfo info, 
					StreamingContext context) :
			base(info, context)
		{
		}

		public OperationNotCompletedException(string message, System.Exception innerException) :
			base(message, innerException)
		{
		}

		public OperationNotCompletedException(string message) :
			base(message)
		{
		}

		public OperationNotCompletedException() : 
			base("Operation requires to be completed to perform your action.")
		{
		}

		internal unsafe OperationNotCompletedException(ImagingFramework.Exception* exception) :
			base(exception)
		{
		}
	}

	[Serializable]
	public class TimeoutException: Exception
	{
		protected TimeoutException(SerializationInfo info, 
					StreamingContext context) :
			base(info, context)
		{
		}

		public TimeoutException(string message, System.Exception innerException) :
			base(message, innerException)
		{
		}

		public TimeoutException(string message) :
			base(message)
		{
		}

		public TimeoutException() : 
			base("The time is out.")
		{
		}

		internal unsafe TimeoutException(ImagingFramework.Exception* exception) :
			base(exception)
		{
		}
	}

	[Serializable]
	public class AbortedException: Exception
	{
		protected AbortedException(SerializationInfo info, 
					StreamingContext context) :
			base(info, context)
		{
		}

		public AbortedException(string message, System.Exception innerException) :
			base(message, innerException)
		{
		}

		public AbortedException(string message) :
			base(message)
		{
		}

		public AbortedException() : 
			base("Operation is aborted.")
		{
		}

		internal unsafe AbortedException(ImagingFramework.Exception* exception) :
			base(exception)
		{
		}
	}
}
