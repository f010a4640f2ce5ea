using Dalrivex.GraphicsMill;

namespace Dalrivex.GraphicsMill.Codecs.Psd
{
	/// <summary>
	/// Represents the base class for shadow effects.
	/// </summary>
	/// <seealso cref="DropShadowEffect"/>
	/// <seealso cref="InnerShadowEffect"/>
	public abstract class ShadowEffect : Effect
	{
		/// <summary>
		/// No setters are shown, so these fields are filled from elsewhere or keep their defaults.
		/// </summary>
		private Color _color;
		private int _angle;
		private int _distance;
		private int _size;
		private int _noise;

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
		/// Gets the effects angle.
		/// </summary>
		public int Angle
		{
			get
			{
				return _angle;
			}
		}

		/// <summary>
		/// Gets the effects distance.
		/// </summary>
		public int Distance
		{
			get
			{
				return _distance;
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
		/// Gets the effects noise.
		/// </summary>
		public int Noise
		{
			get
			{
				return _noise;
			}
		}
	}
}
