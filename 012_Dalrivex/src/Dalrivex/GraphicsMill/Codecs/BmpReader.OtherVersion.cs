/*
 * Provides a BMP reader whose Clone returns a new default BmpReader and whose frame loading wraps
 * the requested index in a BmpFrame bound to this reader.
 */
using System;
using System.Security;
using Microsoft.VisualC;


namespace Dalrivex.GraphicsMill.Codecs
{
	public sealed class BmpReader : FormatReader
	{
		
		public sealed override Object Clone()
		{
			Object ret = new BmpReader();
			return ret;
		}

		protected internal sealed override IFrame OnFrameLoad(Int32 index)
		{
			IFrame ret = new BmpFrame(this, index);
			return ret;
		}
	}
}
