using System;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using NativeLayouts;

namespace Dalrivex.GraphicsMill.Codecs
{
    /// <summary>
    /// Represents an image writer.
    /// </summary>
    public abstract unsafe partial class ImageWriter : PipelineElement
    {
        private protected IfwEncoder* _pIfwEncoder;
        private protected NetToComStreamAdapter _streamAdapter;

        /// <summary>
        /// Creates a writer for an image file specified by a stream and settings.
        /// </summary>
        /// <param name="stream">Output image stream.</param>
        /// <param name="settings">Settings of a writer.</param>
        /// <returns>A disposable image writer.</returns>
        public static ImageWriter Create(Stream stream, WriterSettings settings)
        {
            if (stream == null)
                throw new ArgumentNullException(nameof(stream));
            if (settings == null)
                throw new ArgumentNullException(nameof(settings));

            // The format is taken from the settings; the other settings are applied by Setup once
            // the writer exists.
            var writer = CodecsRegistry.CreateWriter(settings.Format, stream);
            writer.Setup(settings);
            return writer;
        }

        /// <summary>
        /// Creates a writer for an image file specified by a file name and settings.
        /// </summary>
        /// <param name="fileName">Path to an output image file.</param>
        /// <param name="settings">Settings of a writer.</param>
        /// <returns>A disposable image writer.</returns>
        public static ImageWriter Create(string fileName, WriterSettings settings)
        {
            if (fileName is null)
                throw new ArgumentNullException(nameof(fileName));
            if (settings is null)
                throw new ArgumentNullException(nameof(settings));

            var writer = CodecsRegistry.CreateWriter(settings.Format, fileName);
            writer.Setup(settings);
            return writer;
        }

        /// <summary>
        /// Creates a writer for an image file specified by a file format and output stream.
        /// </summary>
        /// <param name="format">File format of an output image file.</param>
        /// <param name="stream">Output image stream.</param>
        /// <returns>A disposable image writer.</returns>
        public static ImageWriter Create(FileFormat format, Stream stream)
        {
            // Setup is never called here, so the writer keeps its default settings.
            return CodecsRegistry.CreateWriter(format, stream);
        }

        /// <summary>
        /// Creates a writer for an image file specified by a file format and file name.
        /// </summary>
        /// <param name="format">File format of an output image file.</param>
        /// <param name="fileName">Path to an output image file.</param>
        /// <returns>A disposable image writer.</returns>
        public static ImageWriter Create(FileFormat format, string fileName)
        {
            return CodecsRegistry.CreateWriter(format, fileName);
        }

        /// <summary>
        /// Creates a writer for an image file determining the file format by the file name extension.
        /// </summary>
        /// <param name="fileName">Path to an output image file.</param>
        /// <returns>A disposable image writer.</returns>
        public static ImageWriter Create(string fileName)
        {
            // The format is deduced from the file name extension before the writer is created.
            return CodecsRegistry.CreateWriter(CodecsRegistry.DeduceFormat(fileName), fileName);
        }

        private protected override void ValidateState()
        {
            base.ValidateState();

            // Base checks run first, then any use of a writer that is not open is rejected.
            if (!IsOpened)
                throw new InvalidSourceException(ExceptionMessages.IMAGE_WRITER_CLOSED);
        }

        /// <summary>
        /// Gets the nearest pixel format that the image writer is able to handle from the specified one.
        /// If the specified pixel format is not supported, the image writer will convert it to the returned one.
        /// </summary>
        /// <param name="format">Pixel format to check.</param>
        /// <returns>Appropriate pixel format.</returns>
        public virtual PixelFormat GetAppropriatePixelFormat(PixelFormat format)
        {
            // The base writer accepts every pixel format unchanged; derived writers may return a
            // different one.
            return format;
        }

        /// <summary>
        /// Empty here, so writers with no settings to apply need no override.
        /// </summary>
        internal virtual void Setup(WriterSettings settings)
        {
        }

        /// <summary>
        /// The attribute lets the finally blocks run even if native teardown raises a
        /// corrupted-state exception such as an access violation.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    DestroyIImageWriter();
                    // Returning here keeps the finalizer branch from also running; the finally
                    // still calls base.Dispose(true), even if destroying the writer throws.
                    return;
                }
                finally { base.Dispose(true); }
            }

            // Reached only from the finalizer, where only the native component is released before
            // base cleanup.
            try
            {
                DestroyCometComponent();
            }
            finally { base.Dispose(false); }
        }
    }
}
