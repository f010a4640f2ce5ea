/*
 * Wraps a pipeline so a using block disposes all of its elements; a null pipeline makes Dispose do
 * nothing.
 */
using System;
using Dalrivex.GraphicsMill;

namespace Dalrivex.DesignAtoms.Common
{
    public class DisposablePipeline : IDisposable
    {
        public Pipeline Pipeline { get; }

        public DisposablePipeline(Pipeline pipeline)
        {
            Pipeline = pipeline;
        }

        public void Dispose()
        {
            Pipeline?.DisposeAllElements();
        }
    }
}
