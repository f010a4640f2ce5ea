/*
 * Basic image shape: width, height, pixel format and palette.
 */
namespace Dalrivex.GraphicsMill
{
    public interface IImageDescriptor
    {
        int Width { get; }

        int Height { get; }

        PixelFormat PixelFormat { get; }

        ColorPalette Palette { get; }
    }
}
