/*
 * WebP writer options holding a float quality with no range check. The default is 90.
 */
namespace Dalrivex.GraphicsMill.Codecs
{
	public sealed class WebPSettings : WriterSettings
	{
		private float _quality;

		public float Quality
		{
			get
			{
				return _quality;
			}
			set
			{
				// Any float is accepted, including negatives and NaN.
				_quality = value;
			}
		}

		public WebPSettings(float quality) : base(FileFormat.WebP)
		{
			_quality = quality;
		}

		public WebPSettings() : base(FileFormat.WebP)
		{
			_quality = 90f;
		}
	}
}
