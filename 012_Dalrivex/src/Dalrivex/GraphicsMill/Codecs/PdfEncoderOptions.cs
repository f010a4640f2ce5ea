/*
 * Holds PDF encoding settings (quality, compression and a printing flag), checks each value as it
 * is set, and turns them into a PdfFrame through ToFrame. Both constructors set the media format
 * field to 9 and assign values through the property setters, so an invalid argument throws during
 * construction.
 */
using System;
using System.Runtime.InteropServices;

namespace Dalrivex.GraphicsMill.Codecs
{
	public sealed class PdfEncoderOptions : EncoderOptions
	{
		/// <summary>
		/// Pairs JPEG compression with the given quality, so a quality of 150 throws
		/// ArgumentOutOfRangeException from the Quality setter.
		/// </summary>
		public PdfEncoderOptions(int quality)
		{
			this.Compression = Dalrivex.GraphicsMill.Codecs.CompressionType.Jpeg;
			this.Quality = quality;
			m_intMediaFormat = 9;
			this.IsPrintingEnabled = false;
		}
		
		public PdfEncoderOptions()
		{
			this.Compression = Dalrivex.GraphicsMill.Codecs.CompressionType.None;
			this.Quality = 75;
			m_intMediaFormat = 9;
			this.IsPrintingEnabled = false;
		}
		
		public int Quality
		{
			get
			{
				int getResult = m_intQuality;
				return getResult;
			}

			set
			{
				// Both bounds are inclusive: 0 and 100 pass, while -1 and 101 throw.
				if (value < 0 | value > 100)
				{
					throw new System.ArgumentOutOfRangeException("quality", "Quality should be in the range [0, 100].");
				}

				m_intQuality = value;
				return ;
			}
		}
		
		private int m_intQuality;
		
		public Dalrivex.GraphicsMill.Codecs.CompressionType Compression
		{
			get
			{
				Dalrivex.GraphicsMill.Codecs.CompressionType getResult = m_enCompressionType;
				return getResult;
			}

			set
			{
				Validator.ValidateEnum("compression", typeof(Dalrivex.GraphicsMill.Codecs.CompressionType), value);
				// The empty None and Jpeg labels fall through to the shared assignment, so only
				// None, Jpeg and Zip are stored, and any other value that gets past ValidateEnum
				// throws ArgumentException.
				switch (value)
				{
					case Dalrivex.GraphicsMill.Codecs.CompressionType.None:

					case Dalrivex.GraphicsMill.Codecs.CompressionType.Jpeg:

					case Dalrivex.GraphicsMill.Codecs.CompressionType.Zip:
						m_enCompressionType = value;
						return;
					default:
						throw new System.ArgumentException("The compression type you specified is not supported by pdf format.", "compression");
				}
			}
		}
		
		private Dalrivex.GraphicsMill.Codecs.CompressionType m_enCompressionType;

		public bool IsPrintingEnabled
		{
			// U1 marshals the flag as a single byte for native callers.
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				bool getResult = m_bIsPrintingEnabled;
				return getResult;
			}

			[param : MarshalAs(UnmanagedType.U1)]
			set
			{
				m_bIsPrintingEnabled = value;
				return ;
			}
		}
		
		private bool m_bIsPrintingEnabled;
		
		/// <summary>
		/// Each call builds a new PdfFrame from the current quality and compression, so later
		/// changes to these options do not reach frames already returned.
		/// </summary>
		public sealed override Dalrivex.GraphicsMill.Frame ToFrame()
		{
			Dalrivex.GraphicsMill.PdfFrame _result21 = default(Dalrivex.GraphicsMill.PdfFrame);
			_result21 = new Dalrivex.GraphicsMill.PdfFrame();
			_result21.Quality = m_intQuality;
			_result21.Compression = m_enCompressionType;
			Dalrivex.GraphicsMill.Frame toFrameResult = _result21;
			return toFrameResult;
		}
	}
}
