using System;
using Dalrivex.GraphicsMill.Codecs.Ai;
using System.Collections.Generic;
using System.IO;
using System.Collections.ObjectModel;
using Dalrivex.GraphicsMill.Codecs;
using System.Runtime.InteropServices;
using System.Security;
using System.Runtime.ExceptionServices;
using ImagingFramework;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.AdvancedDrawing;

namespace Dalrivex.GraphicsMill.Codecs.Idml
{
    public sealed partial class IdmlReader : ImageReader
    {
        /// <summary>
        /// Reads IDML documents. Spreads, layers and stories are loaded lazily through LoadSpreads
        /// on first access.
        /// </summary>
        FontRegistry _fontRegistry;
        List<Spread> _spreads;
        List<Layer> _layers;
        List<TextStory> _stories;
        Dictionary<IntPtr, Object> _handles;
        EventHandler<UnknownImageReadEventArgs> _unknownImageRead;
        NativeUnknownImageReadDelegate _nativeUnknownImageReadDelegate;
        EventHandler<ResolveStreamEventArgs> _resolveStream;
        NativeResolveStreamDelegate _nativeResolveStreamDelegate;
        bool _resolveLinksFromFileLocation;
        ColorBitDepth _colorBitDepth;
        string _documentCmykProfileName;
        string _documentRgbProfileName;
        ColorProfile _activeCmykProfile;
        ColorProfile _activeRgbProfile;

        /// <summary>
        /// Constructor for the <see cref="IdmlReader"/> class.
        /// </summary>
        /// <param name="stream">
        /// Stream instance with an IDML content.
        /// </param>
        /// <param name="fontRegistry">
        /// <see cref="FontRegistry"/> instance to load fonts from.
        /// </param>
        /// <param name="colorBitDepth">
        /// Color bit depth for images and effects.
        /// </param>
        /// <remarks>
        /// The constructor allows passing existing <see cref="FontRegistry"/>
        /// instance to the reader. This can provide a significant performance boost when
        /// reading multiple files and streams because fonts are loaded only once per the
        /// font registry.
        /// </remarks>
        public IdmlReader(Stream stream, FontRegistry fontRegistry, ColorBitDepth colorBitDepth)
            :this(stream, fontRegistry, 72f, 72f, colorBitDepth)
        {
        }

        /// <summary>
        /// Constructor for the <see cref="IdmlReader"/> class.
        /// </summary>
        /// <param name="stream">
        /// Stream instance with an IDML content.
        /// </param>
        /// <param name="dpiX">
        /// Horizontal resolution in dots per inch to use.
        /// </param>
        /// <param name="dpiY">
        /// Vertical resolution in dots per inch to use.
        /// </param>
        /// <param name="colorBitDepth">
        /// Color bit depth for images and effects.
        /// </param>
        public IdmlReader(Stream stream, float dpiX, float dpiY, ColorBitDepth colorBitDepth)
            : this(stream, FontRegistry.Installed, dpiX, dpiY, colorBitDepth)
        {
        }

        /// <summary>
        /// Constructor for the <see cref="IdmlReader"/> class.
        /// </summary>
        /// <param name="stream">
        /// Stream instance with an IDML content.
        /// </param>
        /// <param name="colorBitDepth">
        /// Color bit depth for images and effects.
        /// </param>
        public IdmlReader(Stream stream, ColorBitDepth colorBitDepth)
            : this(stream, FontRegistry.Installed, 72f, 72f, colorBitDepth)
        {
        }


        /// <summary>
        /// Constructor for the <see cref="IdmlReader"/> class.
        /// </summary>
        /// <param name="fileName">
        /// Name of the file to be read.
        /// </param>
        /// <param name="fontRegistry">
        /// <see cref="FontRegistry"/> instance to load fonts from.
        /// </param>
        /// <param name="resolveLinksFromFileLocation">
        /// Links inside IDML file resolved from the given file location also.
        /// </param>
        /// <param name="colorBitDepth">
        /// Color bit depth for images and effects.
        /// </param>
        /// <remarks>
        /// The constructor allows passing existing <see cref="FontRegistry"/>
        /// instance to the reader. This can provide a significant performance boost when
        /// reading multiple files and streams because fonts are loaded only once per the
        /// given font registry.
        /// </remarks>
        public IdmlReader(
            string fileName,
            FontRegistry fontRegistry,
            bool resolveLinksFromFileLocation,
            ColorBitDepth colorBitDepth)
            : this(fileName, fontRegistry, 72, 72, resolveLinksFromFileLocation, colorBitDepth)
        {
        }

