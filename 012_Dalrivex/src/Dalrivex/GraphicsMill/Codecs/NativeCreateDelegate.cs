/*
 * Callback receiving a pointer to framework image parameters, returning nothing.
 */
using System.Runtime.CompilerServices;

namespace Dalrivex.GraphicsMill.Codecs
{
    internal unsafe delegate void NativeCreateDelegate(ImagingFramework.ImageParams* imagePrams);
}
