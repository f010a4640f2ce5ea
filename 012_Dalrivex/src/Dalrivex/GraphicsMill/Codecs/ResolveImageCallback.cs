/*
 * User callback that receives a ResolveImageArgs to resolve an image.
 */
namespace Dalrivex.GraphicsMill.Codecs
{
    public delegate void ResolveImageCallback(ResolveImageArgs args);
}
