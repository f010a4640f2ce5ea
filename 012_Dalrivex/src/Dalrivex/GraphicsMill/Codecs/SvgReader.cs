using System;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using ImagingFramework;

namespace Dalrivex.GraphicsMill.Codecs
{
    public sealed partial class SvgReader : ImageReader
    {
        /// <summary>
        /// Builds settings for the overloads that take separate arguments. It validates the
        /// arguments itself so the parameter names reported are dpiX, dpiY or fontRegistry rather
        /// than "value".
        /// </summary>
        static SvgReaderSettings CreateSettings(FontRegistry fontRegistry, float dpiX, float dpiY, ResolveProfileCallback callback)
        {
            // Unlike the DpiX setter, this check lets NaN through (NaN <= 0 is false); the setter
            // then rejects it with a parameter name of "value".
            if (dpiX <= 0)
            {
                String param = "dpiX";
                throw new ArgumentException(ExceptionMessages.NEGATIVE_RESOLUTION, param);
            }
            if (dpiY <= 0)
            {
                String param = "dpiY";
                throw new ArgumentException(ExceptionMessages.NEGATIVE_RESOLUTION, param);
            }
            if (fontRegistry == null)
            {
                throw new ArgumentNullException("fontRegistry");
            }

            SvgReaderSettings settings = new SvgReaderSettings();
            settings.FontRegistry = fontRegistry;
            settings.DpiX = dpiX;
            settings.DpiY = dpiY;
            settings.ResolveProfile = callback;

            return settings;
        }

