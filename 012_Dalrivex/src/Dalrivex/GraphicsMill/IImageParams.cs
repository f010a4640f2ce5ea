/*
 * Image descriptor extended with DPI, colour profile and ink.
 */
namespace Dalrivex.GraphicsMill
{
    public interface IImageParams : IImageDescriptor
    {
        float DpiX { get; }

        float DpiY { get; }

        ColorProfile ColorProfile { get; }

        Ink Ink { get; }
    }
}
