using Dalrivex.GraphicsMill;

namespace Dalrivex.GraphicsMill.Codecs.Psd
{
	/// <summary>
	/// Describes a Dropshadow effect.
	/// </summary>
	public sealed class DropShadowEffect : ShadowEffect
	{
		private int _spread;

		/// <summary>
		/// Gets the effect's spread.
		/// </summary>
		public int Spread
		{
			get
			{
				return _spread;
			}
		}
	}
}
