using System;
using System.Drawing;
using Dalrivex.GraphicsMill.Transforms;

namespace Dalrivex.GraphicsMill.Codecs.Psd
{
    public sealed class PsdSpotChannel : Frame
    {
        string _name;
        Color _color;
        float _solidity;
        public sealed override Bitmap GetBitmap()
        {
            // The base bitmap is given an ink holding the channel name, its colour as 24-bit RGB
            // and its solidity.
            var bitmap = base.GetBitmap();

            bitmap.Ink = new Ink(this._name, _color.Convert(PixelFormat.Format24bppRgb));
            bitmap.Ink.Solidity = _solidity;

            // The alternate colour takes this frame's profile so it is read in the document's
            // colour space.
            bitmap.Ink.AlternativeColor.Profile = this.ColorProfile;

            GC.KeepAlive(this);

            return bitmap;
        }

        /// <summary>
        /// Provides the name of the channel.
        /// </summary>
        public string Name
        {
            get { return _name; }
        }
        
        /// <summary>
        /// Provides the color of the channel.
        /// </summary>
        public Color Color
        {
            get { return _color; }
        }

        /// <summary>
        /// Provides the solidity value of the channel.
        /// </summary>
        public float Solidity 
        {
            get { return _solidity; }
        }    
    }
}
