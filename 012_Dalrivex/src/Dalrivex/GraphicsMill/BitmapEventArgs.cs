using System;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.Codecs;
using System.Windows.Forms;

namespace Dalrivex.GraphicsMill
{
	/// <summary>
	/// Contains information about an <see cref="Dalrivex.GraphicsMill.ExceptionEvents.Error"/> event.
	/// </summary>
	public class ErrorEventArgs : EventArgs
	{
		/// <summary>
		/// Holds the exception passed to the constructor; it may be null, as when a stop is
		/// reported without an error.
		/// </summary>
		private Exception m_pException;

		public ErrorEventArgs(Exception exception) 
		{
			m_pException = exception;
		}

		/// <summary>
		/// Gets an exception related to the event.
		/// </summary>
		public Exception Exception
		{
			get
			{
				return m_pException;
			}
		}
	}
    	
	/// <summary>
	/// Contains information about the <see cref="Dalrivex.GraphicsMill.ImageEvents.Saving"/> event.
	/// </summary>
	public class BitmapSavingEventArgs : EventArgs
	{
		/// <summary>
		/// Gets a reference to the <see cref="Dalrivex.GraphicsMill.Codecs.IEncoderOptions"/> class.
		/// </summary>
		private IEncoderOptions m_pOptions = null;
		/// <summary>
		/// Contains the value of the <see cref="Cancel"/> property.
		/// </summary>
		private bool m_bCancel = false;
        
		/// <summary>
		/// Creates a new instance of the <see cref="BitmapSavingEventArgs"/> class using the specified <see cref="Dalrivex.GraphicsMill.Codecs.IEncoderOptions"/> object. 
		/// </summary>
		/// <param name="options">The encoder options class that contains image format parameters.</param>
		public BitmapSavingEventArgs(IEncoderOptions options)
		{
			// The options object is kept by reference, so handlers that change it affect the
			// object the caller passed in.
			m_pOptions = options;
		}

		/// <summary>
		/// Gets the <see cref="Dalrivex.GraphicsMill.Codecs.IEncoderOptions"/> class that contains image format parameters.
		/// </summary>
		public IEncoderOptions Options
		{
			get
			{
				return m_pOptions;
			}
		}

		/// <summary>
		/// Gets or sets the value indicating whether the event handler wants to cancel the saving operation.
		/// </summary>
		public bool Cancel
		{
			get
			{
				return m_bCancel;
			}
			// The flag starts false, so saving proceeds unless a handler sets it to true.
			set
			{
				m_bCancel = value;
			}
		}
	}

	/// <summary>
	/// Contains information about the <see cref="Dalrivex.GraphicsMill.ImageEvents.Changing"/> event.
	/// </summary>
	public class BitmapChangingEventArgs : EventArgs
	{
		/// <summary>
		/// Contains the value of the <see cref="Change"/> property.
		/// </summary>
		private BitmapChange m_enChange;
		/// <summary>
		/// Contains the value of the <see cref="Cancel"/> property.
		/// </summary>
		private bool m_bCancel;

		/// <summary>
		/// Creates a new instance of the <see cref="BitmapChangingEventArgs"/> class.
		/// </summary>
		/// <param name="change">Bitmap change(s) that will be performed.</param>
		public BitmapChangingEventArgs(BitmapChange change) 
		{
			m_enChange = change;
		}

		/// <summary>
		/// Gets or sets the bitmap change that will be performed.
		/// </summary>
		public BitmapChange Change
		{
			get
			{
				return m_enChange;
			}
			// The change can be rewritten by a handler before the change is performed.
			set
			{
				m_enChange = value;
			}
		}
		/// <summary>
		/// Gets or sets the value indicating whether the handler wants to cancel the bitmap change.
		/// </summary>
		public bool Cancel
		{
			get
			{
				return m_bCancel;
			}
			// The flag starts false, so the change proceeds unless a handler sets it to true.
			set
			{
				m_bCancel = value;
			}
		}
	}

	/// <summary>
	/// Contains information about the <see cref="Dalrivex.GraphicsMill.ImageEvents.Changed"/> event.
	/// </summary>
	public class BitmapChangedEventArgs : EventArgs
	{
		/// <summary>
		/// Contains the value of the <see cref="Change"/> property. 
		/// </summary>
		private BitmapChange m_enChange;

		/// <summary>
		/// Creates a new instance of the <see cref="BitmapChangedEventArgs"/> class.
		/// </summary>
		/// <param name="change">Bitmap change(s) that has been performed.</param>
		public BitmapChangedEventArgs(BitmapChange change) 
		{
			m_enChange = change;
		}

		/// <summary>
		/// Gets the bitmap change(s) that has been performed.
		/// </summary>
		public BitmapChange Change
		{
			get
			{
				return m_enChange;
			}
			// The setter is public even though the summary describes the property as read-only.
			set
			{
				m_enChange = value;
			}
		}
	}
}
