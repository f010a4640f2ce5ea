using System;
using System.Runtime.InteropServices;

namespace Dalrivex.GraphicsMill
{
    /// <summary>
    /// Base class of every element that takes part in a pipeline: image sources (readers, bitmaps,
    /// generators), transforms and receivers (writers, bitmaps).
    /// </summary>
    public abstract class PipelineElement : IDisposable
    {
        private readonly string _name;
        private protected bool _isSource;
        private protected bool _isReceiver;
        private readonly bool _canStartPipeline;
        private protected bool _isDisposed;

        protected PipelineElement(string name, bool isSource, bool isReceiver, bool canStartPipeline)
        {
            _name = name;
            _isSource = isSource;
            _isReceiver = isReceiver;
            _canStartPipeline = canStartPipeline;
        }

        ~PipelineElement()
        {
            Dispose(false);
        }

        /// <summary>Gets the name of the element.</summary>
        public string Name
        {
            get { return _name; }
        }

        internal virtual bool IsSource
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return _isSource; }
        }

        internal virtual bool IsReceiver
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return _isReceiver; }
        }

        internal bool CanStartPipeline
        {
            get { return _canStartPipeline; }
        }

        /// <summary>Gets the native element; the managed pipeline does not build one.</summary>
        private protected virtual unsafe NativeLayouts.NativeElement* GetInternalElement(NativeLayouts.NativeElement* source)
        {
            return null;
        }

        /// <summary>Throws when the element is disposed.</summary>
        private protected virtual void ValidateState()
        {
            if (_isDisposed)
                throw new ObjectDisposedException(_name);
        }

        /// <summary>Gets whether the element takes images of the pixel format as they are.</summary>
        public virtual bool IsPixelFormatSupported(PixelFormat format)
        {
            return true;
        }

        /// <summary>Gets the pixel formats the element takes as they are.</summary>
        public virtual PixelFormat[] SupportedPixelFormats
        {
            get
            {
                System.Collections.Generic.List<PixelFormat> formats = new System.Collections.Generic.List<PixelFormat>();
                foreach (PixelFormat format in PixelFormat.Known)
                {
                    if (IsPixelFormatSupported(format))
                        formats.Add(format);
                }
                return formats.ToArray();
            }
        }

        /// <summary>Produces the image of a source element.</summary>
        internal virtual Bitmap Produce()
        {
            throw new InvalidOperationException(ExceptionMessages.CANNOT_CREATE_PIPELINE);
        }

        /// <summary>Gets the elements the image this element produces passes through, in order, before it goes on.</summary>
        public System.Collections.Generic.IList<PipelineElement> Receivers
        {
            get { return _receivers ?? (_receivers = new System.Collections.Generic.List<PipelineElement>()); }
        }

        private System.Collections.Generic.List<PipelineElement> _receivers;

        /// <summary>Produces the image of a source element and passes it through the element's receivers.</summary>
        internal Bitmap ProduceOutput()
        {
            Bitmap current = Produce();
            if (_receivers != null)
            {
                foreach (PipelineElement receiver in _receivers)
                {
                    Bitmap next = receiver.Process(current);
                    if (!ReferenceEquals(next, current))
                        current.Dispose();
                    current = next;
                }
            }
            return current;
        }

        /// <summary>Processes an image passing through the element; by default it passes unchanged.</summary>
        internal virtual Bitmap Process(Bitmap image)
        {
            return image;
        }

        /// <summary>Receives the image at the end of a pipeline; by default the processed image is dropped.</summary>
        internal virtual void Consume(Bitmap image)
        {
            Bitmap result = Process(image);
            if (!ReferenceEquals(result, image) && result != null)
                result.Dispose();
        }

        /// <summary>Joins two elements into a pipeline.</summary>
        public static Pipeline operator +(PipelineElement first, PipelineElement second)
        {
            if (first == null)
                throw new ArgumentNullException("first");
            if (second == null)
                throw new ArgumentNullException("second");

            Pipeline pipeline = new Pipeline(first);
            pipeline.Add(second);
            return pipeline;
        }

        /// <summary>Joins an element and the element a file name stands for.</summary>
        public static Pipeline operator +(PipelineElement first, string fileName)
        {
            return first + (PipelineElement)new CodecAdapter(fileName);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            _isDisposed = true;
        }
    }
}
