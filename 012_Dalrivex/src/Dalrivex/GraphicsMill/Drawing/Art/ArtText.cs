using System;
using System.Drawing;

namespace Dalrivex.GraphicsMill.AdvancedDrawing.Art
{
    /// <summary>Base class of the artistic texts: a string in a font, laid out about a centre point.</summary>
    public abstract class ArtText : Text
    {
        private PointF _center;

        protected ArtText(string text, Font font)
        {
            if (text == null)
            {
                throw new ArgumentNullException("text");
            }
            if (font == null)
            {
                throw new ArgumentNullException("font");
            }
            String = text;
            CharStyle.PostScriptName = font.PostscriptName;
            CharStyle.Size = font.Size;
        }

        /// <summary>Gets or sets the extra space between characters, in thousandths of an em.</summary>
        public double Tracking
        {
            get { return CharStyle.Tracking; }
            set { CharStyle.Tracking = value; }
        }

        /// <summary>Gets or sets the point the text is laid out about.</summary>
        public PointF Center
        {
            get { return _center; }
            set { _center = value; }
        }
    }
}
