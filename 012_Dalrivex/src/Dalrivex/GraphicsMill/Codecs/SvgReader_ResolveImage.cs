/*
 * Holds SvgReader's shared state: fonts, bit depth, the managed callbacks with their native
 * delegates, and the exception captured when the image callback throws.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.ExceptionServices;
using Dalrivex.GraphicsMill.AdvancedDrawing;

namespace Dalrivex.GraphicsMill.Codecs
{
    public sealed partial class SvgReader : ImageReader
    {
        FontRegistry _fontRegistry;
        ColorBitDepth _colorBitDepth;
        NativeResolveProfileDelegate _nativeResolveProfileDelegate;
        ResolveProfileCallback _callback;
        NativeResolveImageDelegate _nativeResolveImageDelegate;
        ResolveImageCallback _resolveImage;
        private ExceptionDispatchInfo _resolveImageException;

        void RethrowResolveImageException()
        {
            if (this._resolveImageException != null)
            {
                // Throw rethrows with the captured stack trace; when nothing was captured, the
                // caller's own throw runs instead.
                this._resolveImageException.Throw();
            }
            GC.KeepAlive(this);
        }
    }
}
