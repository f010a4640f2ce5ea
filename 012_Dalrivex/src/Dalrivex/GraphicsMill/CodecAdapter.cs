using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace Dalrivex.GraphicsMill
{
    /// <summary>
    /// Represents an implicitly created pipeline element, which provides a placeholder for a pipeline loader or saver.
    /// </summary>
    /// <remarks>
    /// <para>The variables of the CodecAdapter type are implicitly created when an object of the string type is passed
    /// to a pipeline as a loader or a saver.</para>
    /// </remarks>
    public sealed class CodecAdapter : PipelineElement
    {
        private string _fileName;
        private PipelineElement _underlyingElement;



        /// <summary>
        /// Represents an implicit conversion from the String type to the CodecAdapter type.
        /// </summary>
        /// <param name="fileName">The file name of a loader or saver.</param>
        /// <returns>The CodecAdapter object.</returns>
        [SuppressMessage("Microsoft.Usage", "CA2225:OperatorOverloadsHaveNamedAlternates")]
        public static implicit operator CodecAdapter(string fileName)
        {
            return new CodecAdapter(fileName);
        }



        /// <summary>
        /// The adapter starts as both source and receiver. The first of IsSource or IsReceiver to
        /// be read decides which role it keeps.
        /// </summary>
        internal CodecAdapter(string fileName)
            : base("CodecAdapter", true, true, true)
        {
            try
            {
                _fileName = fileName;
                _underlyingElement = null;
            }
            catch
            {
                Dispose(true);
                throw;
            }
        }



        /// <summary>
        /// The adapter only stands in for a loader or saver and never builds a native element
        /// itself, so reaching this method is treated as an internal error.
        /// </summary>
        private protected sealed override unsafe NativeLayouts.NativeElement* GetInternalElement(NativeLayouts.NativeElement* source)
        {
            throw new UnexpectedException(ExceptionMessages.METHOD_SHOULD_NOT_BE_CALLED);
        }



        internal override bool IsSource
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                PipelineElement underlyingElement = _underlyingElement;
                if (underlyingElement != null)
                {
                    bool value = underlyingElement.IsSource;
                    // Keeps this adapter alive until the underlying element has answered.
                    GC.KeepAlive(this);
                    return value;
                }
                else
                {
                    bool value = _isSource;
                    // Reaching here with the flag already cleared means IsReceiver was read first.
                    // The adapter was then taken for a receiver and is now being asked to act as a
                    // source as well, that is, placed mid-pipeline.
                    if (!value)
                        throw new UnexpectedException(ExceptionMessages.CODEC_ADAPTER_IN_PIPELINE_MIDDLE);

                    // Locks the role to source, so a later IsReceiver read throws.
                    _isReceiver = false;
                    return value;
                }
            }
        }



        internal override bool IsReceiver
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                PipelineElement underlyingElement = _underlyingElement;
                if (underlyingElement != null)
                {
                    bool value = underlyingElement.IsReceiver;
                    GC.KeepAlive(this);
                    return value;
                }
                else
                {
                    bool value = _isReceiver;
                    if (!value)
                        throw new UnexpectedException(ExceptionMessages.CODEC_ADAPTER_IN_PIPELINE_MIDDLE);

                    // Locks the role to receiver, so a later IsSource read throws.
                    _isSource = false;
                    return value;
                }
            }
        }
    
        /// <summary>
        /// Creates the reader or the writer the file name stands for, on first use; the role asked
        /// for first is the one the adapter keeps.
        /// </summary>
        internal PipelineElement GetUnderlyingElement(bool asSource)
        {
            if (_underlyingElement == null)
            {
                bool role = asSource ? IsSource : IsReceiver;
                if (asSource)
                    _underlyingElement = Codecs.ImageReader.Create(_fileName);
                else
                    _underlyingElement = Codecs.ImageWriter.Create(_fileName);
            }
            return _underlyingElement;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && _underlyingElement != null)
            {
                _underlyingElement.Dispose();
                _underlyingElement = null;
            }
            base.Dispose(disposing);
        }
    }
}
