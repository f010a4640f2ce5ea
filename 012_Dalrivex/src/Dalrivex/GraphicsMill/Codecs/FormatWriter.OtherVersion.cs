using System;
using System.IO;
using System.Runtime.CompilerServices;


namespace Dalrivex.GraphicsMill.Codecs
{
    /// <summary>
    /// An abstract base class that provides infrastructure for plug-ins that support image encoding.
    /// </summary>
    public abstract unsafe partial class FormatWriter : Dalrivex.GraphicsMill.Threading.SyncHandler, IFormatWriter, IFormatInfo, IPixelFormatSupport
    {
        /// <summary>
        /// Set when the frame being added is the final one of the output.
        /// </summary>
        private protected bool m_bLastFrame;
        /// <summary>
        /// Counts only the frames whose _AddFrame reached the end without throwing.
        /// </summary>
        private protected int m_intWrittenFrameCount;
        private protected nint m_objStreamWrapper;
        private protected StreamWrapper m_pStreamWrapper;
        
        /// <summary>
        /// Unlike the reader, changing this does not refresh the format strings.
        /// </summary>
        private protected long m_intMediaFormat;

        /// <summary>
        /// Frame currently being encoded; Abort, Pause and Continue forward to its reader so a
        /// bitmap that is still loading is controlled together with the save.
        /// </summary>
        private protected Frame m_pFrameToSave;

        /// <summary>
        /// The internal MetaData of the writer.
        /// </summary>
        private protected ImagingFramework.MetaData* m_pInternalMetaData;

        /// <summary>
        /// The internal ItemTag of the writer.
        /// </summary>
        private protected ImagingFramework.ItemTag* m_pInternalItemTag;

        /// <summary>
        /// The default extension for the writing format.
        /// </summary>
        private protected string m_pDefaultExtension;
        /// <summary>
        /// The default format name.
        /// </summary>
        private protected string m_pFormatName;
        /// <summary>
        /// The format description.
        /// </summary>
        private protected string m_pFormatDescription;
        /// <summary>
        /// The filter string of the writer.
        /// </summary>
        private protected string m_pFilterString;
        /// <summary>
        /// The mime type of the writing format.
        /// </summary>
        private protected string m_pMimeType;

        /// <summary>
        /// Holds the exception reported by the reader when it stops loading the bitmap.
        /// </summary>
        private protected Exception m_pReaderException;

        /// <summary>
        /// Represents an image priority of an encoding codec.
        /// </summary>
        /// <value>An image priority of an encoding codec. The default value is 0.</value>
        public virtual int CodecPriority { get { return 0; } }

        /// <summary>
        /// Releases the resources used by the <see cref="FormatWriter" />.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
        }

        /// <summary>
        /// Stops all asynchronous operations.
        /// </summary>
        public override void Abort()
        {
            // The source reader is stopped first so no more data is produced before the writer's
            // own operation is aborted.
            FormatReader pFormatReader = null;

            if (m_pFrameToSave != null)
            {
                pFormatReader = m_pFrameToSave._FormatReader;
                if (pFormatReader != null)
                {
                    pFormatReader.Abort();
                }
            }

            base.Abort();
        }

        /// <summary>
        /// Pauses all asynchronous operations.
        /// </summary>
        public override void Pause()
        {
            FormatReader pFormatReader = null;

            if (m_pFrameToSave != null)
            {
                pFormatReader = m_pFrameToSave._FormatReader;
                if (pFormatReader != null)
                {
                    pFormatReader.Pause();
                }
            }

            base.Pause();
        }

        /// <summary>
        /// Continues all paused asynchronous operations.
        /// </summary>
        public override void Continue()
        {
            FormatReader pFormatReader = null;
            if (m_pFrameToSave != null) 
            {
                pFormatReader = m_pFrameToSave._FormatReader;
                if (pFormatReader != null) 
                {
                    pFormatReader.Continue();
                }
            }

            base.Continue();
        }

        /// <summary>
        /// Gets a value indicating whether the writer has an open stream.
        /// </summary>
        /// <value><b>true</b> if the writer has an open stream; otherwise, <b>false</b>.</value>
        public virtual bool Opened
        {
            get
            {
                Lock();
                try
                {
                    return _Opened;
                }
                finally
                {
                    Unlock();
                }
            }
        }

