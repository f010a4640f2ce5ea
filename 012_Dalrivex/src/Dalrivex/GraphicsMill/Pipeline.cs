using System;
using System.Collections;
using System.Collections.Generic;

namespace Dalrivex.GraphicsMill
{
    /// <summary>
    /// An ordered chain of pipeline elements: the first one is a source; the image it produces
    /// passes through each following element in turn, and the last one receives it.
    /// </summary>
    public class Pipeline : PipelineElement, IEnumerable<PipelineElement>
    {
        private readonly List<PipelineElement> _elements = new List<PipelineElement>();

        public Pipeline()
            : base("Pipeline", true, true, true)
        {
        }

        public Pipeline(PipelineElement element)
            : this()
        {
            Add(element);
        }

        /// <summary>Gets the number of elements.</summary>
        public int Count
        {
            get { return _elements.Count; }
        }

        /// <summary>Gets the element at the specified position.</summary>
        public PipelineElement this[int index]
        {
            get { return _elements[index]; }
        }

        /// <summary>Appends an element; the elements of a pipeline are appended one by one.</summary>
        public void Add(PipelineElement element)
        {
            if (element == null)
                throw new ArgumentNullException("element");

            Pipeline pipeline = element as Pipeline;
            if (pipeline != null)
                _elements.AddRange(pipeline._elements);
            else
                _elements.Add(element);
        }

        /// <summary>Removes an element.</summary>
        public bool Remove(PipelineElement element)
        {
            return _elements.Remove(element);
        }

        public IEnumerator<PipelineElement> GetEnumerator()
        {
            return _elements.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _elements.GetEnumerator();
        }

        /// <summary>Removes all elements.</summary>
        public void Clear()
        {
            _elements.Clear();
        }

        /// <summary>Disposes every element and removes them all.</summary>
        public void DisposeAllElements()
        {
            foreach (PipelineElement element in _elements)
                element.Dispose();
            _elements.Clear();
        }

        /// <summary>Runs the pipeline.</summary>
        public void Run()
        {
            ValidateState();
            if (_elements.Count < 2)
                throw new InvalidOperationException(ExceptionMessages.PIPELINE_EMPTY);

            PipelineElement first = Resolve(_elements[0], true);
            if (!first.IsSource || !first.CanStartPipeline)
                throw new InvalidOperationException(ExceptionMessages.CANNOT_CREATE_PIPELINE);

            Bitmap current = first.ProduceOutput();
            try
            {
                for (int i = 1; i < _elements.Count - 1; i++)
                    current = Step(current, _elements[i].Process(current));

                PipelineElement last = Resolve(_elements[_elements.Count - 1], false);
                if (!last.IsReceiver)
                    throw new InvalidOperationException(ExceptionMessages.CANNOT_CREATE_PIPELINE);
                // A pipeline from a bitmap that ends in a transform works in place: the bitmap
                // takes the transform's output, as Bitmap.Draw relies on.
                Bitmap source = first as Bitmap;
                if (source != null && last is Transforms.Transform)
                    source.Consume(current = Step(current, last.Process(current)));
                else
                    last.Consume(current);
            }
            finally
            {
                current.Dispose();
            }
        }

        /// <summary>Runs the pipeline the element ends.</summary>
        public static void Run(PipelineElement element)
        {
            if (element == null)
                throw new ArgumentNullException("element");

            Pipeline pipeline = element as Pipeline ?? new Pipeline(element);
            pipeline.Run();
        }

        /// <summary>A pipeline used as a source produces the image that passes through all its elements.</summary>
        internal override Bitmap Produce()
        {
            if (_elements.Count == 0)
                throw new InvalidOperationException(ExceptionMessages.PIPELINE_EMPTY);

            Bitmap current = Resolve(_elements[0], true).ProduceOutput();
            for (int i = 1; i < _elements.Count; i++)
                current = Step(current, _elements[i].Process(current));
            return current;
        }

        /// <summary>A pipeline inside another one passes the image through all its elements.</summary>
        internal override Bitmap Process(Bitmap image)
        {
            Bitmap current = image;
            foreach (PipelineElement element in _elements)
                current = Step(current, element.Process(current), image);
            return current;
        }

        private static Bitmap Step(Bitmap previous, Bitmap next, Bitmap keep = null)
        {
            if (!ReferenceEquals(previous, next) && !ReferenceEquals(previous, keep))
                previous.Dispose();
            return next;
        }

        private static PipelineElement Resolve(PipelineElement element, bool asSource)
        {
            CodecAdapter adapter = element as CodecAdapter;
            return adapter != null ? adapter.GetUnderlyingElement(asSource) : element;
        }
    }
}
