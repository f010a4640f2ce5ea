/*
 * Names the text encodings a PDF setting can pick: ISO 8859 parts, Windows code pages and KOI8-R.
 */
namespace Dalrivex.GraphicsMill.Codecs
{
	public enum PdfEncoding
	{
		/// <summary>
		/// Being first, this is value zero and the default.
		/// </summary>
		StandardEncoding,
		ISO8859_2,
		ISO8859_3,
		ISO8859_4,
		ISO8859_5,
		ISO8859_6,
		ISO8859_7,
		ISO8859_8,
		ISO8859_9,
		ISO8859_10,
		ISO8859_11,
		ISO8859_13,
		ISO8859_14,
		ISO8859_15,
		ISO8859_16,
		CP1250,
		CP1251,
		CP1252,
		CP1253,
		CP1254,
		CP1255,
		CP1256,
		CP1257,
		CP1258,
		KOI8_R
	}
}