        /// <summary>
        /// Gets the media format of the image.
        /// </summary>
        /// <value>The media format of the image.</value>
        /// <exception cref="InvalidOperationException">The writer does not have an open stream or the stream position is incorrect.</exception>
        /// <exception cref="UnrecognizedImageFormatException">The type of the image is not recognized.</exception>
        public virtual long MediaFormat
        {
            get
            {
                Lock();
                try
                {
                    return _MediaFormat;
                }
                finally
                {
                    Unlock();
                }
            }
        }

        /// <summary>
        /// Initializes the writing of image to the specified stream.
        /// </summary>
        /// <param name="stream">The stream where the image data is to be writing.</param>
        /// <exception cref="ArgumentNullException"><paramref name="stream" /> is <b>null</b>.</exception>
        public virtual void Open(Stream stream)
        {
            Lock();
            try
            {
                _Open(stream);
            }
            finally
            {
                Unlock();
            }
        }

        /// <summary>
        /// Initializes the saving of image to the specified file. The utility class <see cref="Utils" />
        /// is useful for the manipulation with file streams.
        /// </summary>
        /// <param name="fileName">The name of the file where the image data is to be written.</param>
        /// <exception cref="ArgumentNullException"><paramref name="fileName" /> is <b>null</b>.</exception>
        /// <exception cref="ArgumentException"><paramref name="fileName" /> is empty, contains one or more invalid characters or contains only white-space characters.</exception>
        /// <exception cref="FileNotFoundException">The file specified in <paramref name="fileName" /> was not found.</exception>
        /// <exception cref="DirectoryNotFoundException">The path specified in <paramref name="fileName" /> is invalid. (For example, it is on an unmapped drive).</exception>
        /// <exception cref="UnauthorizedAccessException">The caller does not have the required permission.</exception>
        /// <exception cref="PathTooLongException">The specified path, file name, or both exceed the system-defined maximum length. For example, for systems that support 8.3 file names, the path "c:\tempdir\cab1.cab" is too long for file create() or open(), because it exceeds the 8.3 file name limit.</exception>
        public virtual void Open(string fileName)
        {
            Lock();
            try
            {
                _Open(fileName);
            }
            finally
            {
                Unlock();
            }
        }

        /// <summary>
        /// Closes the currently open stream or file and releases any resources associated with the writer.
        /// </summary>
        public virtual void Close()
        {
            Lock();
            try
            {
                _Close();
            }
            finally
            {
                Unlock();
            }
        }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>A new instance of the class that is a copy of the current instance.</returns>
        public virtual object Clone()
        {
            // The base class returns null; any writer that supports copying must override this.
            return null;
        }

        /// <summary>
        /// Gets the default extension for the writing format.
        /// </summary>
        /// <value>The default extension for the writing format.</value>
        public virtual string DefaultExtension { get { return m_pDefaultExtension; } }

        /// <summary>
        /// Gets a format name.
        /// </summary>
        /// <value>The name of the format.</value>
        public virtual string FormatName { get { return m_pFormatName; } }

        /// <summary>
        /// Gets a format description.
        /// </summary>
        /// <value>The description of the format.</value>
        public virtual string FormatDescription { get { return m_pFormatDescription; } }

        /// <summary>
        /// Gets filter string of writer used in dialog boxes for displaying and selecting files.
        /// </summary>
        /// <value>The filter string of the writer.</value>
        public virtual string FilterString { get { return m_pFilterString; } }

        /// <summary>
        /// Gets a mime type of the writer.
        /// </summary>
        /// <value>The mime type of the writer.</value>
        public virtual string MimeType { get { return m_pMimeType; } }

        /// <summary>
        /// Gets the pixel formats that supported for the encode.
        /// </summary>
        /// <value>The array of the pixel formats supported for the encode.</value>
        public virtual PixelFormat[] SupportedPixelFormats 
        { 
            get
            {
                PixelFormat[] pSupportedFormats = null;
                Lock();
                try
                {
                    pSupportedFormats = _SupportedPixelFormats;
                }
                finally
                {
                    Unlock();
                }
                return pSupportedFormats;
            }
        }

