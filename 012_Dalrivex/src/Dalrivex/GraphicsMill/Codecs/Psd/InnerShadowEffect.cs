using Dalrivex.GraphicsMill;

namespace Dalrivex.GraphicsMill.Codecs.Psd
{
	/// <summary>
	/// Describes an Inner Shadow effect.
	/// </summary>
	public sealed class InnerShadowEffect : ShadowEffect
	{
		private int _choke;

		/// <summary>
		/// Gets the effects choke.
		/// </summary>
		public int Choke
		{
			get
			{
				return _choke;
			}
		}
	}
}