        /// <summary>
        /// If any step throws, the finally block disposes the base reader, so a partly built reader
        /// does not keep native resources.
        /// </summary>
        public unsafe SvgReader(Stream stream, SvgReaderSettings settings)
            :base("SvgReader")
        {
            bool created = false;
            try
            {
                if (stream == null)
                {
                    throw new ArgumentNullException("stream");
                }
                try
                {
                    // A failure may come from a managed resolve-image callback.
                    // RethrowResolveImageException rethrows that exception with its own stack, and
                    // the native error is used only when there is none.
                    this.SetupInternalDecoder(CreateDecoder(settings), stream);
                }
                catch(Exception)
                {
                    RethrowResolveImageException();
                    throw;
                }
                created = true;
            }
            finally
            {
                if (!created)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Same construction and cleanup as the stream overload, reading from a file path instead.
        /// </summary>
        public unsafe SvgReader(String fileName, SvgReaderSettings settings)
            :base("SvgReader")
        {
            bool created = false;
            try
            {
                if (fileName == null)
                {
                    throw new ArgumentNullException("fileName");
                }
                try
                {
                    this.SetupInternalDecoder(CreateDecoder(settings), fileName);
                }
                catch(Exception)
                {
                    RethrowResolveImageException();
                    throw;
                }
                created = true;
            }
            finally
            {
                if (!created)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SvgReader"/> class.
        /// </summary>
        /// <param name="stream">
        /// The stream with an SVG file.
        /// </param>
        /// <param name="fontRegistry">
        /// An instance of the font registry which is used to resolve text's font placed inside the SVG file.
        /// </param>
        /// <param name="dpiX">
        /// Horizontal resolution to use.
        /// </param>
        /// <param name="dpiY">
        /// Vertical resolution to use.
        /// </param>
        /// <param name="callback">
        /// The callback that resolves color profiles, or null.
        /// </param>
        public SvgReader(Stream stream, FontRegistry fontRegistry, float dpiX, float dpiY, ResolveProfileCallback callback)
            :this(stream, CreateSettings(fontRegistry, dpiX, dpiY, callback))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SvgReader"/> class.
        /// </summary>
        /// <param name="fileName">
        /// Name of the file to be read.
        /// </param>
        /// <param name="fontRegistry">
        /// An instance of the font registry which is used to resolve text's font placed inside the SVG file.
        /// </param>
        /// <param name="dpiX">
        /// Horizontal resolution to use.
        /// </param>
        /// <param name="dpiY">
        /// Vertical resolution to use.
        /// </param>
        /// <param name="callback">
        /// The callback that resolves color profiles, or null.
        /// </param>
        public SvgReader(String fileName, FontRegistry fontRegistry, float dpiX, float dpiY, ResolveProfileCallback callback)
            :this(fileName, CreateSettings(fontRegistry, dpiX, dpiY, callback))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SvgReader"/> class.
        /// </summary>
        /// <param name="stream">
        /// The stream with an SVG file.
        /// </param>
        /// <param name="fontRegistry">
        /// An instance of the font registry which is used to resolve text's font placed inside the SVG file.
        /// </param>
        /// <param name="dpiX">
        /// Horizontal resolution to use.
        /// </param>
        /// <param name="dpiY">
        /// Vertical resolution to use.
        /// </param>
        public SvgReader(Stream stream, FontRegistry fontRegistry, float dpiX, float dpiY)
            :this(stream, CreateSettings(fontRegistry, dpiX, dpiY, null))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SvgReader"/> class.
        /// </summary>
        /// <param name="fileName">
        /// Name of the file to be read.
        /// </param>
        /// <param name="fontRegistry">
        /// An instance of the font registry which is used to resolve text's font placed inside the SVG file.
        /// </param>
        /// <param name="dpiX">
        /// Horizontal resolution to use.
        /// </param>
        /// <param name="dpiY">
        /// Vertical resolution to use.
        /// </param>
        public SvgReader(String fileName, FontRegistry fontRegistry, float dpiX, float dpiY)
            :this(fileName, CreateSettings(fontRegistry, dpiX, dpiY, null))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SvgReader"/> class.
        /// </summary>
        /// <param name="stream">
        /// The stream with an SVG file.
        /// </param>
        /// <param name="fontRegistry">
        /// An instance of the font registry which is used to resolve text's font placed inside the SVG file.
        /// </param>
        public SvgReader(Stream stream, FontRegistry fontRegistry)
            :this(stream, CreateSettings(fontRegistry, 72, 72, null))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SvgReader"/> class.
        /// </summary>
        /// <param name="fileName">
        /// Name of the file to be read.
        /// </param>
        /// <param name="fontRegistry">
        /// An instance of the font registry which is used to resolve text's font placed inside the SVG file.
        /// </param>
        public SvgReader(String fileName, FontRegistry fontRegistry)
            :this(fileName, CreateSettings(fontRegistry, 72, 72, null))
        {
        }

        public ColorBitDepth ColorBitDepth
        {
            get
            {
                return this._colorBitDepth;
            }
        }

        /// <summary>
        /// Gets the font registry which is used to resolve text's font placed inside the SVG file.
        /// </summary>
        public FontRegistry FontRegistry
        {
            get
            {
                return this._fontRegistry;
            }
        }

        #region Callback methods

        /// <summary>
        /// Called from native code to fetch a colour profile by name. With no callback it returns
        /// without writing to the stream.
        /// </summary>
        unsafe internal void NativeResolveProfileCallback(NativeLayouts.NativeString* profileName, ATL.IComStream* piStream)
        {
            if (this._callback == null)
            {
                GC.KeepAlive(this);
                return;
            }

            // An empty profile name is treated as an error rather than passed to the callback.
            if (NativeMethods.StringIsEmpty(profileName))
            {
                throw new ArgumentException("File name is empty");
            }

            string managedProfileName = MarshalUtils.GetManagedString(profileName);
            MemoryStream ms;
            ms = new MemoryStream();
            // The callback fills the MemoryStream. Its contents are then copied into the native
            // COM stream, and the MemoryStream is disposed.
            this._callback(managedProfileName, ms);
            StreamUtils.Copy(ms, piStream);

            if (ms != null)
            {
                ms.Dispose();
            }
            GC.KeepAlive(this);
        }
        
        /// <summary>
        /// The return value is marshalled as a one-byte bool for the native caller. False tells
        /// native code that resolving failed.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        unsafe internal bool NativeResolveImageCallback(NativeLayouts.NativeString* href, NativeLayouts.NativeImageHandle* pImage, NativeLayouts.NativeContainerHandle* pGraphicsContainer)
        {
            // With no callback registered, it reports success and leaves the native image
            // untouched.
            if (this._resolveImage == null)
            {
                GC.KeepAlive(this);
                return true;
            }

            ResolveImageArgs args = new ResolveImageArgs(MarshalUtils.GetManagedString(href), pImage, pGraphicsContainer);
            bool succeeded;
            try
            {
                this._resolveImage(args);
                succeeded = true;
            }
            catch (Exception e)
            {
                this._resolveImageException = ExceptionDispatchInfo.Capture(e);

                // On failure, whatever the callback had attached to the native image and graphics
                // container is released before native code continues.
                NativeMethods.ReleaseImage(pImage);
                NativeMethods.ReleaseGC(pGraphicsContainer);

                GC.KeepAlive(this);
                return false;
            }
            finally
            {
                // Runs on both paths, so the args never keep pointers into native memory after the
                // callback ends.
                args.Deactivate();
            }

            GC.KeepAlive(this);
            return succeeded;
        }
        #endregion
    }
}
