/*
 * Adds text formatting to a 16-bit RGBA color and an 8-bit CMYKA color, and builds CMYKA colors
 * from fractional channel values. Each ToString joins the channel values into a bracketed
 * name=value list. FromPercentages checks that each fraction lies between 0 and 1, then scales it
 * to a byte.
 */
using System;
using System.Drawing;

namespace Dalrivex.GraphicsMill
{
    /// <summary>
    /// Represents an RGBA color with 16 bits per channel.
    /// </summary>
	public sealed partial class Rgb16Color : Color
	{
		public sealed override string ToString()
		{
			string s = "Rgb16Color [";
			s += "R=" + R.ToString() + ", ";
			s += "G=" + G.ToString() + ", ";
			s += "B=" + B.ToString() + ", ";
			s += "A=" + A.ToString();
			s += "]";
			// Keeps this instance reachable until every channel has been read into the string.
			GC.KeepAlive(this);
			return s;
		}
	}

    /// <summary>
    /// Represents a CMYKA color with 8 bits per channel.
    /// </summary>
	public sealed partial class CmykColor : Color
	{
		public sealed override string ToString()
		{
			string s = "CmykColor [";
			s += "C=" + C.ToString() + ", ";
			s += "M=" + M.ToString() + ", ";
			s += "Y=" + Y.ToString() + ", ";
			s += "K=" + K.ToString() + ", ";
			s += "A=" + A.ToString();
			s += "]";
			// Same as in Rgb16Color: keeps this instance reachable until all five channels are
			// read.
			GC.KeepAlive(this);
			return s;
		}

		public static CmykColor FromPercentages(float c, float m, float y, float k)
		{
			// Alpha defaults to 1.0, which becomes 255.
			return FromPercentages(c, m, y, k, 1.0f);
		}

		public static CmykColor FromPercentages(float c, float m, float y, float k, float a)
		{
			// Bounds are inclusive, so 0 and 1 both pass; the exception names the offending
			// parameter.
			if ((c < 0) || (c > 1.0f)) { throw new ArgumentOutOfRangeException("c"); }
			if ((m < 0) || (m > 1.0f)) { throw new ArgumentOutOfRangeException("m"); }
			if ((y < 0) || (y > 1.0f)) { throw new ArgumentOutOfRangeException("y"); }
			if ((k < 0) || (k > 1.0f)) { throw new ArgumentOutOfRangeException("k"); }
			if ((a < 0) || (a > 1.0f)) { throw new ArgumentOutOfRangeException("a"); }

			// Each fraction is scaled by 255 and the cast truncates it, so 0.5 gives 127.5, stored
			// as 127, while 1.0 gives 255.
			return new CmykColor((byte)(c * 255d), (byte)(m * 255d), (byte)(y * 255d), (byte)(k * 255d), (byte)(a * 255d));
		}
	}
}
