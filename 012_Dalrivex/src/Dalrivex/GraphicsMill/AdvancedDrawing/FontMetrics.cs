/*
 * Holds five font measurements as read-only floats, set once by an internal constructor so only
 * this assembly creates instances.
 */
namespace Dalrivex.GraphicsMill.AdvancedDrawing
{
	public class FontMetrics
	{
		private float _height;
		private float _ascender;
		private float _descender;
		private float _underlinePosition;
		private float _underlineThickness;

		/// <summary>
		/// Stores each argument unchanged, with no range or sign check, so values keep the caller's
		/// units and sign.
		/// </summary>
		internal FontMetrics (float height, float ascender, float descender,
			float underlinePosition, float underlineThickness)
		{
			_height = height;
			_ascender = ascender;
			_descender = descender;
			_underlinePosition = underlinePosition;
			_underlineThickness = underlineThickness;
		}


		public float Height { get { return _height; } }


		public float Ascender { get { return _ascender; } }


		public float Descender { get { return _descender; } }


		public float UnderlinePosition { get { return _underlinePosition; } }


		public float UnderlineThickness { get { return _underlineThickness; } }
	}
}
