using System;
using System.Collections;
using System.IO;
using System.Runtime.CompilerServices;

namespace Dalrivex.GraphicsMill.Codecs
{
    /// <summary>
    /// An abstract base class that provides infrastructure for plug-ins that support image decoding.
    /// </summary>
    public unsafe abstract partial class FormatReader : Dalrivex.GraphicsMill.Threading.SyncHandler, IFormatReader, IFormatInfo
    {
        #region ActionType enum

        /// <summary>
        /// Selects which completion callback OnThreadStopping raises on the frame being loaded;
        /// None raises neither, so a successful load with None only releases the frame.
        /// </summary>
        private protected enum ActionType
        {
            None,
            BitmapLoading,
            ThumbnailLoading
        }

        #endregion
        
        /// <summary>
        /// Handle and object for the stream being read; they are kept as a pair so the wrapper
        /// outlives each native call that uses it.
        /// </summary>
        private protected nint m_objStreamWrapper;
        private protected StreamWrapper m_pStreamWrapper;
        /// <summary>
        /// Native tag whose image slot receives the decoded bitmap; OnThreadStopping reads it and
        /// then detaches it from its parent.
        /// </summary>
        private protected ImagingFramework.ItemTag* m_pInternalItemTag;
        /// <summary>
        /// Frame whose load is in progress on the worker thread; OnThreadStopping unlocks it and
        /// resets this to null once the load ends.
        /// </summary>
        private protected Frame m_pFrameToLoad;
        /// <summary>
        /// Set before a load starts so the completion path knows whether a full bitmap or a
        /// thumbnail was produced.
        /// </summary>
        private protected FormatReader.ActionType m_enAction;

        private protected ImagingFramework.MetaData* m_pInternalMetaData;

        /// <summary>
        /// Assign through _MediaFormat rather than directly, so that the format strings are
        /// refreshed to match.
        /// </summary>
        private protected long m_intMediaFormat;
        /// <summary>
        /// Zero while closed and one by default once open; -1 is also accepted by the _FrameCount
        /// setter, so readers must not treat every negative value as an error.
        /// </summary>
        private protected int m_intFrameCount;

        /// <summary>
        /// The default extension for the reading format.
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
        /// The filter string of the reader.
        /// </summary>
        private protected string m_pFilterString;
        /// <summary>
        /// The mime type of the reading format.
        /// </summary>
        private protected string m_pMimeType;

        /// <summary>
        /// When overridden in a derived class, loads an Frame from the current stream or file at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the Frame to load.</param>
        /// <returns>Loaded frame.</returns>
        protected internal abstract IFrame OnFrameLoad(int index);

        /// <summary>
        /// Represents an image priority of a decoding codec.
        /// </summary>
        /// <value>An image priority of a decoding codec. The default value is 0.</value>
        public virtual int CodecPriority { get { return 0; } }

        /// <summary>
        /// Releases the resources used by the <see cref="FormatReader" />.
        /// </summary>
        public override void Dispose()
        {
            // No reader-specific cleanup happens here; stream and native resources are released
            // only by whatever the base class and Close do.
            base.Dispose();
        }

        /// <summary>
        /// Returns an object that iterates through the Frames of the image.
        /// </summary>
        /// <returns>An <see cref="IEnumerator" /> that can be used to iterate through the Frames.</returns>
        public virtual IEnumerator GetEnumerator()
        {
            // The enumerator is handed the reader itself, so the reader must stay open while it is
            // in use.
            return new FramesEnumerator(this);
        }

