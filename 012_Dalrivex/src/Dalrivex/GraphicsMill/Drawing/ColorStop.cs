/*
 * One stop of a gradient. It carries a color, a position, an exponent and an encode start and end,
 * all freely settable. A new stop is transparent at position 0, with exponent 1 and encode range 0
 * to 1.
 */
namespace Dalrivex.GraphicsMill.AdvancedDrawing
{
	public class ColorStop
	{
		private Color _color;

		private float _position;

		private float _exponent;

		private float _encodeStart;

		private float _encodeEnd;

		public Color Color
		{
			get
			{
				return _color;
			}
			set
			{
				_color = value;
			}
		}

		public float Position
		{
			get
			{
				return _position;
			}
			set
			{
				// No range is enforced, so positions outside 0–1 are stored as given.
				_position = value;
			}
		}

		public float Exponent
		{
			get
			{
				return _exponent;
			}
			set
			{
				_exponent = value;
			}
		}

		public float EncodeStart
		{
			get
			{
				return _encodeStart;
			}
			set
			{
				_encodeStart = value;
			}
		}

		public float EncodeEnd
		{
			get
			{
				return _encodeEnd;
			}
			set
			{
				_encodeEnd = value;
			}
		}

		public ColorStop()
		{
			_color = RgbColor.Transparent;
			// Encode start and end span 0 to 1, with exponent 1.
			_encodeStart = 0f;
			_encodeEnd = 1f;
			_exponent = 1f;
			_position = 0f;
		}
	}
}
