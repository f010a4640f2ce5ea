/*
 * Grayscale color with alpha that keeps both channels as 16-bit values, exposing them at full
 * precision through the 32-suffixed members and as 8-bit bytes taken from their high byte.
 * Implicit casts to and from int and long pack the channels through Color.FromAGrayScale32/64 and
 * ToInt32/ToInt64, while casts to CMYK, RGB and GDI+ colors convert through ConvertColorSpace,
 * each throwing ArgumentNullException for a null source. Channel index 0 is gray and 1 is alpha,
 * the same order ImportArray32 expects.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using Dalrivex.GraphicsMill.Codecs;

namespace Dalrivex.GraphicsMill
{
	/// <summary>
	/// Represents a color in the GrayScale color space.
	/// </summary>
	public class GrayScaleColor : Color
	{
		    
		/// <summary>
		/// Raw 16-bit channels, 0 to 0xFFFF; the parameterless constructor leaves both at zero.
		/// </summary>
		private protected ushort m_uintA;
		private protected ushort m_uintGray;

			
		/// <summary>
		/// Casts to CmykColor.
		/// </summary>
		public static implicit operator CmykColor(GrayScaleColor obj)
		{
			if (obj == null)
				throw new ArgumentNullException("obj");
		    
			return (CmykColor)((Color)obj).ConvertColorSpace(ColorSpace.Cmyk);
		}
		    
		/// <summary>
		/// Casts to RgbColor.
		/// </summary>
		public static implicit operator RgbColor(GrayScaleColor obj)
		{
			if (obj == null)
				throw new ArgumentNullException("obj");
		    
			return (RgbColor)((Color)obj).ConvertColorSpace(ColorSpace.Rgb);
		}
		    
		/// <summary>
		/// Casts to GrayScaleColor
		/// </summary>
		public static implicit operator GrayScaleColor(long value)
		{
			return (GrayScaleColor)Color.FromAGrayScale64(value);
		}
		
		/// <summary>
		/// Casts to long
		/// </summary>
		public static implicit operator long(GrayScaleColor obj)
		{
			if (obj == null)
				throw new ArgumentNullException("obj");
		    
			return ((Color)obj).ToInt64();
		}
		    
		/// <summary>
		/// Casts to GrayScaleColor
		/// </summary>
		public static implicit operator GrayScaleColor(int value)
		{
			return (GrayScaleColor)Color.FromAGrayScale32(value);
		}
		
		/// <summary>
		/// Casts to int
		/// </summary>
		public static implicit operator int(GrayScaleColor obj)
		{
			if (obj == null)
				throw new ArgumentNullException("obj");
		    
			return ((Color)obj).ToInt32();
		}

		/// <summary>
		/// Casts to GDI+ color
		/// </summary>
		public static implicit operator System.Drawing.Color(GrayScaleColor obj)
		{
			if (obj == null)
				throw new ArgumentNullException("obj");
		    
			System.Drawing.Color __retcopy = obj.ToGdiplusColor();
			return ((System.Drawing.Color)__retcopy);
		}

		/// <summary>
		/// Rejects either value outside 0..0xFFFF before narrowing, so the ushort casts cannot
		/// wrap.
		/// </summary>
		internal GrayScaleColor(int alpha, int gray) 
		{
			if (alpha < 0 || alpha > 0xffff)
				throw new ArgumentOutOfRangeException("alpha");
			if (gray < 0 || gray > 0xffff)
				throw new ArgumentOutOfRangeException("gray");
			
			m_uintA = (ushort)alpha;
			m_uintGray = (ushort)gray;
		}
		
		public GrayScaleColor()
		{
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool Equals(object obj) 
		{
			GrayScaleColor kObj = null;
			if (obj == null)
				return false;
			kObj = obj as GrayScaleColor;
			if (kObj == null)
				return false;
			
			// Compares the full 16-bit channels, so colors whose 8-bit A and Gray match can still
			// differ; the as cast also lets a subclass instance compare equal.
			bool __getValue = m_uintA == kObj.m_uintA && m_uintGray == kObj.m_uintGray;
			return (bool)(Convert.ToByte(__getValue) != 0);
		}
			
		public override System.Drawing.Color ToGdiplusColor()
		{
			Color kRgbColor = null;

			// Converts to RGB first and lets the converted color's own ToGdiplusColor build the
			// result.
			System.Drawing.Color __getValue = (System.Drawing.Color)((Color)((Color) (kRgbColor = ((Color)ConvertColorSpace(ColorSpace.Rgb))))).ToGdiplusColor();
			return (System.Drawing.Color)(__getValue);
		}
		
		public override int ToInt32() 
		{
			// Keeps only the high byte of each channel, alpha in bits 8-15 and gray in bits 0-7,
			// e.g. alpha 0xFFFF and gray 0x8080 give 0xFF00 + 0x80 = 0xFF80.
			int __getValue = (m_uintA >> 8 << 8) + (m_uintGray >> 8);
			return (int)(__getValue);
		}
			
		public override long ToInt64()
		{
			 // Full precision: alpha in bits 16-31 and gray in bits 0-15, so the same color gives
			 // 0xFFFF8080.
			 long __getValue = ((long)m_uintA << 16) + m_uintGray;
			return (long)(__getValue);
		}

		public override ColorSpace ColorSpace
		{
			get
			{
				// Combines the Gray and Alpha flags into one value.
				int __getValue = (int)(ColorSpace.Gray | ColorSpace.Alpha);
				return (ColorSpace)(__getValue);
			}
		}

		public override byte A
		{
			get
			{
				 byte __getValue = (byte)(m_uintA >> 8);
				return (byte)(__getValue);
			}
		}
		
		public override int A32
		{
			get
			{
				 int __getValue = m_uintA;
				return (int)(__getValue);
			}
		}
		
		public virtual byte Gray
		{
			get
			{
				 byte __getValue = (byte)(m_uintGray >> 8);
				return (byte)(__getValue);
			}
		}
		
		public virtual int Gray32
		{
			get
			{
				 int __getValue = m_uintGray;
				return (int)(__getValue);
			}
		}
		
		public override int ChannelCount
		{
			get
			{
				 int __getValue = 2;
				return (int)(__getValue);
			}
		}
		
		public override byte GetChannel(int index)
		{
			switch (index)
			{
				case 0:
					return Gray;
				case 1:
					return A;
			}
			throw new ArgumentOutOfRangeException("index");
		}

		public override int GetChannel32(int index)
		{
			switch (index)
			{
				case 0:
					return Gray32;
				case 1:
					return A32;
			}
			throw new ArgumentOutOfRangeException("index");
		}

		public override object Clone()
		{
			// Builds the copy from the raw 16-bit values, alpha first, so no precision is lost.
			GrayScaleColor __getValue = (GrayScaleColor)Color.FromAGrayScale32((int)m_uintA, (int)m_uintGray);
			return (object)(__getValue);
		}

		public override int GetHashCode()
		{
			 int __getValue = base.GetHashCode();
			return (int)(__getValue);
		}

		internal override void ImportArray32(int[] array)
		{
			if (array == null)
				throw new ArgumentNullException("array");
			
			if (((Array)array).Length != 2)
				throw new ArgumentException("Number of array items should be the same as channels count.");
			
			// Order is gray then alpha; values are narrowed to ushort without the constructor's
			// range check, so callers must keep them within 0..0xFFFF.
			m_uintGray = (ushort)array[0];
			m_uintA = (ushort)array[1];
		}

		internal override PixelFormat PixelFormat 
		{ 
			get
			{
				 // The same format is reported for every instance regardless of its channel
				 // values.
				 int __getValue = 303308818;
				return (PixelFormat)(__getValue);
			}
		}
	}
}
