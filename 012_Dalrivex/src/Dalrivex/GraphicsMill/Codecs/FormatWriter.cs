/*
 * Defines the shared base for format writers: public members take the object lock and forward to
 * internal underscore members, and the On hooks are empty here for subclasses. _AddFrame records
 * the frame being saved and lets frame and writer exchange encoder options around the frame's
 * saving event. It then runs the before-hook and the left, top and bitmap steps, and it runs the
 * after-hook whether or not those steps throw; the bitmap step starts a worker thread. When that
 * thread stops, OnThreadStopping raises the saved event on success and releases the frame and
 * writer locks. Abort, Pause and Continue also reach the reader behind the frame being saved.
 */
using System;
using System.IO;
using System.Security;
using Microsoft.Win32;
using Microsoft.VisualC;


namespace Dalrivex.GraphicsMill.Codecs
{	
	#region FormatWriter
	public abstract partial class FormatWriter : SyncHandler, IFormatWriter, IPixelFormatSupport
	{	
		#region Public Interface

		public virtual Int32 CodecPriority
		{
			get
			{
				Int32 ret = 0;
				return ret;
			}
		}

		/// <summary>
		/// The saved event is raised only when no exception was reported. The frame unlock, the
		/// base handling and the writer unlock run in every case, and the writer unlock runs even
		/// if the base throws.
		/// </summary>
		protected internal override void OnThreadStopping(Exception exception)
		{
			try
			{
				if (exception == null)
				{
					this.m_pFrameToSave._RaiseBitmapSavedEvent();
				}
			}
			finally
			{
				this.m_pFrameToSave.Unlock();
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

		public override void Dispose()
		{
			base.Dispose();
		}

		/// <summary>
		/// The reader feeding the frame being saved is aborted before this writer. With no frame in
		/// progress, or a frame without a reader, only the writer is aborted.
		/// </summary>
		public override void Abort()
		{
			FormatReader reader = null;
			if (this.m_pFrameToSave != null)
			{
				reader = this.m_pFrameToSave.get__FormatReader();
				if(reader  != null)
				{
					reader.Abort();
				}
			}
			base.Abort();
		}

		/// <summary>
		/// Uses the same forwarding as Abort: the source reader is paused first, then this writer.
		/// </summary>
		public override void Pause()
		{
			FormatReader reader = null;
			if (this.m_pFrameToSave != null)
			{
				reader = this.m_pFrameToSave.get__FormatReader();
				if(reader  != null)
				{
					reader.Pause();
				}
			}
			base.Pause();
		}
		
		/// <summary>
		/// Resumes the source reader first, then this writer.
		/// </summary>
		public override void Continue()
		{
			FormatReader reader = null;
			if (this.m_pFrameToSave != null)
			{
				reader = this.m_pFrameToSave.get__FormatReader();
				if(reader  != null)
				{
					reader.Continue();
				}
			}
			base.Continue();
		}
		#endregion

		#region IFormatWriter properties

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

		#region IFormatWriter methods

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

		/// <summary>
		/// Reads _SupportedPixelFormats under the lock so the value is not taken while another
		/// locked call is running.
		/// </summary>
		public virtual PixelFormat[] SupportedPixelFormats
		{
			get
			{
				PixelFormat[] ret = null;
				this.Lock();
				try
				{
					ret = this._SupportedPixelFormats;						
				}
				finally
				{
					this.Unlock();
				}
				return ret;					
			}
		}

		public virtual Boolean IsPixelFormatSupported(PixelFormat format)
		{
			this.Lock();
			Boolean ret;
			try
			{
				ret = this._IsPixelFormatSupported(format);						
			}
			finally
			{
				this.Unlock();
			}
			return ret;			
		}

		public virtual void ImportEncoderOptions(IEncoderOptions options)
		{
			this.Lock();
			try
			{
				this._ImportEncoderOptions(options);						
			}
			finally
			{
				this.Unlock();
			}			
		}

		public virtual IEncoderOptions ExportEncoderOptions()
		{			
			IEncoderOptions ret = null;
			this.Lock();
			try
			{
				ret = this._ExportEncoderOptions() ;						
			}
			finally
			{
				this.Unlock();
			}			
			return ret;
		}

		public virtual void ExportEncoderOptions(IEncoderOptions options)
		{			
			this.Lock();
			try
			{
				this._ExportEncoderOptions(options) ;						
			}
			finally
			{
				this.Unlock();
			}									
		}

		/// <summary>
		/// Returns null in this class. _ExportEncoderOptions() calls it to get a frame whose
		/// encoder options serve as the starting set.
		/// </summary>
		public virtual IFrame GetEmptyFrame()
		{
			IFrame ret = null;
			return ret;
		}
		#endregion					
		
		#region Internal Properties			
		
		/// <summary>
		/// Unlike the reader's version, the setter here only stores the value.
		/// </summary>
		internal virtual Int64 _MediaFormat
		{
			get
			{
				Int64 ret = this.m_intMediaFormat;
				return ret;
			}
			set
			{				
				this.m_intMediaFormat = value;			
			}
		}
		#endregion
		
		#region Internal Methods

		/// <summary>
		/// Order matters. m_pFrameToSave is set first because OnThreadStopping, Abort, Pause and
		/// Continue read it. Options are exchanged before OnBeforeAddFrame, and _FrameSaveBitmap
		/// comes last because it starts the worker.
		/// </summary>
		internal virtual void _AddFrame(Frame frame)
		{	            
			try
			{													
				this.m_pFrameToSave = frame;
				this.RaiseSavingEvent(frame);
				this.OnBeforeAddFrame(frame);
				this._FrameSaveLeft(frame);
				this._FrameSaveTop(frame);
				this._FrameSaveBitmap(frame);                						
			}
			finally
			{
				// The after-hook runs even if a step throws, but the written-frame count below
				// grows only when every step returned normally.
				this.OnAfterAddFrame(frame);				         
			}
			this.m_intWrittenFrameCount += 1;
		}
		
		/// <summary>
		/// The frame's options are exported first and then overlaid with this writer's settings.
		/// They are shown to saving-event handlers and finally imported back into both frame and
		/// writer, so handler edits take effect on each. A null frame throws before anything
		/// changes.
		/// </summary>
		private void RaiseSavingEvent(Frame frame)
		{
			IEncoderOptions options = null;
			if (frame == null)
			{
				throw new ArgumentNullException("frame");
			}			
			options = frame._ExportEncoderOptions();			
			try
			{
				// An InvalidCastException from the writer's export hook is ignored, which leaves
				// the frame's own options in place.
				this._ExportEncoderOptions(options);
			}
			catch (InvalidCastException)
			{}
			
			frame._RaiseBitmapSavingEvent(options);
			
			frame._ImportEncoderOptions(options);
			try
			{
				// Likewise, an InvalidCastException during the writer's import is ignored, after
				// the frame has already taken the options.
				this._ImportEncoderOptions(options);					
			}			
			catch (InvalidCastException)
			{}
		}

		/// <summary>
		/// The last non-null exception reported by a reader's bitmap load is kept in
		/// m_pReaderException. Null event arguments or a null exception leave the stored value
		/// unchanged.
		/// </summary>
		private protected void OnStoppingBitmapLoad(Object sender, ErrorEventArgs e)
		{
			if ((e != null) && (e.Exception != null))
				m_pReaderException = e.Exception;
		}

		internal virtual void _FrameSaveBitmap(Frame frame)
		{			
			if (frame == null)
			{
				throw new ArgumentNullException("frame");
			}						
			// Apart from the null check, starting m_pThread is the only work done here on the
			// calling thread.
			this.m_pThread.Start();
		}
		

		internal void _ImportEncoderOptions(IEncoderOptions options)
		{	
			if (options == null)
			{
				throw new ArgumentNullException("options");
			}
			this.OnImportEncoderOptions(options);
		}

		/// <summary>
		/// Builds a fresh option set. A throwaway frame from GetEmptyFrame supplies the defaults
		/// and is disposed immediately, even if its export throws; this writer's export hook then
		/// fills in its own settings.
		/// </summary>
		internal IEncoderOptions _ExportEncoderOptions()
		{
			IEncoderOptions ret;			
			IFrame frame = null;
			ret = null;
			frame = this.GetEmptyFrame();			
			try
			{	
				ret = frame.ExportEncoderOptions();
			}
			finally
			{			
				frame.Dispose();
			}
			this._ExportEncoderOptions(ret);			
			return ret;
		}
		
		internal void _ExportEncoderOptions(IEncoderOptions options)
		{	
			if (options == null)
			{
				throw new ArgumentNullException("options");
			}
			this.OnExportEncoderOptions(options);
		}
		#endregion

		#region Internal Fields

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

		/// <summary>
		/// Counts the frames that _AddFrame finished without an exception.
		/// </summary>
		internal Int32 _WrittenFrameCount
		{
			get
			{
				Int32 ret = this.m_intWrittenFrameCount;
				return ret;
			}
		}		
		#endregion		

		#region Virtual Methods

		protected internal virtual void OnOpen()
		{}

		protected internal virtual void OnClose()
		{}

		protected internal virtual void OnImportEncoderOptions(IEncoderOptions options)
		{}

		protected internal virtual void OnExportEncoderOptions(IEncoderOptions options)
		{}

		protected internal virtual void OnBeforeAddFrame(IFrame frame)
		{}
		
		protected internal virtual void OnAfterAddFrame(IFrame frame)
		{}
		#endregion
	}
	#endregion	

}