        /// <summary>
        /// Constructor for the <see cref="IdmlReader"/> class.
        /// </summary>
        /// <param name="fileName">
        /// Name of the file to be read.
        /// </param>
        /// <param name="dpiX">
        /// Horizontal resolution in dots per inch to use.
        /// </param>
        /// <param name="dpiY">
        /// Vertical resolution in dots per inch to use.
        /// </param>
        /// <param name="resolveLinksFromFileLocation">
        /// Links inside IDML file resolved from the given file location also.
        /// </param>
        /// <param name="colorBitDepth">
        /// Color bit depth for images and effects.
        /// </param>
        public IdmlReader(
            string fileName,
            float dpiX,
            float dpiY,
            bool resolveLinksFromFileLocation,
            ColorBitDepth colorBitDepth)
            : this(fileName, FontRegistry.Installed, dpiX, dpiY, resolveLinksFromFileLocation, colorBitDepth)
        {
        }

        /// <summary>
        /// Constructor for the <see cref="IdmlReader"/> class.
        /// </summary>
        /// <param name="fileName">
        /// Name of the file to be read.
        /// </param>
        /// <param name="resolveLinksFromFileLocation">
        /// Links inside IDML file resolved from the given file location also.
        /// </param>
        /// <param name="colorBitDepth">
        /// Color bit depth for images and effects.
        /// </param>
        public IdmlReader(
            string fileName,
            bool resolveLinksFromFileLocation,
            ColorBitDepth colorBitDepth)
            : this(fileName, FontRegistry.Installed, 72, 72, resolveLinksFromFileLocation, colorBitDepth)
        {
        }

        /// <summary>
        /// Constructor for the <see cref="IdmlReader"/> class.
        /// </summary>
        /// <param name="fileName">
        /// Name of the file to be read.
        /// </param>
        /// <param name="fontRegistry">
        /// <see cref="FontRegistry"/> instance to load fonts from.
        /// </param>
        /// <param name="dpiX">
        /// Horizontal resolution in dots per inch to use.
        /// </param>
        /// <param name="dpiY">
        /// Vertical resolution in dots per inch to use.
        /// </param>
        /// <param name="resolveLinksFromFileLocation">
        /// Links inside IDML file resolved from the given file location also.
        /// </param>
        public IdmlReader(
            string fileName,
            FontRegistry fontRegistry,
            float dpiX,
            float dpiY,
            bool resolveLinksFromFileLocation)
            : this(fileName, fontRegistry, dpiX, dpiY, resolveLinksFromFileLocation, ColorBitDepth.Bit8)
        {
        }

        /// <summary>
        /// Constructor for the <see cref="IdmlReader"/> class.
        /// </summary>
        /// <param name="fileName">
        /// Name of the file to be read.
        /// </param>
        /// <param name="fontRegistry">
        /// <see cref="FontRegistry"/> instance to load fonts from.
        /// </param>
        /// <param name="resolveLinksFromFileLocation">
        /// Links inside IDML file resolved from the given file location also. 
        /// </param>
        /// <remarks>
        /// The constructor allows passing existing <see cref="FontRegistry"/>
        /// instance to the reader. This can provide a significant performance boost when
        /// reading multiple files and streams because fonts are loaded only once per the
        /// given font registry.
        /// </remarks>
        public IdmlReader(
            string fileName,
            FontRegistry fontRegistry,
            bool resolveLinksFromFileLocation)
            :this(fileName, fontRegistry, 72, 72, resolveLinksFromFileLocation, ColorBitDepth.Bit8)
        {
        }

        /// <summary>
        /// Constructor for the <see cref="IdmlReader"/> class.
        /// </summary>
        /// <param name="stream">
        /// Stream instance with an IDML content.
        /// </param>
        /// <param name="fontRegistry">
        /// <see cref="FontRegistry"/> instance to load fonts from.
        /// </param>
        /// <param name="dpiX">
        /// Horizontal resolution in dots per inch to use.
        /// </param>
        /// <param name="dpiY">
        /// Vertical resolution in dots per inch to use.
        /// </param>
        /// <remarks>
        /// The constructor allows passing existing <see cref="FontRegistry"/>
        /// instance to the reader. This can provide a significant performance boost when
        /// reading multiple files and streams because fonts are loaded only once per the
        /// font registry.
        /// </remarks>
        public IdmlReader(
            Stream stream,
            FontRegistry fontRegistry,
            float dpiX,
            float dpiY)
            : this(stream, fontRegistry, dpiX, dpiY, ColorBitDepth.Bit8)
        {
        }