        /// <summary>
        /// Determines whether is the pixel format supported for encode or not.
        /// </summary>
        /// <param name="format">The checked pixel format.</param>
        /// <returns><b>true</b> if the format is supported; otherwise, <b>false</b>.</returns>
        /// <exception cref="ArgumentException"> <paramref name="format" /> is not a member of <see cref="Dalrivex.GraphicsMill.PixelFormat" />.</exception>
        public virtual bool IsPixelFormatSupported(PixelFormat format)
        {
            Lock();
            try
            {
                return _IsPixelFormatSupported(format);
            }
            finally
            {
                Unlock();
            }
        }

        /// <summary>
        /// Sets the options of the encoding.
        /// </summary>
        /// <param name="options">A <see cref="IEncoderOptions" /> object that encapsulates encoding parameters.</param>
        /// <exception cref="InvalidCastException"><paramref name="options" /> is not the correct object to set the encoding parameters for current format.</exception>
        /// <exception cref="System.ArgumentNullException"><paramref name="options" /> is <b>null</b>.</exception>
        public virtual void ImportEncoderOptions(IEncoderOptions options)
        {
            Lock();
            try
            {
                _ImportEncoderOptions(options);
            }
            finally
            {
                Unlock();
            }
        }

        /// <summary>
        /// Generates and returns the default options of the encoding.
        /// </summary>
        /// <returns>The <see cref="IEncoderOptions" /> object that encapsulates the default options to used in Encode methods.</returns>
        public virtual IEncoderOptions ExportEncoderOptions()
        {
            IEncoderOptions pResultOptions = null;
            
            Lock();
            try
            {
                pResultOptions = _ExportEncoderOptions();
            }
            finally
            {
                Unlock();
            }

            return pResultOptions;
        }

        /// <summary>
        /// Sets the options of the encoding.
        /// </summary>
        /// <param name="options">An <see cref="IEncoderOptions" /> object that encapsulates encoding parameters.</param>
        /// <exception cref="System.InvalidCastException"><paramref name="options" /> is not the correct object to set the encoding parameters in the current format.</exception>
        /// <exception cref="System.ArgumentNullException"><paramref name="options" /> is <b>null</b>.</exception>
        public virtual void ExportEncoderOptions(IEncoderOptions options)
        {
            Lock();
            try
            {
                _ExportEncoderOptions(options);
            }
            finally
            {
                Unlock();
            }
        }

        /// <summary>
        /// Generates and returns the empty frame object.
        /// </summary>
        /// <returns>Empty frame.</returns>
        public virtual IFrame GetEmptyFrame()
        {
            // The base class returns null, so _ExportEncoderOptions fails unless a derived writer
            // overrides this.
            IFrame pFrame = null;
            return pFrame;
        }

        internal virtual long _MediaFormat
        {
            get { return m_intMediaFormat; }
            set
            {
                m_intMediaFormat = value;
            }
        }

        /// <summary>
        /// The order matters: the saving event and option merging come first, then the position,
        /// and last the bitmap, which starts the worker thread.
        /// </summary>
        internal virtual void _AddFrame(Frame frame)
        {
            try
            {
                m_pFrameToSave = frame;
                RaiseSavingEvent(frame);
                this.OnBeforeAddFrame(frame);
                _FrameSaveLeft(frame);
                _FrameSaveTop(frame);
                _FrameSaveBitmap(frame);
            }
            finally
            {
                // Runs even when an earlier step throws, so the before and after hooks always come
                // in pairs.
                OnAfterAddFrame(frame);
            }

            // Reached only on success, so a failed add does not raise the written-frame count.
            this.m_intWrittenFrameCount++;
        }

        internal virtual void _FrameSaveBitmap(Frame frame)
        {
            if (frame == null)
                throw new ArgumentNullException("frame");

            // The encode runs asynchronously; completion is handled in OnThreadStopping.
            m_pThread.Start();
        }

        internal void _ImportEncoderOptions(IEncoderOptions options)
        {
            if (options == null)
                throw new ArgumentNullException("options");

            OnImportEncoderOptions(options);
        }

        internal IEncoderOptions _ExportEncoderOptions()
        {
            IEncoderOptions pResultOptions = null;
            // A throwaway frame is used only to create an options object of the right type for
            // this format.
            using (IFrame pFrame = this.GetEmptyFrame())
            {
                pResultOptions = pFrame.ExportEncoderOptions();
            }

            // The writer's current settings are then layered on top of the frame's defaults.
            _ExportEncoderOptions(pResultOptions);

            return pResultOptions;
        }

