/*
 * Base for cached draw objects: Dispose does nothing, and Reusable starts true.
 */
using System;

namespace Dalrivex.DesignAtoms.Canvas
{
    internal abstract class ContentDrawObject : IDisposable
    {
        public virtual void Dispose()
        {
        }

        public bool Reusable { get; protected set; } = true;
    }
}
