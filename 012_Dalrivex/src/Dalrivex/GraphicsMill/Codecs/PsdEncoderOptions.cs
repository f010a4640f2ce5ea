/*
 * Psd encoder options with media format code 8 and Exif and Iptc slots that start null; ToFrame
 * creates a PsdFrame.
 */
namespace Dalrivex.GraphicsMill.Codecs
{
	public sealed class PsdEncoderOptions : EncoderOptions
	{
		public PsdEncoderOptions()
		{
			// Exif and Iptc store into the inherited m_pExif and m_pIptc fields.
			this.Exif = null;
			this.Iptc = null;
			this.m_intMediaFormat = 8L;
		}

		public ExifDictionary Exif
		{
			get {return this.m_pExif;}
			set {this.m_pExif = value;}
		}

		public IptcDictionary Iptc
		{
			get {return this.m_pIptc;}
			set {this.m_pIptc = value;}
		}

		public sealed override Frame ToFrame()
		{
			return new PsdFrame();
		}
	}
}