        internal void _ExportEncoderOptions(IEncoderOptions options)
        {
            if (options == null)
                throw new ArgumentNullException("options");

            OnExportEncoderOptions(options);
        }

        internal ImagingFramework.MetaData* _InternalMetaData { get { return m_pInternalMetaData; } }

        internal ImagingFramework.ItemTag* _InternalItemTag { get { return m_pInternalItemTag; } }
    
        internal string _DefaultExtension
        {
            get
            {
                return m_pDefaultExtension;
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("defaultExtension");

                m_pDefaultExtension = value;
            }
        }

        internal string _FormatName
        {
            get
            {
                return m_pFormatName;
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("formatName");

                m_pFormatName = value;
            }
        }

        internal string _FormatDescription
        {
            get
            {
                return m_pFormatDescription;
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("formatDescription");

                m_pFormatDescription = value;
            }
        }

        internal string _FilterString
        {
            get
            {
                return m_pFilterString;
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("filterString");

                m_pFilterString = value;
            }
        }

        internal string _MimeType
        {
            get
            {
                return m_pMimeType;
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("mimeType");

                m_pMimeType = value;
            }

        }

        internal int _WrittenFrameCount { get { return m_intWrittenFrameCount; } }

        protected internal override void OnThreadStopping(Exception exception)
        {
            // BitmapSaved is raised only on success, but the frame is unlocked in every case.
            try
            {
                if (exception == null)
                    this.m_pFrameToSave._RaiseBitmapSavedEvent();
            }
            finally
            {
                m_pFrameToSave.Unlock();

                try
                {
                    // The nested try ensures the lock taken for the save is released even if the base
                    // handler throws.
                    base.OnThreadStopping(exception);
                }
                finally
                {
                    Unlock();
                }
            }
        }

        protected internal virtual void OnOpen()
        {
        }

        protected internal virtual void OnClose()
        {
        }

        protected internal virtual void OnImportEncoderOptions(IEncoderOptions options)
        {
        }

        protected internal virtual void OnExportEncoderOptions(IEncoderOptions options)
        {
        }

        protected internal virtual void OnBeforeAddFrame(IFrame frame)
        {
        }

        protected internal virtual void OnAfterAddFrame(IFrame frame)
        {
        }

        private protected void OnStoppingBitmapLoad(object sender, Dalrivex.GraphicsMill.ErrorEventArgs e)
        {
            // Only a non-null exception is recorded, so a clean stop does not overwrite an error
            // captured earlier.
            if ((e != null) && (e.Exception != null))
                m_pReaderException = e.Exception;
        }

        private void RaiseSavingEvent(Frame frame)
        {
            IEncoderOptions pFrameSaveOptions = null;
            if (frame == null)
                throw new ArgumentNullException("frame");

            // The frame's own options are the starting point; the writer then fills them in where
            // the types match.
            pFrameSaveOptions = frame._ExportEncoderOptions();
            try
            {
                this._ExportEncoderOptions(pFrameSaveOptions);
            }
            catch (InvalidCastException)
            {
                if (pFrameSaveOptions != null)
                {
                    IEncoderOptions pWriterMetaDataOptions = this._ExportEncoderOptions();

                    if (pWriterMetaDataOptions.MetaData != null)
                    {
                        pWriterMetaDataOptions.MetaData.CopyTo(pFrameSaveOptions.MetaData);
                    }
                }
            }
            
            // Handlers may change the options here, and the changes are applied to both the frame
            // and the writer below.
            frame._RaiseBitmapSavingEvent(pFrameSaveOptions);

            frame._ImportEncoderOptions(pFrameSaveOptions);
            try
            {
                this._ImportEncoderOptions(pFrameSaveOptions);
            }
            catch (InvalidCastException)
            {
                IEncoderOptions pWriterOptions = this._ExportEncoderOptions();

                if(pWriterOptions != null) 
                {
                    pWriterOptions.MetaData = pFrameSaveOptions.MetaData;
                    if (pWriterOptions.MetaData != null) 
                    {
                        Dalrivex.GraphicsMill.MetaData pNewMetaData = new MetaData();
                        pWriterOptions.MetaData.CopyTo(pNewMetaData);
                        pWriterOptions.MetaData = pNewMetaData;
                        this._ImportEncoderOptions(pWriterOptions);
                    }
                }
            }
        }
    }
}
