using Dalrivex.GraphicsMill;

namespace Dalrivex.GraphicsMill.Codecs.Psd
{
	/// <summary>
	/// Describes a Stroke effect.
	/// </summary>
	public sealed class StrokeEffect : Effect
	{
		private Color _color;
		private StrokePosition _position;
		private int _size;
		private bool _overprint;

		/// <summary>
		/// Gets the effects color.
		/// </summary>
		public Color Color
		{
			get
			{
				return _color;
			}
		}

		/// <summary>
		/// Gets the effects position.
		/// </summary>
		public StrokePosition Position
		{
			get
			{
				return _position;
			}
		}

		/// <summary>
		/// Gets the effects size.
		/// </summary>
		public int Size
		{
			get
			{
				return _size;
			}
		}

		/// <summary>
		/// Gets the effects overprint state.
		/// </summary>
		public bool Overprint
		{
			get
			{
				return _overprint;
			}
		}
	}
}
