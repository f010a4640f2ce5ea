using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Dalrivex.GraphicsMill.Codecs.Psd
{
	/// <summary>
	/// The class that represents the raw psd text frame's text span.
	/// </summary>
	/// <seealso cref="TextSpan"/>
	public class TextSpan : ITextSettings
	{
		/// <summary>
		/// A constructor that creates a new <see cref="TextSpan"/> instance.
		/// </summary>
		/// <param name="fontSize">Span font size.</param>
		/// <param name="fontName">Span font family name.</param>
		/// <param name="color">Span color.</param>
		/// <param name="fontCaps">Span caps state.</param>
		/// <param name="tracking">Span tracking.</param>
		/// <param name="hScale">Horizontal scale.</param>
		/// <param name="vScale">Vertical scale.</param>
		/// <param name="fauxBold">Is bold enabled.</param>
		/// <param name="fauxItalic">Is italic enabled.</param>
		/// <param name="underline">Is underline enabled.</param>
		/// <param name="strikeout">Is strikeout enabled.</param>
		/// <param name="leading">Span leading.</param>
		/// <param name="string">Span string.</param>
		/// <param name="digitType">Span digit type.</param>
		/// <param name="openTypeFeatures">Span OpenType features.</param>
		protected TextSpan(float fontSize, string fontName, Color color, FontCaps fontCaps, float tracking, float hScale, float vScale, bool fauxBold, bool fauxItalic, bool underline, bool strikeout, float leading, string @string, DigitType digitType, ReadOnlyCollection<OpenTypeFeature> openTypeFeatures)
		{
			// The strings and color are stored as given, with no null or range checks.
			this._fontSize = fontSize;
			this._fontName = fontName;
			this._color = color;
			this._caps = fontCaps;
			this._tracking = tracking;
			this._horizontalScale = hScale;
			this._verticalScale = vScale;
			this._fauxBold = fauxBold;
			this._fauxItalic = fauxItalic;
			this._underline = underline;
			this._strikeout = strikeout;
			this._leading = leading;
			this._string = @string;
			this._digitType = digitType;
			// The features are copied into a new list, so later changes to the caller's collection
			// do not show here; a null collection makes the List constructor throw.
			this._openTypeFeatures = new List<OpenTypeFeature>(openTypeFeatures);
		}

		/// <summary>
		/// Spans string.
		/// </summary>
		public virtual string String
		{
			get
			{
				return this._string;
			}
		}

		/// <summary>
		/// Spans font size.
		/// </summary>
		public virtual float FontSize
		{
			get
			{
				return this._fontSize;
			}
		}

		/// <summary>
		/// Spans color.
		/// </summary>
		public virtual Color Color
		{
			get
			{
				return this._color;
			}
		}

		/// <summary>
		/// Spans caps state.
		/// </summary>
		public virtual FontCaps Caps
		{
			get
			{
				return this._caps;
			}
		}

		/// <summary>
		/// Spans tracking.
		/// </summary>
		public virtual float Tracking
		{
			get
			{
				return this._tracking;
			}
		}

		/// <summary>
		/// Spans horizontal scale.
		/// </summary>
		public virtual float HorizontalScale
		{
			get
			{
				return this._horizontalScale;
			}
		}

		/// <summary>
		/// Spans vertical scale.
		/// </summary>
		public virtual float VerticalScale
		{
			get
			{
				return this._verticalScale;
			}
		}

		/// <summary>
		/// Spans bold state.
		/// </summary>
		public virtual bool FauxBold
		{
			get
			{
				return this._fauxBold;
			}
		}

		/// <summary>
		/// Spans italic state.
		/// </summary>
		public virtual bool FauxItalic
		{
			get
			{
				return this._fauxItalic;
			}
		}

		/// <summary>
		/// Spans underline state.
		/// </summary>
		public virtual bool Underline
		{
			get
			{
				return this._underline;
			}
		}

		/// <summary>
		/// Spans strikeout state.
		/// </summary>
		public virtual bool Strikeout
		{
			get
			{
				return this._strikeout;
			}
		}

		/// <summary>
		/// Spans leading.
		/// </summary>
		public virtual float Leading
		{
			get
			{
				return this._leading;
			}
		}

		/// <summary>
		/// Spans digit type.
		/// </summary>
		public virtual DigitType DigitType
		{
			get
			{
				return this._digitType;
			}
		}

		/// <summary>
		/// Spans OpenType features.
		/// </summary>
		public virtual ReadOnlyCollection<OpenTypeFeature> OpenTypeFeatures
		{
			get
			{
				// Returns a read-only wrapper over the internal list, not a copy, so callers
				// cannot change it.
				ReadOnlyCollection<OpenTypeFeature> result = this._openTypeFeatures.AsReadOnly();
				// Keeps the span alive until the wrapper has been made.
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// Spans font family name.
		/// </summary>
		public virtual string FontName
		{
			get
			{
				return this._fontName;
			}
			// Subclasses can replace the font name after construction; every other value is fixed
			// by the constructor.
			protected set
			{
				this._fontName = value;
			}
		}

		private float _fontSize;

		private string _fontName;

		private Color _color;

		private FontCaps _caps;

		private float _tracking;

		private float _horizontalScale;

		private float _verticalScale;

		private bool _fauxBold;

		private bool _fauxItalic;

		private bool _underline;

		private bool _strikeout;

		private float _leading;

		private string _string;

		private DigitType _digitType;

		private List<OpenTypeFeature> _openTypeFeatures;
	}
}
