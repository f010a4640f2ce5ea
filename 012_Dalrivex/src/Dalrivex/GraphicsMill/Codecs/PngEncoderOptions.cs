/*
 * Holds the PNG interlacing choice and turns it into a PngFrame through ToFrame. Both constructors
 * set the media format field to 3, and the parameterless one leaves interlacing off.
 */
using System.Runtime.InteropServices;

namespace Dalrivex.GraphicsMill.Codecs
{
	public sealed class PngEncoderOptions : EncoderOptions
	{
		public PngEncoderOptions([MarshalAs(UnmanagedType.U1)] bool interlaced)
		{
			this.Interlaced = interlaced;
			m_intMediaFormat = 3;
		}
		
		public PngEncoderOptions()
		{
			this.Interlaced = false;
			m_intMediaFormat = 3;
		}
		
		public bool Interlaced
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				bool getResult = m_bInterlaced;
				return getResult;
			}

			[param : MarshalAs(UnmanagedType.U1)]
			set
			{
				m_bInterlaced = value;
				return ;
			}
		}
		
		private bool m_bInterlaced;
		
		/// <summary>
		/// Builds a new PngFrame on each call from the current interlacing flag.
		/// </summary>
		public sealed override Dalrivex.GraphicsMill.Frame ToFrame()
		{
			Dalrivex.GraphicsMill.PngFrame _result11 = default(Dalrivex.GraphicsMill.PngFrame);
			_result11 = new Dalrivex.GraphicsMill.PngFrame();
			_result11.Interlaced = m_bInterlaced;
			Dalrivex.GraphicsMill.Frame toFrameResult = _result11;
			return toFrameResult;
		}
	}
}
