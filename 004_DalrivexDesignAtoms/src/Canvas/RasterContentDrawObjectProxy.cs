/*
 * Shares the source's stream and format; its empty Dispose leaves the stream open for the cached
 * original.
 */
using System.IO;
using Dalrivex.DesignAtoms.Model.Configuration;

namespace Dalrivex.DesignAtoms.Canvas
{
    internal class RasterContentDrawObjectProxy : RasterContentDrawObject
    {
        public RasterContentDrawObjectProxy(RasterContentDrawObject source)
            : base(source.Stream, source.Format)
        { }

        public override void Dispose()
        { }
    }
}
