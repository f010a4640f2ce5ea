using System.Collections.ObjectModel;
using System.Drawing;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using Dalrivex.GraphicsMill.Transforms;

namespace Dalrivex.GraphicsMill.Codecs.Psd
{
	/// <summary>
	/// Describes raw psd text frame's settings.
	/// </summary>
	/// <seealso cref="PsdTextFrame"/>
	/// <seealso cref="PsdTextFrame.RawSettings"/>
	public struct PsdTextFrameRawSettings
	{
		/// <summary>
		/// Text font size.
		/// </summary>
		public float FontSize
		{
			get
			{
				return this._fontSize;
			}
			internal set
			{
				this._fontSize = value;
			}
		}

		/// <summary>
		/// Text frame box.
		/// </summary>
		public RectangleF TextBox
		{
			get
			{
				return this._textBox;
			}
			internal set
			{
				this._textBox = value;
			}
		}

		/// <summary>
		/// Text frame path.
		/// </summary>
		public Path Path
		{
			get
			{
				return this._path;
			}
			internal set
			{
				this._path = value;
			}
		}

		/// <summary>
		/// Text spans.
		/// </summary>
		public ReadOnlyCollection<TextSpan> FormattedText
		{
			get
			{
				return this._formattedText;
			}
			internal set
			{
				this._formattedText = value;
			}
		}

		private float _fontSize;

		private RectangleF _textBox;

		/// <summary>
		/// A reference type in a struct: copies of the struct share the same Path.
		/// </summary>
		private Path _path;

		/// <summary>
		/// A default struct leaves this null, so check before enumerating.
		/// </summary>
		private ReadOnlyCollection<TextSpan> _formattedText;
	}
}
