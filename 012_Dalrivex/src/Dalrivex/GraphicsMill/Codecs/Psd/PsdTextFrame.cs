/*
 * Holds a text layer's content and styling: text, font, colour, scaling, tracking, faux styles,
 * paragraphs, formatted spans, path, transform, raw settings and resolution. Every public getter
 * calls LoadTextFrameData before reading its field. The protected setters only store values, for
 * derived types that fill a frame themselves. Type is fixed to Text, and the DpiX and DpiY fields
 * are set through SetDpiX and SetDpiY.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using System.Collections.ObjectModel;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using Dalrivex.GraphicsMill.AdvancedDrawing;

namespace Dalrivex.GraphicsMill.Codecs.Psd
{
    public partial class PsdTextFrame : PsdFrame, ITextSettings
    {
        string _text;
        bool _fontLoaded;

        string _fontName;

        Color _color;
        TextJustification _justification;
        RectangleF _textBox;
        FontCaps _fontCaps;

        float _fontSize;
        /// <summary>
        /// Paragraph returns this single setting; Paragraphs returns the whole list.
        /// </summary>
        ParagraphSettings _paragraphSettings;
        List<ParagraphSettings> _paragraphs;

        bool _isVertical;
        float _tracking;
        float _leading;
        float _horizontalScale;
        float _verticalScale;

        bool _fauxBold;
        bool _fauxItalic;
        bool _underline;
        bool _strikeout;

        float _pathStartPoint;
        float _pathEndPoint;
        float _dpiX;
        float _dpiY;
        DigitType _digitType;
        Matrix _transform;
        List<TextSpan> _formattedText;
        Path _path;
        PsdTextFrameRawSettings _rawSettings;

        bool _textFrameDataLoaded;

        /// <summary>
        /// Available only to derived types. It sets both loaded flags to true and the frame type to
        /// Text. If any step throws, constructed stays false and the base frame is disposed at
        /// once.
        /// </summary>
        protected PsdTextFrame() : base()
        {
            bool constructed = false;
            try
            {
                _textFrameDataLoaded = true;
                _fontLoaded = true;

                _type = FrameType.Text;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                    base.Dispose(true);
            }
        }

        public string Text
        {
            get
            {
                // Loading comes first in every getter. Code in this class that reads _text
                // directly skips that step.
                LoadTextFrameData();
                return _text;
            }
            // Stores the value without calling LoadTextFrameData.
            protected set
            {
                _text = value;
            }
        }

        public RectangleF TextBox
        {
            get
            {
                LoadTextFrameData();

                return _textBox;
            }
            protected set
            {
                _textBox = value;
            }
        }

        public float FontSize
        {
            get
            {
                LoadTextFrameData();

                return _fontSize;
            }
            protected set
            {
                _fontSize = value;
            }
        }

        public string FontName
        {
            get
            {
                LoadTextFrameData();

                return _fontName;
            }
            protected set
            {
                _fontName = value;
            }
        }

        public Color Color
        {
            get
            {
                LoadTextFrameData();

                return _color;
            }
            protected set
            {
                _color = value;
            }
        }

        public FontCaps Caps
        {
            get
            {
                LoadTextFrameData();

                return _fontCaps;
            }
            protected set
            {
                _fontCaps = value;
            }
        }

        public float Tracking
        {
            get
            {
                LoadTextFrameData();

                return _tracking;
            }
            protected set
            {
                _tracking = value;
            }
        }

        public float HorizontalScale
        {
            get
            {
                LoadTextFrameData();

                return _horizontalScale;
            }
            protected set
            {
                _horizontalScale = value;
            }
        }

        public float VerticalScale
        {
            get
            {
                LoadTextFrameData();

                return _verticalScale;
            }
            protected set
            {
                _verticalScale = value;
            }
        }

        public bool FauxBold
        {
            // MarshalAs U1 makes interop code see this bool as one byte, both as the getter's
            // return value and as the setter's parameter. The other bool properties do the same.
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                LoadTextFrameData();

                return _fauxBold;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            protected set
            {
                _fauxBold = value;
            }
        }

        public bool FauxItalic
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                LoadTextFrameData();

                return _fauxItalic;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            protected set
            {
                _fauxItalic = value;
            }
        }

        /// <summary>
        /// Underline and Strikeout load text data on first read, like the other getters.
        /// </summary>
        public bool Underline
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                LoadTextFrameData();

                return _underline;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            protected set
            {
                _underline = value;
            }
        }

        public bool Strikeout
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                LoadTextFrameData();

                return _strikeout;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            protected set
            {
                _strikeout = value;
            }
        }

        public PsdTextFrameRawSettings Raw
        {
            get
            {
                LoadTextFrameData();

                return _rawSettings;
            }
            protected set
            {
                _rawSettings = value;
            }
        }

        public TextJustification Justification
        {
            get
            {
                LoadTextFrameData();

                return _justification;
            }
            protected set
            {
                _justification = value;
            }
        }

        public ParagraphSettings Paragraph
        {
            get
            {
                LoadTextFrameData();

                return _paragraphSettings;
            }
            protected set
            {
                _paragraphSettings = value;
            }
        }

        public bool IsVertical
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                LoadTextFrameData();

                return _isVertical;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            protected set
            {
                _isVertical = value;
            }
        }

        public float Leading
        {
            get
            {
                LoadTextFrameData();

                return _leading;
            }
            protected set
            {
                _leading = value;
            }
        }

        public Matrix Transform
        {
            get
            {
                LoadTextFrameData();
                return _transform; 
            }
            protected set 
            {
                _transform = value; 
            }
        }

        public Path Path
        {
            get
            {
                LoadTextFrameData();

                return _path; 
            }
            protected set 
            {
                _path = value; 
            }
        }

        public float PathStartPoint
        {
            get
            {
                LoadTextFrameData();

                return _pathStartPoint; 
            }
            protected set 
            {
                _pathStartPoint = value; 
            }
        }

        public float PathEndPoint 
        {
            get
            {
                LoadTextFrameData();

                return _pathEndPoint; 
            }
            protected set 
            {
                _pathEndPoint = value; 
            }
        }

        public ReadOnlyCollection<ParagraphSettings> Paragraphs
        {
            get
            {
                LoadTextFrameData();

                // When no paragraph list has been set, the getter returns null. Otherwise the
                // caller gets a read-only view of the stored list.
                ReadOnlyCollection<ParagraphSettings> resultParagraphs = null;

                if (_paragraphs != null)
                    resultParagraphs = _paragraphs.AsReadOnly();

                // Keeps the frame reachable until loading and wrapping have run.
                GC.KeepAlive(this);

                return resultParagraphs;
            }
            // Copies the sequence into a new list, so later changes to the caller's collection do
            // not reach this frame. A null value throws ArgumentNullException from the List
            // constructor.
            protected set
            {
                _paragraphs = new List<ParagraphSettings>(value);
            }
        }

        public ReadOnlyCollection<TextSpan> FormattedText
        {
            get
            {
                LoadTextFrameData();

                // Wraps the stored list in a read-only view, so callers cannot add or remove spans
                // through it.
                ReadOnlyCollection<TextSpan> resultFormattedText = _formattedText.AsReadOnly();

                GC.KeepAlive(this);

                return resultFormattedText;
            }
            protected set 
            {
                // Copies the spans into a new list, as the Paragraphs setter does.
                _formattedText = new List<TextSpan>(value); 
            }
        }

        public DigitType DigitType
        {
            get
            {
                LoadTextFrameData();

                return _digitType;
            }
            protected set
            {
                _digitType = value;
            }
        }

        /// <summary>
        /// Always Text, whatever _type holds.
        /// </summary>
        public override FrameType Type
        {
            get { return FrameType.Text; }
        }

        /// <summary>
        /// Overrides the base resolution with the value held for the text layer, after calling
        /// LoadTextFrameData.
        /// </summary>
        public override float DpiX
        {
            get
            {
                LoadTextFrameData();

                return _dpiX;
            }
        }

        public override float DpiY
        {
            get
            {
                LoadTextFrameData();

                return _dpiY;
            }
        }

        /// <summary>
        /// Stores the value directly without loading. The DpiX getter still calls LoadTextFrameData
        /// before it returns the value.
        /// </summary>
        protected void SetDpiX(float val)
        {
            _dpiX = val;
        }

        /// <summary>
        /// Counterpart of SetDpiX for the vertical resolution read by DpiY.
        /// </summary>
        protected void SetDpiY(float val)
        {
            _dpiY = val;
        }
    }
}