        /// <summary>
        /// Constructor for the <see cref="IdmlReader"/> class.
        /// </summary>
        /// <param name="fileName">
        /// Name of the file to be read.
        /// </param>
        /// <param name="fontRegistry">
        /// <see cref="FontRegistry"/> instance to load fonts from.
        /// </param>
        /// <param name="dpiX">
        /// Horizontal resolution in dots per inch to use.
        /// </param>
        /// <param name="dpiY">
        /// Vertical resolution in dots per inch to use.
        /// </param>
        /// <remarks>
        /// The constructor allows passing existing <see cref="FontRegistry"/>
        /// instance to the reader. This can provide a significant performance boost when
        /// reading multiple files and streams because fonts are loaded only once per the
        /// given font registry.
        /// </remarks>
        public IdmlReader(
            string fileName,
            FontRegistry fontRegistry,
            float dpiX,
            float dpiY)
            : this(fileName, fontRegistry, dpiX, dpiY, true, ColorBitDepth.Bit8)
        {
        }

        /// <summary>
        /// Constructor for the <see cref="IdmlReader"/> class.
        /// </summary>
        /// <param name="stream">
        /// Stream instance with an IDML content.
        /// </param>
        /// <param name="fontRegistry">
        /// <see cref="FontRegistry"/> instance to load fonts from.
        /// </param>
        /// <remarks>
        /// The constructor allows passing existing <see cref="FontRegistry"/>
        /// instance to the reader. This can provide a significant performance boost when
        /// reading multiple files and streams because fonts are loaded only once per the
        /// font registry.
        /// </remarks>
        public IdmlReader(Stream stream, FontRegistry fontRegistry)
            :this(stream, fontRegistry, 72, 72, ColorBitDepth.Bit8)
        {
        }

        /// <summary>
        /// Constructor for the <see cref="IdmlReader"/> class.
        /// </summary>
        /// <param name="fileName">
        /// Name of the file to be read.
        /// </param>
        /// <param name="fontRegistry">
        /// <see cref="FontRegistry"/> instance to load fonts from.
        /// </param>
        /// <remarks>
        /// The constructor allows passing existing <see cref="FontRegistry"/>
        /// instance to the reader. This can provide a significant performance boost when
        /// reading multiple files and streams because fonts are loaded only once per the
        /// given font registry.
        /// </remarks>
        public IdmlReader(string fileName, FontRegistry fontRegistry)
            :this(fileName, fontRegistry, 72, 72, true, ColorBitDepth.Bit8)
        {
        }

        /// <summary>
        /// Constructor for the <see cref="IdmlReader"/> class.
        /// </summary>
        /// <param name="stream">
        /// Stream instance with an IDML content.
        /// </param>
        public IdmlReader(Stream stream)
            : this(stream, FontRegistry.Installed, 72f, 72f, ColorBitDepth.Bit8)
        {
        }

        /// <summary>
        /// Constructor for the <see cref="IdmlReader"/> class.
        /// </summary>
        /// <param name="fileName">
        /// Name of the file to be read.
        /// </param>
        public IdmlReader(string fileName)
            : this(fileName, FontRegistry.Installed, 72f, 72f, true, ColorBitDepth.Bit8)
        {
        }

        /// <summary>
        /// Gets an instance of the font registry.
        /// </summary>
        /// <remarks>
        /// This property returns the font registry instance that was passed to the
        /// reader at construction, or default (<see cref="FontRegistry.Installed"/>)
        /// installed fonts font registry instance.
        /// </remarks>
        public FontRegistry FontRegistry
        {
            get
            {
                return this._fontRegistry;
            }
        }
        
        /// <summary>
        /// Gets collection of spreads.
        /// </summary>
        public ReadOnlyCollection<Spread> Spreads
        {
            get
            {
                // LoadSpreads fills the lists on first use, so _spreads is not read before it is
                // loaded.
                LoadSpreads();
                ReadOnlyCollection<Spread> returnValue = this._spreads.AsReadOnly();
                // Keeps the reader alive until the wrapper is built, because the collection items
                // are backed by native data owned by the reader.
                GC.KeepAlive(this);
                return returnValue;
            }
        }

