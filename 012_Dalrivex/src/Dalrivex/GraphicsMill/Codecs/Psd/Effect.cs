using Dalrivex.GraphicsMill;

namespace Dalrivex.GraphicsMill.Codecs.Psd
{
	/// <summary>
	/// The base class for different effects.
	/// </summary>
	/// <seealso cref="ShadowEffect"/>
	/// <seealso cref="ColorOverlayEffect"/>
	/// <seealso cref="StrokeEffect"/>
	public abstract class Effect
	{
		/// <summary>
		/// No constructor or setter is shown, so these keep their default values unless set from
		/// elsewhere.
		/// </summary>
		private BlendMode _blendMode;
		private float _opacity;

		/// <summary>
		/// Gets the effects blend mode.
		/// </summary>
		public BlendMode BlendMode
		{
			get
			{
				return _blendMode;
			}
		}

		/// <summary>
		/// Gets the effects opacity.
		/// </summary>
		public float Opacity
		{
			get
			{
				return _opacity;
			}
		}
	}
}
