using Dalrivex.GraphicsMill;

namespace Dalrivex.GraphicsMill.Codecs.Psd
{
	/// <summary>
	/// Desribes different effects applyed to a PSD frame.
	/// </summary>
	/// <seealso cref="DropShadowEffect"/>
	/// <seealso cref="InnerShadowEffect"/>
	/// <seealso cref="StrokeEffect"/>
	/// <seealso cref="ColorOverlayEffect"/>
	public sealed class PsdFrameEffects
	{
		/// <summary>
		/// Only the field defaults are shown, so all four slots start as null.
		/// </summary>
		private DropShadowEffect _dropShadow;

		private InnerShadowEffect _innerShadow;

		private StrokeEffect _stroke;

		private ColorOverlayEffect _colorOverlay;

		/// <summary>
		/// Gets the drop shadow effect (<c>null</c> if not applied).
		/// </summary>
		public DropShadowEffect DropShadow
		{
			get
			{
				return this._dropShadow;
			}
		}

		/// <summary>
		/// Gets the inner shadow effect (<c>null</c> if not applied).
		/// </summary>
		public InnerShadowEffect InnerShadow
		{
			get
			{
				return this._innerShadow;
			}
		}

		/// <summary>
		/// Gets the stroke effect (<c>null</c> if not applied).
		/// </summary>
		public StrokeEffect Stroke
		{
			get
			{
				return this._stroke;
			}
		}

		/// <summary>
		/// Gets the color overlay effect (<c>null</c> if not applied).
		/// </summary>
		public ColorOverlayEffect ColorOverlay
		{
			get
			{
				return this._colorOverlay;
			}
		}
	}
}
