using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalrivex.GraphicsMill
{
    /// <summary>An ordered list of colours that the pixels of an indexed image refer to.</summary>
    [Serializable]
    public class ColorPalette : List<Color>, ICloneable, IDisposable
    {
        public ColorPalette()
        {
        }

        public ColorPalette(IEnumerable<Color> colors)
            : base(colors)
        {
        }

        /// <summary>Creates a palette of a fixed type.</summary>
        public ColorPalette(ColorPaletteType type)
        {
            switch (type)
            {
                case ColorPaletteType.BlackWhite:
                    Add(RgbColor.FromRgb(0, 0, 0));
                    Add(RgbColor.FromRgb(255, 255, 255));
                    break;
                case ColorPaletteType.Grayscale:
                    for (int i = 0; i < 256; i++)
                        Add(RgbColor.FromRgb((byte)i, (byte)i, (byte)i));
                    break;
                case ColorPaletteType.WebSafe:
                    for (int r = 0; r < 6; r++)
                        for (int g = 0; g < 6; g++)
                            for (int b = 0; b < 6; b++)
                                Add(RgbColor.FromRgb((byte)(r * 51), (byte)(g * 51), (byte)(b * 51)));
                    break;
                default:
                    throw new ArgumentException(ExceptionMessages.ENUM_WRONG_VALUE, "type");
            }
        }

        /// <summary>Gets a value indicating whether any entry is not fully opaque.</summary>
        public bool HasAlpha
        {
            get { return this.Any(c => c.ToGdiplusColor().A < 255); }
        }

        /// <summary>Makes the entries of the colour the key colour: they become fully transparent.</summary>
        public void SetKeyColor(Color color)
        {
            if (color == null)
                throw new ArgumentNullException("color");
            System.Drawing.Color key = color.ToGdiplusColor();
            for (int i = 0; i < Count; i++)
            {
                System.Drawing.Color entry = this[i].ToGdiplusColor();
                if (entry.R == key.R && entry.G == key.G && entry.B == key.B)
                    this[i] = this[i].ScaleAlpha(0f);
            }
        }

        public object Clone()
        {
            return new ColorPalette(this.Select(c => (Color)c.Clone()));
        }

        /// <summary>Ends the palette's use; its colours are managed values that images made with it go on sharing, so nothing is released.</summary>
        public void Dispose()
        {
        }
    }
}
