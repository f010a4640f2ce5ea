namespace Dalrivex.GraphicsMill 
{
	using System;
	using System.Drawing;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Represents an object that specifies a descriptive representation of a color.
	/// </summary>
	public partial class GrayScaleColor : Color
	{
		/// <overloads>
		/// Converts <see cref="GrayScaleColor"/> object to <see cref="CmykColor"/>.
		/// </overloads>
		/// <summary>
		/// Converts <see cref="GrayScaleColor"/> object to <see cref="CmykColor"/>.
		/// </summary>
		/// <param name="obj"><see cref="GrayScaleColor"/> object.</param>
		/// <returns><see cref="CmykColor"/> object.</returns>
		/// <remarks>The operator works the same way as <see cref="GrayScaleColor.ConvertColorSpace"/> method with <see cref="ColorSpace.Cmyk"/> destination color space.</remarks>
		/// <exception cref="ArgumentNullException"><paramref name="obj"/> is <b>null</b>.</exception>
		public static implicit operator CmykColor(GrayScaleColor obj) 
		{
			// Throws before conversion rather than returning null, so the implicit cast never
			// yields a null color.
			if (obj == null) 
				throw new ArgumentNullException("obj");

			return (CmykColor) obj.ConvertColorSpace(ColorSpace.Cmyk);
		}

		/// <overloads>
		/// Converts <see cref="GrayScaleColor"/> object to <see cref="RgbColor"/>.
		/// </overloads>
		/// <summary>
		/// Converts <see cref="GrayScaleColor"/> object to <see cref="RgbColor"/>.
		/// </summary>
		/// <param name="obj"><see cref="GrayScaleColor"/> object.</param>
		/// <returns><see cref="RgbColor"/> object.</returns>
		/// <remarks>The operator works the same way as <see cref="GrayScaleColor.ConvertColorSpace"/> method with <see cref="ColorSpace.Rgb"/> destination color space.</remarks>
		/// <exception cref="ArgumentNullException"><paramref name="obj"/> is <b>null</b>.</exception>
		public static implicit operator RgbColor(GrayScaleColor obj) 
		{
			if (obj == null) 
				throw new ArgumentNullException("obj");

			return (RgbColor) obj.ConvertColorSpace(ColorSpace.Rgb);
		}

		/// <overloads>
		/// Converts a 64-bit integer to a <see cref="GrayScaleColor"/> object.
		/// </overloads>
		/// <summary>
		/// Converts a 64-bit integer to a <see cref="GrayScaleColor"/> object.
		/// </summary>
		/// <param name="value">Integer to convert.</param>
		/// <returns><see cref="GrayScaleColor"/> object.</returns>
		public static implicit operator GrayScaleColor(long value) 
		{
			// Takes the 64-bit packed form with 16 bits per channel, the counterpart of ToInt64.
			return FromAGrayScale64(value);
		}

		/// <overloads>
		/// Converts <see cref="GrayScaleColor"/> object to a 64-bit integer.
		/// </overloads>
		/// <summary>
		/// Converts <see cref="GrayScaleColor"/> object to a 64-bit integer.
		/// </summary>
		/// <param name="obj"><see cref="GrayScaleColor"/> object to convert.</param>
		/// <returns>Converted integer.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="obj"/> is <b>null</b>.</exception>
		public static implicit operator long(GrayScaleColor obj) 
		{
			if (obj == null) 
				throw new ArgumentNullException("obj");

			return obj.ToInt64();
		}

		/// <overloads>
		/// Converts a 32-bit integer to a <see cref="GrayScaleColor"/> object.
		/// </overloads>
		/// <summary>
		/// Converts a 32-bit integer to a <see cref="GrayScaleColor"/> object.
		/// </summary>
		/// <param name="value">Integer to convert.</param>
		/// <returns><see cref="GrayScaleColor"/> object.</returns>
		public static implicit operator GrayScaleColor(int value) 
		{
			// Takes the 32-bit packed form with 8 bits per channel, the counterpart of ToInt32.
			return Color.FromAGrayScale32(value);
		}

		/// <overloads>
		/// Converts <see cref="GrayScaleColor"/> object to 32-bit integer.
		/// </overloads>
		/// <summary>
		/// Converts <see cref="GrayScaleColor"/> object to 32-bit.
		/// </summary>
		/// <param name="obj"><see cref="GrayScaleColor"/> object to convert.</param>
		/// <returns>Converted integer.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="obj"/> is <b>null</b>.</exception>
		public static implicit operator int(GrayScaleColor obj) 
		{
			if (obj == null) 
				throw new ArgumentNullException ("obj");

			return obj.ToInt32();
		}

		/// <overloads>
		/// Converts <see cref="GrayScaleColor"/> object to <see cref="Color"/> structure.
		/// </overloads>
		/// <summary>
		/// Converts <see cref="GrayScaleColor"/> object to <see cref="Color"/> structure.
		/// </summary>
		/// <param name="obj"><see cref="GrayScaleColor"/> object to convert..</param>
		/// <returns><see cref="Color"/> structure.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="obj"/> is <b>null</b>.</exception>
		public static implicit operator System.Drawing.Color(GrayScaleColor obj) 
		{
			if (obj == null) 
				throw new ArgumentNullException("obj");

			return obj.ToGdiplusColor();
		}

		internal GrayScaleColor(int alpha, int gray)
		{
			// Both channels are stored as ushort, so 0 to 65535 is the full valid range. Rejecting
			// values outside it prevents silent truncation by the casts below.
			if (alpha <0 || alpha > 65535)
				throw new ArgumentOutOfRangeException("alpha");

			if (gray <0 || gray > 65535)
				throw new ArgumentOutOfRangeException("gray");
			
			m_uintA = (ushort)alpha;
			m_uintGray = (ushort)gray;
		}
		/// <overloads>
		/// Creates a new <see cref="GrayScaleColor"/> instance.
		/// </overloads>
		/// <summary>
		/// Creates a new <see cref="GrayScaleColor"/> instance.
		/// </summary>
		public GrayScaleColor()
		{
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool Equals(object obj)
		{
			if (obj == null) 
				return false;

			// Objects that are not a GrayScaleColor never compare equal, so Equals returns false
			// for other types.
			GrayScaleColor color = obj as GrayScaleColor;
			if ((object) color == null)
				return false;

			// Compares both channels at their full 16-bit precision. Two colors that look the same
			// at 8 bits can still differ here.
			return (m_uintA == color.m_uintA && m_uintGray == color.m_uintGray);
		}
		/// <overloads>
		/// Converts the color to a <see cref="System.Drawing.Color"/> object.
		/// </overloads>
		/// <summary>
		/// Converts the color to a <see cref="System.Drawing.Color"/> object.
		/// </summary>
		/// <remarks>Conversion is performed by <see cref="GrayScaleColor.ConvertColorSpace"/> method with <see cref="ColorSpace.Rgb"/> destination color space.</remarks>
		/// <returns>Returns the <see cref="System.Drawing.Color"/> object.</returns>
		public override System.Drawing.Color ToGdiplusColor() 
		{
			// Conversion to GDI+ goes through RGB first, so it inherits whatever precision the RGB
			// color keeps.
			Color color = ConvertColorSpace(ColorSpace.Rgb);

			return color.ToGdiplusColor();
		}

		/// <overloads>
		/// Converts the color to 32-bit integer.
		/// </overloads>
		/// <summary>
		/// Converts the color to 32-bit integer.
		/// </summary>
		/// <returns>Integer.</returns>
		public override int ToInt32() 
		{
			// Keeps only the high byte of each 16-bit channel: alpha lands in bits 8-15 and gray
			// in bits 0-7. For example, alpha 0xFFFF and gray 0x8080 give 0xFF80. The low bytes
			// are lost, so a value converted this way does not carry full 16-bit precision.
			return ((m_uintA >> 8) << 8) + (m_uintGray >> 8);
		}

		/// <overloads>
		/// Converts the color to 64-bit integer.
		/// </overloads>
		/// <summary>
		/// Converts the color to 64-bit integer.
		/// </summary>
		/// <returns>Integer.</returns>
		public override long ToInt64() 
		{
			// Packs alpha into bits 16-31 and gray into bits 0-15 at full precision. For example,
			// alpha 0xFFFF and gray 0x1234 give 0xFFFF1234. The cast to long comes before the
			// shift so the shifted alpha cannot overflow an int.
			return ((long) m_uintA << 16) + m_uintGray;
		}

		/// <summary>
		/// Returns the color space.
		/// </summary>
		/// <returns><see cref="GraphicsMill.ColorSpace"/> enum value.</returns>
		public override ColorSpace ColorSpace 
		{
			get 
			{
				return Dalrivex.GraphicsMill.ColorSpace.Grayscale;
			}
		}

		/// <summary>Returns the alpha channel’s value in the range from 0 to 255.</summary>
		/// <value>Integer value.</value>
		public override byte A 
		{
			get 
			{
				// The high byte scales 0-65535 down to 0-255. For example, 0x8080 gives 0x80
				// (128).
				return (byte) (m_uintA >> 8);
			}
		}

		/// <summary>
		/// Returns the alpha channel's value in the range from 0 to 65535.
		/// </summary>
		/// <value>Integer value.</value>
		public override int A32 
		{
			get 
			{
				return m_uintA;
			}
		}

		/// <summary>
		/// Returns the gray channel's value in the range from 0 to 255.
		/// </summary>
		/// <value>Integer value.</value>
		public virtual byte Gray 
		{
			get 
			{
				return (byte) (m_uintGray >> 8);
			}
		}
		/// <summary>
		/// Returns the gray channel's value in the range from 0 to 65535.
		/// </summary>
		/// <value>Integer value.</value>
		public virtual int Gray32 
		{
			get 
			{
				return m_uintGray;
			}
		}

		/// <summary>
		/// Returns the number of channels.
		/// </summary>
		/// <value>Integer value.</value>
		public override int ChannelCount 
		{
			get 
			{
				return 2;
			}
		}

		/// <overloads>
		/// Returns a color component by its index.
		/// </overloads>
		/// <summary>
		/// Returns a color component by its index.
		/// </summary>
		/// <param name="index">Zero-based index.</param>
		/// <returns>Integer value.</returns>
		/// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/> is out of range.</exception>
		public override byte GetChannel(int index) 
		{
			// Channel 0 is gray and channel 1 is alpha. Callers that walk channels in order rely
			// on this ordering, and ImportArray32 uses the same one.
			switch (index) 
			{
				case 0:
					return Gray;
				case 1:
					return A;
				default:
					throw new ArgumentOutOfRangeException("index");
			}
		}

		/// <overloads>
		/// Returns a color component in its native range by its index.
		/// </overloads>
		/// <summary>
		/// Returns a color component in its native range by its index.
		/// </summary>
		/// <param name="index">Zero-based index.</param>
		/// <returns>Integer value.</returns>
		/// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/> is out of range.</exception>
		public override int GetChannel32(int index) 
		{
			switch (index) 
			{
				case 0:
					return Gray32;
				case 1:
					return A32;
				default:
					throw new ArgumentOutOfRangeException ("index");
			}
		}

		public override object Clone()
		{
			// Rebuilds the copy from both 16-bit channels, so the clone compares equal to the
			// original.
			return FromAGrayScale32(m_uintA, m_uintGray);
		}

		public override int GetHashCode()
		{
			// Uses the base hash rather than the channel values. Equal colors are therefore not
			// guaranteed to produce equal hashes.
			return base.GetHashCode ();
		}

		internal override void ImportArray32(int[] array) 
		{
			if (array == null) 
				throw new ArgumentNullException("array");

			// Two items are required, one per channel, matching ChannelCount.
			if (array.Length != 2) 
				throw new ArgumentException("Number of array items should be the same as channels count.");

			// The index order here (gray at 0, alpha at 1) must match GetChannel32 so that an
			// exported array imports back unchanged. The casts truncate to 16 bits without a range
			// check, so 65536 becomes 0.
			m_uintGray = (ushort) array[0];
			m_uintA = (ushort) array[1];
		}

		public override PixelFormat PixelFormat 
		{
			get 
			{
				// The pixel format with alpha and grayscale channels, matching this color's two
				// channels.
				return PixelFormat.Format16bppAgrayscale;
			}
		}
	}
}
