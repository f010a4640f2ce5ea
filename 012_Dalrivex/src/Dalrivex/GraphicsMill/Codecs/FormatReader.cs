/*
 * Defines the shared base for format readers. Each public member takes the object lock, calls an
 * internal underscore member that does the work, and releases the lock in a finally block, so
 * state reads and changes from several threads are serialized. Format descriptors are assigned
 * through internal setters that reject null and are read without locking. Opening sets the frame
 * count to one and closing sets it to zero, and frame checks compare indexes against that count.
 * When a background load stops, OnThreadStopping hands the loaded bitmap to the waiting frame,
 * frees the native tag data and releases the frame and reader locks.
 */
using System;
using System.Collections;
using System.IO;
using System.Security;
using Microsoft.Win32;
using Microsoft.VisualC;


namespace Dalrivex.GraphicsMill.Codecs
{	
	#region FormatReader
	public abstract partial class FormatReader : SyncHandler, IFormatReader
	{
		public virtual Int32 CodecPriority
		{
			get
			{
				Int32 ret = 0;
				return ret;
			}
		}

		public override void Dispose()
		{
			base.Dispose();
		}

		/// <summary>
		/// Each call builds a new FramesEnumerator over this reader.
		/// </summary>
		public virtual IEnumerator GetEnumerator()
		{
			IEnumerator ret = new FramesEnumerator(this);
			return ret;
		}

		#region IFormatReader properties implementation

		/// <summary>
		/// Reading the flag under the lock keeps it from being observed halfway through an Open or
		/// Close that holds the lock on another thread.
		/// </summary>
		public virtual Boolean Opened
		{
			get
			{
				this.Lock();
				Boolean ret;
				try
				{
					ret = this._Opened;
				}
				finally
				{
					this.Unlock();
				}
				return ret;
			}
		}

		public virtual Int64 MediaFormat
		{
			get
			{
				this.Lock();
				Int64 ret;
				try
				{
					ret = this._MediaFormat;
				}
				finally
				{
					this.Unlock();
				}
				return ret;
			}
		}

		#endregion
		
		#region IFormatReader methods implementation

		/// <summary>
		/// Holding the lock means a frame load cannot overlap Open, Close or another load on this
		/// reader. An exception from _LoadFrame propagates after the unlock, so callers never see a
		/// partial result.
		/// </summary>
		public virtual IFrame LoadFrame(Int32 index)
		{
			IFrame ret = null;
			this.Lock();
			try
			{
				ret = this._LoadFrame(index);
			}
			finally
			{
				this.Unlock();
			}
			return ret;
		}

		public virtual Int32 FrameCount
		{
			get
			{
				this.Lock();
				Int32 ret;
				try
				{
					ret = this._FrameCount;
				}
				finally
				{
					this.Unlock();
				}
				return ret;
			}
		}

		/// <summary>
		/// True in this base class; subclasses may override it.
		/// </summary>
		public virtual Boolean IsFrameSeekable
		{
			get
			{
				Boolean ret = true;
				return ret;
			}
		}


		public virtual void Open(Stream stream)
		{
			this.Lock();
			try
			{
				this._Open(stream);
			}
			finally
			{
				this.Unlock();
			}
		}

		public virtual void Open(String fileName)
		{
			this.Lock();
			try
			{
				this._Open(fileName);
			}
			finally
			{
				this.Unlock();
			}
		}

		public virtual void Close()
		{
			this.Lock();
			try
			{
				this._Close();
			}
			finally
			{
				this.Unlock();
			}
		}

		/// <summary>
		/// The stream overload asks the subclass through OnCheckForSupport; the file-name overload
		/// below opens the file itself.
		/// </summary>
		public virtual Boolean CheckForSupport(Stream stream)
		{
			this.Lock();
			Boolean ret;
			try
			{
				ret = this._CheckForSupport(stream);
			}
			finally
			{
				this.Unlock();
			}
			return ret;
		}

		public virtual Boolean CheckForSupport(String fileName)
		{
			this.Lock();
			Boolean ret;
			try
			{
				ret = this._CheckForSupport(fileName);
			}
			finally
			{
				this.Unlock();
			}
			return ret;
		}

		/// <summary>
		/// The descriptor getters read their fields without taking the lock, unlike the state
		/// getters above.
		/// </summary>
		public virtual String DefaultExtension
		{
			get
			{
				String ret = this.m_pDefaultExtension;
				return ret;
			}
		}

		public virtual String FormatName
		{
			get
			{
				String ret = this.m_pFormatName;
				return ret;
			}
		}

		public virtual String FormatDescription
		{
			get
			{
				String ret = this.m_pFormatDescription;
				return ret;
			}
		}

		public virtual String FilterString
		{
			get
			{
				String ret = this.m_pFilterString;
				return ret;
			}
		}

		public virtual String MimeType
		{
			get
			{
				String ret = this.m_pMimeType;
				return ret;
			}
		}
		#endregion

		#region Internal Properties
		

		/// <summary>
		/// Storing the media format is followed at once by UpdateFormatInfo; the getter only
		/// returns the stored value.
		/// </summary>
		internal Int64 _MediaFormat
		{
			get
			{
				Int64 ret = this.m_intMediaFormat;
				return ret;
			}
			set
			{
				this.m_intMediaFormat = value;
				this.UpdateFormatInfo();
			}
		}

		internal Int32 _FrameCount
		{
			get
			{
				Int32 ret = this.m_intFrameCount;
				return ret;
			}
			// The lower bound is -1: values -1 and 0 are stored, while -2 throws
			// ArgumentOutOfRangeException.
			set
			{
				if (value < -1)
				{
					throw new ArgumentOutOfRangeException("frameCount");
				}
				this.m_intFrameCount = value;
			}
		}
		#endregion
      
