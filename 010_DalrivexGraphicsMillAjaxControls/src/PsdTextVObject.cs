/*
 * A text vector object that remembers the font, style, size, weight and text it was created with,
 * and renders either from its live, editable settings or from those remembered originals. The
 * constructor copies the base object's starting settings into the Original properties and starts
 * in custom-font mode. Clearing CustomFont copies the originals back onto the live properties.
 * State is saved and restored as JSON through PsdTextVObjectData.
 */
using System;
using System.Drawing;
using System.Web.Script.Serialization;
using Dalrivex.GraphicsMill.AjaxControls.VectorObjects.Math;
using PointF = Dalrivex.GraphicsMill.AjaxControls.VectorObjects.Math.PointF;

namespace Dalrivex.GraphicsMill.AjaxControls.VectorObjects
{
    public sealed class PsdTextVObject : TextVObject
    {
		private bool _customFont;
		private bool _originalBold;
        private string _originalFontName;
        private float _originalFontSize;
        private bool _originalItalic;
        private bool _originalUnderline;
        private int _originalWeight;
        private string _originalText;

        public PsdTextVObject() : this("", null, null, -1)
        {
        }

        public PsdTextVObject(string text, PointF location, string fontName, float fontSize)
            : base(text, location, fontName, fontSize)
        {
            this.OriginalFontSize = this.FontSize;
            this.OriginalFontName = this.FontName;
            this.OriginalBold = this.Bold;
            this.OriginalItalic = this.Italic;
            this.OriginalUnderline = this.Underline;
            // Weight is fixed at 400 here instead of being read from the base object like the
            // other originals.
            this.OriginalWeight = 400;
            this.OriginalText = text;
            // Set last, once the originals are captured; setting true copies nothing back, so the
            // live settings stay as the base constructor left them.
            this.CustomFont = true;
        }

		public bool CustomFont
		{
			get
			{
				return _customFont;
			}

			set
			{
				_customFont = value;
				// Only turning the flag off restores values: name, size, bold, italic, underline
				// and alignment are reset, while weight and text are not.
				if (!_customFont)
				{
					this.FontName = this.OriginalFontName;
					this.FontSize = this.OriginalFontSize;
					this.Bold = this.OriginalBold;
					this.Italic = this.OriginalItalic;
					this.Underline = this.OriginalUnderline;
					this.Alignment = this.OriginalAlignment;
				}
			}
		}

		/// <summary>
		/// Not assigned in the constructor, so it stays default(TextAlignment) until set.
		/// </summary>
		public TextAlignment OriginalAlignment { get; set; }

		public bool OriginalBold
		{ 
			get
			{
				return _originalBold;
			}
			set
			{
				// ValidRect turns false only on a real change, so true to false clears it while
				// reassigning true keeps it; every Original setter below works the same way.
				ValidRect &= (_originalBold == value);
				_originalBold = value;
			}
		}

		public string OriginalFontName
		{ 
			get
			{
				return _originalFontName;
			}
			set
			{
				ValidRect &= (_originalFontName == value);
				_originalFontName = value;
			}
		}

		public float OriginalFontSize
		{ 
			get
			{
				return _originalFontSize;
			}
			set
			{
				ValidRect &= (_originalFontSize == value);
				_originalFontSize = value;
			}
		}

		public bool OriginalItalic
		{ 
			get
			{
				return _originalItalic;
			}
			set
			{
				ValidRect &= (_originalItalic == value);
				_originalItalic = value;
			}
		}

		public bool OriginalUnderline
		{ 
			get
			{
				return _originalUnderline;
			}
			set
			{
				ValidRect &= (_originalUnderline == value);
				_originalUnderline = value;
			}
		}

		public int OriginalWeight
		{ 
			get
			{
				return _originalWeight;
			}
			set
			{
				ValidRect &= (_originalWeight == value);
				_originalWeight = value;
			}
		}

		public string OriginalText
		{ 
			get
			{
				return _originalText;
			}
			set
			{
				ValidRect &= (_originalText == value);
				_originalText = value;
			}
		}

        public override string Data
        {
            get 
            {
                var state = new PsdTextVObjectData(this);
                var serializer = new JavaScriptSerializer();
                return serializer.Serialize(state);
            }
            set
            {
                var serializer = new JavaScriptSerializer();
                PsdTextVObjectData deserstate = serializer.Deserialize<PsdTextVObjectData>(value);
                // The getter serializes this same data type, so Data values round-trip through
                // ApplyState.
                deserstate.ApplyState(this);
            }
        }

        public override VObjectData GetVObjectData()
        {
            return new PsdTextVObjectData(this);
        }

		protected override TextRenderData GetRenderOptions(float dpi)
		{
			TextRenderData data;
			if (this.CustomFont)
				data = base.GetRenderOptions(dpi);
			else
			{
				// A new FontStyle is zero (Regular); flags are OR-ed in, so bold plus underline
				// gives Bold | Underline.
				FontStyle style = new FontStyle();
				if (this.OriginalBold)
					style |= FontStyle.Bold;
				if (this.OriginalItalic)
					style |= FontStyle.Italic;
				if (this.OriginalUnderline)
					style |= FontStyle.Underline;
				// Text and TextColor still come from the live properties, and the original weight
				// is not passed.
				data = new TextRenderData(this.Text, this.OriginalFontName, this.OriginalFontSize, style, this.TextColor, dpi, null);
			}
			return data;
		}
    }
}
