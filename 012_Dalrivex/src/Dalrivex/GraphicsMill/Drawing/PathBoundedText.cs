/*
 * Text whose layout frames come from a collection of bounding paths. The constructors set the
 * string, copy the font's PostScript name and size into CharStyle, and set the brush. Callers then
 * add paths to the live BoundingPaths collection. Each GetTextFrames call turns every path into a
 * new ShapeTextFrame whose orientation follows Vertical, and pushes Underline into CharStyle.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using System.Drawing;

namespace Dalrivex.GraphicsMill.AdvancedDrawing
{
    public class PathBoundedText : Text
    {
        // Methods
        public PathBoundedText(string text, Font font, Brush brush)
        {
            // These fields are set before the try block, so the collection exists even when an
            // argument check fails and the object is disposed.
            this._vertical = false;
            this._underline = false;
            this._boundsPaths = new Collection<Path>();
            bool flag = false;
            try
            {
                // Null text, font or brush throws ArgumentNullException before any state is
                // copied, and the finally block then disposes the base object.
                if (text == null)
                {
                    throw new ArgumentNullException("text");
                }
                if (font == null)
                {
                    throw new ArgumentNullException("font");
                }
                if (brush == null)
                {
                    throw new ArgumentNullException("brush");
                }
                this.String = text;
                // Only the PostScript name and the size are taken from the font; its other
                // settings are not copied here.
                CharStyle style = this.CharStyle;
                string postscriptName = font.PostscriptName;
                style.PostScriptName = postscriptName;
                CharStyle style2 = this.CharStyle;
                 float size = font.Size;
                style2.Size = size;
                this.Brush = brush;
                flag = true;
            }
            finally
            {
                if (!flag) { base.Dispose(true); }
            }
        }

        public PathBoundedText(string text, Font font)
        {
            this._vertical = false;
            this._underline = false;
            this._boundsPaths = new Collection<Path>();
            bool flag = false;
            try
            {
                if (text == null)
                {
                    throw new ArgumentNullException("text");
                }
                if (font == null)
                {
                    throw new ArgumentNullException("font");
                }
                this.String = text;
                CharStyle style = this.CharStyle;
                string postscriptName = font.PostscriptName;
                style.PostScriptName = postscriptName;
                CharStyle style2 = this.CharStyle;
                 float size = font.Size;
                style2.Size = size;
                // With no brush given, the text gets a new solid black brush.
                this.Brush = new SolidBrush(RgbColor.Black);
                GC.KeepAlive(this);
                flag = true;
            }
            finally
            {
                if (!flag) { base.Dispose(true); }
            }
        }

        internal override IEnumerable<TextFrame> GetTextFrames()
        {
            // One frame per bounding path, in collection order; with no paths an empty array is
            // returned.
            TextFrame[] textFrames = new TextFrame[this._boundsPaths.Count];
            int index = 0;
            if (0 < this._boundsPaths.Count)
            {
                do
                {
                    ShapeTextFrame frame = new ShapeTextFrame();
                    Collection<Path> boundsPaths = this._boundsPaths;
                    // The frame holds the same Path object as the collection, so later edits to
                    // that path reach the frame.
                    frame.Shape = boundsPaths[index];
                    TextOrientation orientation;
                    if (!this._vertical)
                    {
                        orientation = TextOrientation.Horizontal;
                    }
                    else
                    {
                        orientation = TextOrientation.Vertical;
                    }
                    frame.TextOrientation = orientation;
                    // Underline is written to the shared CharStyle rather than to the frame, and
                    // only while at least one path exists.
                    this.CharStyle.Underline = this._underline;
                    textFrames[index] = frame;
                    index += 1;
                }
                while (index < this._boundsPaths.Count);
            }
            GC.KeepAlive(this);
            return textFrames;
        }


        // Properties
        public bool Vertical
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this._vertical;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this._vertical = value;
            }
        }

        public bool Underline
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this._underline;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this._underline = value;
            }
        }

        /// <summary>
        /// Returns the live collection, not a copy: adding or removing paths changes what the next
        /// GetTextFrames call builds.
        /// </summary>
        public virtual Collection<Path> BoundingPaths
        {
            get
            {
                return this._boundsPaths;
            }
        }


        // Fields
        private bool _vertical;
        private bool _underline;
        private Collection<Path> _boundsPaths;
    }
}