		#region Internal Methods


		internal Boolean _CheckForSupport(Stream stream)
		{
			Boolean ret = this.OnCheckForSupport(stream);
			return ret;
		}

		/// <summary>
		/// A null name throws before the file system is touched. The file is opened read-only, and
		/// the stream is disposed in finally even if the check throws; a missing file surfaces as
		/// the FileStream exception.
		/// </summary>
		internal Boolean _CheckForSupport(String fileName)
		{
			Stream stream = null;
			if (fileName == null)
			{
				throw new ArgumentNullException("fileName");
			}
			Boolean ret;
			try
			{
				stream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
				ret = this._CheckForSupport(stream);
			}
			finally
			{
				if (stream != null)
                    stream.Dispose();
			}
			return ret;
		}

		#endregion

		#region Internal Pointers

		internal unsafe ImagingFramework.MetaData* _InternalMetaData
		{
			get
			{
				ImagingFramework.MetaData* ret = this.m_pInternalMetaData;
				return ret;
			}
		}

		internal unsafe ImagingFramework.ItemTag* _InternalItemTag
		{
			get
			{
				ImagingFramework.ItemTag* ret = this.m_pInternalItemTag;
				return ret;
			}
		}
		#endregion		

		#region Internal Fields


		/// <summary>
		/// Each descriptor setter rejects null with ArgumentNullException, while an empty string is
		/// accepted.
		/// </summary>
		internal String _DefaultExtension
		{
			get
			{
				String ret = this.m_pDefaultExtension;
				return ret;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("defaultExtension");
				}
				this.m_pDefaultExtension = value;
			}
		}

		internal String _FormatName
		{
			get
			{
				String ret = this.m_pFormatName;
				return ret;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("formatName");
				}
				this.m_pFormatName = value;
			}
		}

		internal String _FormatDescription
		{
			get
			{
				String ret = this.m_pFormatDescription;
				return ret;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("formatDescription");
				}
				this.m_pFormatDescription = value;
			}
		}

		internal String _FilterString
		{
			get
			{
				String ret = this.m_pFilterString;
				return ret;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("filterString");
				}
				this.m_pFilterString = value;
			}
		}

		internal String _MimeType
		{
			get
			{
				String ret = this.m_pMimeType;
				return ret;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("mimeType");
				}
				this.m_pMimeType = value;
			}
		}
		#endregion

		#region Virtual methods

		/// <summary>
		/// The base behaviour reports one frame, so CheckFrameParams accepts only index 0.
		/// </summary>
		protected internal virtual void OnOpen()
		{
			this.m_intFrameCount = 1;
		}

		/// <summary>
		/// Resetting the count to zero makes CheckFrameParams reject every index after closing.
		/// </summary>
		protected internal virtual void OnClose()
		{
			this.m_intFrameCount = 0;
		}

		/// <summary>
		/// A frame passes only if the reader is opened, the frame is non-null and its index lies in
		/// [0, FrameCount). With FrameCount 3, indexes 0, 1 and 2 pass and -1 or 3 throw
		/// ArgumentException; with FrameCount -1 or 0, no index passes.
		/// </summary>
		protected internal virtual void CheckFrameParams(Frame frame)
		{
			this.CheckOpened();
			if (frame == null)
			{
				throw new ArgumentNullException("frame");
			}
			if ((frame._Index < 0) || (frame._Index >= this._FrameCount))
			{
				throw new ArgumentException("Frame index is out of range.", "frame");
			}
		}
		
		/// <summary>
		/// Runs when the load worker stops. A null exception means the load succeeded and the
		/// result is delivered to m_pFrameToLoad; otherwise the frame leaves its loading state with
		/// no bitmap.
		/// </summary>
		protected internal override unsafe void OnThreadStopping(Exception exception)
		{			
			Bitmap bmp = null;
			try
			{
				if (exception == null)
				{
					// The native tag bitmap is wrapped in a managed Bitmap, or null is passed when
					// the tag holds none.
					bmp = (ImagingFramework.GetTagBitmap(this.m_pInternalItemTag) == null) ? null : new Bitmap(ImagingFramework.GetTagBitmap(this.m_pInternalItemTag));
					
					// m_enAction selects the frame callback that receives the result; any other
					// action value drops the bitmap.
					if (this.m_enAction == FormatReader.ActionType.BitmapLoading)
					{	
						this.m_pFrameToLoad._BitmapLoadingComplete(bmp);
					}
					else if (this.m_enAction == FormatReader.ActionType.ThumbnailLoading)
					{	
						this.m_pFrameToLoad._ThumbnailLoadingComplete(bmp);
					}
				}
				else
				{						
					this.m_pFrameToLoad.UnlockLoadingBitmap((Bitmap)null);						
				}				
			}
			finally
			{			
				// The native tag data is freed on both success and failure. The frame is then
				// unlocked and cleared so the next load starts without it.
				ImagingFramework.FreeDataItem((ImagingFramework.DataItem*)this.m_pInternalItemTag);
				if (this.m_pFrameToLoad != null)
				{						
					this.m_pFrameToLoad.Unlock();
					this.m_pFrameToLoad = null;		
				}	
				// The nested try makes the reader's own Unlock run even if the base stopping logic
				// throws.
				try
				{
					base.OnThreadStopping(exception);
				}
				finally
				{
					this.Unlock();
				}				
			}						
		}

		#endregion
	}
	#endregion	

}
