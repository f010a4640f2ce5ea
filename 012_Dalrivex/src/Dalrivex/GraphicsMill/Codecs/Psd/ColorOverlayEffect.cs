using Dalrivex.GraphicsMill;

namespace Dalrivex.GraphicsMill.Codecs.Psd
{
	/// <summary>
	/// Describes a Color Overlay effect.
	/// </summary>
	public sealed class ColorOverlayEffect : Effect
	{
		private Color _color;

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
	}
}