        /// <summary>
        /// Gets a value indicating whether the reader has an open stream.
        /// </summary>
        /// <value><b>true</b> if the reader has an open stream; otherwise, <b>false</b>.</value>
        public virtual bool Opened
        {
            get
            {
                Lock();
                try
                {
                    // Read under the lock so the result cannot be taken in the middle of an Open
                    // or Close on another thread.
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
        /// <exception cref="InvalidOperationException">The reader does not have an open stream or the stream position is incorrect.</exception>
        /// <exception cref="UnrecognizedImageFormatException">The type of the image is not recognized.</exception>
        public virtual long MediaFormat
        {
            get
            {
                Lock();
                try
                {
                    // Guarded by the same lock as Open, so the value read here matches the stream
                    // that is currently open.
                    return _MediaFormat;
                }
                finally
                {
                    Unlock();
                }
            }
        }

        /// <summary>
        /// Loads an Frame from the current stream or file at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the Frame to load.</param>
        /// <exception cref="InvalidOperationException">The reader does not have an open stream or the stream position is incorrect.</exception>
        public virtual IFrame LoadFrame(int index)
        {
            IFrame pResultFrame = null;

            Lock();
            try
            {
                // Runs entirely under the reader lock, so only one frame is loaded at a time per
                // reader.
                pResultFrame = _LoadFrame(index);
            }
            finally
            {
                Unlock();
            }

            return pResultFrame;
        }

        /// <summary>
        /// Gets the frames count in the current stream or file of the image.
        /// </summary>
        /// <value>The frame count.</value>
        /// <exception cref="UnrecognizedImageFormatException">The type of the image is not recognized.</exception>
        public virtual int FrameCount
        {
            get
            {
                Lock();
                try
                {
                    // Zero after Close, one by default after Open, unless a derived OnOpen sets
                    // another value.
                    return _FrameCount;
                }
                finally
                {
                    Unlock();
                }
            }
        }

        /// <summary>
        /// <para>Gets value indicating whether the loading of a specific frame can be performed without loading other frames.</para>
        /// <para>This property controls the behavior of the <b>GmMultipageEditor.Frames</b> property. If it returns <b>false</b> when the editor is in the progressive opening mode, all frames are loaded at once instead of using lazy loading approach.
        /// If the format reader does not move to the stream position next to the frame after loading it, the next frame will have incorrect data.
        /// </para>
        /// </summary>
        /// <value><b>true</b> if reader supports frame lazyloading; otherwise, <b>false</b>.</value>
        public virtual bool IsFrameSeekable
        {
            // Derived readers that can only decode frames in order must return false, which makes
            // the multipage editor load all frames eagerly.
            get { return true; }
        }

        /// <summary>
        /// Initializes the reading of image from the specified stream.
        /// </summary>
        /// <param name="stream">The stream that contains image data.</param>
        /// <exception cref="ArgumentNullException"><paramref name="stream" /> is <b>null</b>.</exception>
        /// <exception cref="UnrecognizedImageFormatException">The image format is not recognized by the format reader.</exception>
        public virtual void Open(Stream stream)
        {
            Lock();
            try
            {
                // The lock makes opening atomic with respect to every other public call on this
                // reader.
                _Open(stream);
            }
            finally
            {
                Unlock();
            }
        }

        /// <summary>
        /// Initializes the reading of image from the specified file. The utility class <see cref="Utils" />
        /// is useful for the manipulation with file streams.
        /// </summary>
        /// <param name="fileName">The complete file path to an image file.</param>
        /// <exception cref="ArgumentNullException"><paramref name="fileName" /> is <b>null</b>.</exception>
        /// <exception cref="ArgumentException"><paramref name="fileName" /> is empty, contains one or more invalid characters or contains only white-space characters.</exception>
        /// <exception cref="FileNotFoundException">The file specified in <paramref name="fileName" /> was not found.</exception>
        /// <exception cref="DirectoryNotFoundException">The path specified in <paramref name="fileName" /> is invalid. (For example, it is on an unmapped drive).</exception>
        /// <exception cref="UnauthorizedAccessException">The caller does not have the required permission.</exception>
        /// <exception cref="PathTooLongException">The specified path, file name, or both exceed the system-defined maximum length. For example, for systems that support 8.3 file names, the path "c:\tempdir\cab1.cab" is too long for file create() or open(), because it exceeds the 8.3 file name limit.</exception>
        /// <exception cref="UnrecognizedImageFormatException">The image format is not recognized by the format reader.</exception>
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
        /// Closes the currently open stream or file and releases any resources associated with the reader.
        /// </summary>
        public virtual void Close()
        {
            Lock();
            try
            {
                // Closing under the lock keeps a concurrent LoadFrame from running against a
                // stream that is being released.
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
            // The base class returns null; any reader that supports copying must override this.
            return null;
        }

        /// <summary>
        /// Determines, whether the data in the specified stream is in the correct format of this codec or not.
        /// </summary>
        /// <param name="stream">The <see cref="Stream" /> object which may contain image data in correct codec format.</param>
        /// <returns><b>true</b> if the stream contains data in the correct format; otherwise, <b>false</b>.</returns>
        public virtual bool CheckForSupport(Stream stream)
        {
            Lock();
            try
            {
                // Goes straight to OnCheckForSupport without changing the opened state.
                return _CheckForSupport(stream);
            }
            finally
            {
                Unlock();
            }
        }

		/// <summary>
        /// Determines, whether the data in the specified file is in the correct format of this codec or not.  The utility class <see cref="Utils" />
        /// is useful for the manipulation with file streams.
        /// </summary>
        /// <param name="fileName">The complete file path to an image file.</param>
        /// <returns><b>true</b> if the specified file contains data in the correct format; otherwise, <b>false</b>.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="fileName" /> is <b>null</b>.</exception>
        /// <exception cref="ArgumentException"><paramref name="fileName" /> is empty, contains one or more invalid characters or contains only white-space characters.</exception>
        /// <exception cref="FileNotFoundException">The file specified in <paramref name="fileName" /> was not found.</exception>
        /// <exception cref="DirectoryNotFoundException">The path specified in <paramref name="fileName" /> is invalid. (For example, it is on an unmapped drive).</exception>
        /// <exception cref="UnauthorizedAccessException">The caller does not have the required permission.</exception>
        /// <exception cref="PathTooLongException">The specified path, file name, or both exceed the system-defined maximum length. For example, for systems that support 8.3 file names, the path "c:\tempdir\cab1.cab" is too long for file create() or open(), because it exceeds the 8.3 file name limit.</exception>
        public virtual bool CheckForSupport(string fileName)
        {
            Lock();
            try
            {
                return _CheckForSupport(fileName);
            }
            finally
            {
                Unlock();
            }
        }

        /// <summary>
        /// Gets the default extension for the reading format.
        /// </summary>
        /// <value>The default extension for the reading format.</value>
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
        /// Gets the filter string of the reader used in dialog boxes for displaying and selecting files.
        /// </summary>
        /// <value>The filter string of the reader.</value>
        public virtual string FilterString { get { return m_pFilterString; } }

        /// <summary>
        /// Gets a mime type of the reader.
        /// </summary>
        /// <value>The mime type of the reader.</value>
        public virtual string MimeType { get { return m_pMimeType; } }

        /// <summary>
        /// Setting the media format always refreshes the format details through UpdateFormatInfo,
        /// so the name, extension and MIME type follow the format.
        /// </summary>
        internal long _MediaFormat
        {
            get { return m_intMediaFormat; }
            set 
            { 
                m_intMediaFormat = value;
                // Runs after the field is stored, because UpdateFormatInfo depends on the new
                // value.
                UpdateFormatInfo(); 
            }
        }

        internal int _FrameCount
        {
            get { return m_intFrameCount; }
            set
            {
                // -1 passes this check as a legal value, while anything below it is rejected.
                if (value < -1)
                    throw new ArgumentOutOfRangeException("frameCount");

                m_intFrameCount = value;                
            }
        }

        internal bool _CheckForSupport(Stream stream)
        {
            // No null check is done here; handling a null stream is left to the derived
            // OnCheckForSupport.
            return OnCheckForSupport(stream);
        }

        internal bool _CheckForSupport(string fileName)
        {
            // Declared outside the try block so the finally can close the stream even when
            // CheckForSupport throws.
            Stream pStream = null;

            if (fileName == null)
                throw new ArgumentNullException("fileName");

            try
            {
                // Opened for read only, which leaves the file readable by other code while it is
                // probed.
                pStream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                return _CheckForSupport(pStream);
            }
            finally
            {
                // Null when the FileStream constructor threw, since the variable is then never
                // assigned.
                if (pStream != null)
                    pStream.Close();
            }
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
                // The format strings must never be null, because the public getters pass them
                // straight to callers; the same check is repeated in the setters below.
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

        protected internal virtual void OnOpen()
        {
            // A plain open reports one frame; multi-frame readers set the real count after calling
            // or overriding this.
            m_intFrameCount = 1;
        }

        protected internal virtual void OnClose()
        {
            // Resets the count so a closed reader reports no frames.
            m_intFrameCount = 0;
        }

        protected internal virtual void CheckFrameParams(Frame frame){
            // Checked before the index test, because _FrameCount is only meaningful while a stream
            // is open.
            CheckOpened();

            if (frame == null)
                throw new ArgumentNullException("frame");

            // Valid indices run from 0 to FrameCount-1; for example, a count of 3 allows 0, 1 and
            // 2.
            if (frame._Index < 0 || frame._Index >= this._FrameCount)
                throw new ArgumentException("Frame index is out of range.", "frame");
        }

        protected internal override void OnThreadStopping(Exception exception)
        {
            // Stays null when the native image slot is empty, and the completion callback is then
            // given null.
            Bitmap pResultBitmap = null;

            try
            {                
                if (exception == null)
                {
                    // Wraps the native image only when the decoder actually produced one.
                    pResultBitmap = m_pInternalItemTag->m_pImageWrapper != (ImagingFramework.Image*)0 ? new Bitmap(m_pInternalItemTag->m_pImageWrapper) : null;

                    if (m_enAction == FormatReader.ActionType.BitmapLoading)
                        m_pFrameToLoad._BitmapLoadingComplete(pResultBitmap);
                    else if (m_enAction == FormatReader.ActionType.ThumbnailLoading)
                        m_pFrameToLoad._ThumbnailLoadingComplete(pResultBitmap);
                }
                else
                    m_pFrameToLoad.UnlockLoadingBitmap(null);
            }
            finally
            {
                // Detaches the item tag from its parent whether the load succeeded or failed, so
                // the tag can be reused for the next load.
                ItemHelper.setParent((ImagingFramework.DataItem**)m_pInternalItemTag, (ImagingFramework.DataItem*)0);

                // Checked because this path can run when no frame load was started.
                if (m_pFrameToLoad != null)
                {
                    m_pFrameToLoad.Unlock();
                    m_pFrameToLoad = null;
                }
                
                // The nested try ensures Unlock still runs if the base handler throws.
                try
                {
                    base.OnThreadStopping(exception);
                }
                finally
                {
                    // Releases the lock taken when the threaded operation started; this must stay
                    // the last step.
                    Unlock();
                }
            }
        }
    }
}