        /// <summary>
        /// Gets the collection of layers extracted from the IDML file.
        /// </summary>
        public ReadOnlyCollection<Layer> Layers
        {
            get
            {
                LoadSpreads();
                ReadOnlyCollection<Layer> returnValue = this._layers.AsReadOnly();
                GC.KeepAlive(this);
                return returnValue;
            }
        }

        /// <summary>
        /// Gets the collection of text stories extracted from the IDML file.
        /// </summary>
        public ReadOnlyCollection<TextStory> Stories
        {
            get
            {
                LoadSpreads();
                ReadOnlyCollection<TextStory> returnValue = this._stories.AsReadOnly();
                GC.KeepAlive(this);
                return returnValue;
            }
        }

        /// <summary>
        /// Gets value indicating whether links to the embedded or external resources
        /// will resolve related to the IDML file location or not.
        /// </summary>
        /// <value>
        /// A System.Boolean value indicating whether links to the embedded or external
        /// resources will resolve related to the location of the file or stream,
        /// the reader was instantiated with.
        /// </value>
        public bool ResolveLinksFromFileLocation
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this._resolveLinksFromFileLocation;
            }
        }

        public ColorBitDepth ColorBitDepth
        {
            get
            {
                return this._colorBitDepth;
            }
        }

        #region Unknown image events
        /// <summary>
        /// Each subscription calls InitCallbacks, so native callbacks are registered once at least
        /// one handler exists.
        /// </summary>
        public event EventHandler<UnknownImageReadEventArgs> UnknownImageRead
        {
            add
            {
                this._unknownImageRead = (EventHandler<UnknownImageReadEventArgs>)Delegate.Combine(this._unknownImageRead, value);
                this.InitCallbacks();
            }
            // Removing the last handler leaves the field null. The native callback then returns
            // false, so the image is treated as unresolved.
            remove
            {
                this._unknownImageRead = (EventHandler<UnknownImageReadEventArgs>)Delegate.Remove(this._unknownImageRead, value);
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// Throws NullReferenceException when there are no handlers; callers check
        /// _unknownImageRead first.
        /// </summary>
        void raise_UnknownImageRead(object sender, UnknownImageReadEventArgs e)
        {
            this._unknownImageRead(sender, e);
            GC.KeepAlive(this);
        }
        #endregion

        #region Resolve stream events
        public event EventHandler<ResolveStreamEventArgs> ResolveStream
        {
            add
            {
                this._resolveStream = (EventHandler<ResolveStreamEventArgs>)Delegate.Combine(this._resolveStream, value);
                this.InitCallbacks();
            }
            remove
            {
                this._resolveStream = (EventHandler<ResolveStreamEventArgs>)Delegate.Remove(this._resolveStream, value);
                GC.KeepAlive(this);
            }
        }
        void raise_ResolveStream(object sender, ResolveStreamEventArgs e)
        {
            this._resolveStream(sender, e);
            GC.KeepAlive(this);
        }
        #endregion

        /// <summary>
        /// Gets the CMYK profile name specified in the document.
        /// </summary>
        /// <value>
        /// The name of the CMYK profile specified in the document.
        /// </value>
        public string DocumentCmykProfileName
        {
            get { return _documentCmykProfileName; }
        }

        /// <summary>
        /// Gets the RGB profile name specified in the document.
        /// </summary>
        /// <value>
        /// The name of the RGB profile specified in the document.
        /// </value>
        public string DocumentRgbProfileName
        {
            get { return _documentRgbProfileName; }
        }
        
        #region Unknown image
        /// <summary>
        /// Called by native code for an image it cannot decode. It returns true only when a handler
        /// set a GraphicsContainer, which is then attached to the native container.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        unsafe private bool NativeUnknownImageReadCallback(NativeLayouts.NativeString* nativeFileName, ATL.IComStream* piStream, NativeLayouts.NativeContainerHandle* pGraphicsContainer)
        {
            if (this._unknownImageRead == null)
            {
                GC.KeepAlive(this);
                return false;
            }

            Stream stream = null;
            // A null COM pointer means there is no embedded data; handlers then get a null Stream.
            if (piStream->p != null)
            {
                IntPtr ptrToSource = new IntPtr(piStream->p);
                stream = new ComToNetStreamAdapter(ptrToSource);
                // Rewinds to the start, because the native stream's position may be anywhere after
                // native reads.
                stream.Seek(0, SeekOrigin.Begin);
            }

            String fileName = null;
            if (!NativeMethods.StringIsEmpty(nativeFileName))
            {
                fileName = new String(NativeMethods.GetCString(nativeFileName));
            }

            UnknownImageReadEventArgs e = new UnknownImageReadEventArgs(fileName, stream);
            this._unknownImageRead(this, e);
            if (stream != null)
            {
                // Disposed before the result is checked, so a handler cannot read the stream after
                // it returns.
                stream.Dispose();
            }

            if (e.GraphicsContainer == null)
            {
                GC.KeepAlive(this);
                return false;
            }
            NativeMethods.SetGC(pGraphicsContainer, e.GraphicsContainer.IfwGraphicsContainer);
            GC.KeepAlive(this);
            return true;
        }


        /// <summary>
        /// Called by native code to open a linked file. It returns false when no handler is set or
        /// the handler leaves Stream null.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        unsafe private bool NativeResolveStreamCallback(NativeLayouts.NativeString* nativeFileName, ATL.IComStream* piStream)
        {
            if (this._resolveStream == null)
            {
                GC.KeepAlive(this);
                return false;
            }

            // An empty name from native code is an error, not a miss. This exception is thrown
            // inside a native callback.
            if (NativeMethods.StringIsEmpty(nativeFileName))
            {
                throw new ArgumentException("File name is empty");
            }

            string managedFileName = MarshalUtils.GetManagedString(nativeFileName);
            ResolveStreamEventArgs e = new ResolveStreamEventArgs(managedFileName);
            this._resolveStream(this, e);
            Stream s = e.Stream;
            if (s == null)
            {
                return false;
            }

            // Streams under 50,000,000 bytes are copied into a global-memory COM stream. Larger
            // ones go to a temporary file in 16 KB chunks. For example, a 60 MB link uses a temp
            // file.
            if (s.Length < 50000000)
            {
                if (NativeMethods.CreateStreamOnHGlobal(
                    IntPtr.Zero, 
                    true,
                    (IntPtr*)piStream) < 0)
                {
                    throw new IOException("Failed to create memory stream");
                }
                StreamUtils.Copy(e.Stream, piStream);
            }
            else
            {
                if (NativeMethods.NewTempFile((IntPtr) piStream) < 0)
                {
                    throw new IOException("Failed to create temporary file");
                }
                StreamUtils.Copy(e.Stream, piStream, 16 * 1024);
            }

            s.Dispose();

            // ResolveStreamEventArgs does not implement IDisposable, so this cast always yields
            // null; the handler's stream is disposed above.
            IDisposable e_as_IDisposable = e as IDisposable;
            if (e_as_IDisposable != null)
            {
                e_as_IDisposable.Dispose();
            }
            GC.KeepAlive(this);
            return true;
        }
        #endregion
        
        /// <summary>
        /// Disposes each spread, skipping null entries. List and Dictionary are not IDisposable, so
        /// the container casts do nothing.
        /// </summary>
        private void DisposeCollections()
        {
            if (this._spreads != null)
            {
                foreach (Spread _spreads_iterator in this._spreads)
                {
                    if (_spreads_iterator != null)
                    {
                        _spreads_iterator.Dispose();
                    }
                }

                IDisposable container_dispose = this._spreads as IDisposable;
                if (container_dispose != null)
                {
                    container_dispose.Dispose();
                }
            }
                                                                        
            if (this._stories != null)
            {
                IDisposable container_dispose = _stories as IDisposable;
                if (container_dispose != null)
                {
                    container_dispose.Dispose();
                }
            }

            if (this._handles != null)
            {
                IDisposable container_dispose = this._handles as IDisposable;
                if (container_dispose != null)
                {
                    container_dispose.Dispose();
                }
            }
            GC.KeepAlive(this);
        }
        
        /// <summary>
        /// This attribute lets the finally block run base disposal even if a corrupted-state
        /// exception comes from native code.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override sealed void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // Collections are disposed before base.Dispose. Spreads hold native data that
                    // the base reader releases, so reversing the order would free that data first.
                    DisposeCollections();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                // On the finalizer path only the base reader is released; the managed collections
                // may already have been finalized.
                base.Dispose(false);
            }
        }

        
    }
}
