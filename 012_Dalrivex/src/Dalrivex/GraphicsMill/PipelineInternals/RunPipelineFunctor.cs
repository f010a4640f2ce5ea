/*
 * Opaque 16-byte native C++ functor; the Size setting pads past its one long field.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Dalrivex.GraphicsMill.PipelineInternals
{
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    [NativeCppClass]
    internal struct RunPipelineFunctor
    {
        private long _data;
    }
}
