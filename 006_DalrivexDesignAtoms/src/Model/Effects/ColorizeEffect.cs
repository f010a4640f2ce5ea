using Dalrivex.DesignAtoms.Model.Color;

namespace Dalrivex.DesignAtoms.Model.Effects
{
    /// <summary>
    /// Tints an image with a colour, producing pixels of the destination format.
    /// </summary>
    public class ColorizeEffect : BaseImageEffect
    {
        public ColorizeEffect(Color.Color color, PixelFormat destinationPixelFormat)
        {
            Color = color;
            DestinationPixelFormat = destinationPixelFormat;
        }

        public Color.Color Color { get; }

        public PixelFormat DestinationPixelFormat { get; }
    }
}
