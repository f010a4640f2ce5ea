using System;
using IntPtr = System.IntPtr;
using Stream = System.IO.Stream;

using IO = System.IO;
using System.Drawing.Printing;
using System.Drawing;

namespace Dalrivex.GraphicsMill.Codecs
{
    /// <summary>
    /// Represents a PDF page.
    /// </summary>
    public sealed partial class PdfFrame : Frame
    {
        RectangleF _mediaBox;
        RectangleF _cropBox;
        RectangleF _bleedBox;
        RectangleF _trimBox;
        RectangleF _artBox;
        int _rotation;

        double _userUnit;

        /// <summary>
        /// Specifies the media box on the page.
        /// </summary>
        public RectangleF MediaBox
        {
            get
            {
                // Each getter fetches all page boxes, rotation and user unit together from the
                // page.
                GetBoxesAndRotation();

                return _mediaBox;
            }
        }

        /// <summary>
        /// Specifies the cropbox for the page. 
        /// </summary>
        public RectangleF CropBox
        {
            get
            {
                GetBoxesAndRotation();

                return _cropBox;
            }
        }

        /// <summary>
        /// Specifies the bleedbox for the page.
        /// </summary>
        public RectangleF BleedBox
        {
            get
            {
                GetBoxesAndRotation();

                return _bleedBox;
            }
        }

        /// <summary>
        /// Specifies the trimbox for the page.
        /// </summary>
        public RectangleF TrimBox
        {
            get
            {
                GetBoxesAndRotation();

                return _trimBox;
            }
        }

        /// <summary>
        /// Specifies the artbox for the page.
        /// </summary>
        public RectangleF ArtBox
        {
            get
            {
                GetBoxesAndRotation();

                return _artBox;
            }

        }

        /// <summary>
        /// Specifies the rotation of the page.
        /// </summary>
        public int Rotation
        {
            get
            {
                GetBoxesAndRotation();

                return _rotation;
            }
        }

        /// <summary>
        /// The size of default user space units for the PDF page. 
        /// </summary>
        public double UserUnit
        {
            get
            {
                GetBoxesAndRotation();

                return _userUnit;
            }
        }
    }
}
