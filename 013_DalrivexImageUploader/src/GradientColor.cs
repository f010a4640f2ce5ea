using System;
using System.ComponentModel;
using System.Drawing;

namespace Dalrivex.ImageUploader
{
    /// <summary>
    /// Represents a gradient defined by two colors.
    /// </summary>
    [TypeConverter(typeof(GradientColorConverter))]
    public struct GradientColor
    {
        private Color _color1;
        private Color _color2;

        /// <summary>
        /// Instantiates the <see cref="Dalrivex.ImageUploader.GradientColor"/> structure with a single color.
        /// </summary>
        /// <param name="color">The color used for both ends of the gradient.</param>
        public GradientColor(Color color)
            : this(color, color)
        {
        }

        /// <summary>
        /// Instantiates the <see cref="Dalrivex.ImageUploader.GradientColor"/> structure with two colors.
        /// </summary>
        /// <param name="color1">The first color.</param>
        /// <param name="color2">The second color.</param>
        public GradientColor(Color color1, Color color2)
        {
            _color1 = color1;
            _color2 = color2;
        }

        /// <summary>
        /// Instantiates the <see cref="Dalrivex.ImageUploader.GradientColor"/> structure from a string of one or two colors separated by a semicolon.
        /// </summary>
        /// <param name="color">The string representation of the colors.</param>
        public GradientColor(string color)
        {
            if (color == null)
            {
                throw new ArgumentNullException("color");
            }

            // "Red" sets both colors to red; "Red;Blue" sets Color1 red and Color2 blue; more than
            // one semicolon throws ArgumentException.
            string[] colors = color.Split(new char[] { ';' });

            if (colors.Length != 1 && colors.Length != 2)
            {
                throw new ArgumentException("color");
            }

            // Every field of a struct must be assigned before the constructor ends.
            _color1 = _color2 = Color.Empty;

            ColorConverter converter = new ColorConverter();

            for (int i = 0; i < colors.Length; i++)
            {
                // Parsed in invariant culture, so names and "#RRGGBB" work regardless of server
                // culture; an invalid string throws from the converter.
                Color value = (Color)converter.ConvertFromInvariantString(colors[i]);

                if (i == 0)
                {
                    _color1 = value;
                    _color2 = value;
                }
                else if (i == 1)
                {
                    _color2 = value;
                }
            }
        }

        /// <summary>
        /// Returns the string in Uploader format that represents the gradient.
        /// </summary>
        /// <returns>The string in Uploader format that represents the gradient.</returns>
        public override string ToString()
        {
            // Alpha is dropped and only RGB is written, e.g. red and blue give "#FF0000;#0000FF".
            // Color.Empty is written as "#000000".
            return "#" + _color1.R.ToString("X2", null) + _color1.G.ToString("X2", null) + _color1.B.ToString("X2", null)
                + ";#" + _color2.R.ToString("X2", null) + _color2.G.ToString("X2", null) + _color2.B.ToString("X2", null);
        }

        /// <summary>
        /// Gets or sets the first color.
        /// </summary>
        public Color Color1
        {
            get { return _color1; }
            set { _color1 = value; }
        }

        /// <summary>
        /// Gets or sets the second color.
        /// </summary>
        public Color Color2
        {
            get { return _color2; }
            set { _color2 = value; }
        }
    }
}
