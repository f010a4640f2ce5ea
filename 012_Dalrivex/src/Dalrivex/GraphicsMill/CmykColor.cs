using System;
using System.Drawing;

namespace Dalrivex.GraphicsMill
{
    /// <summary>
    /// Represents a CMYK color.
    /// </summary>
    public partial class CmykColor : Color
    {
        /// <summary>
        /// Converts <see cref="CmykColor"/> to the <see cref="GrayScaleColor"/>.
        /// </summary>
        /// <remarks>
        /// The "obj" argument should not be equal to a null reference. Note that attempting 
        /// to convert a null reference produces <see cref="ArgumentNullException"/>.
        /// </remarks>
		public static implicit operator GrayScaleColor(CmykColor obj)
		{
            if (obj == null)
                throw new ArgumentNullException("obj");

			return (GrayScaleColor)obj.ConvertColorSpace(ColorSpace.Grayscale);
		}

        /// <summary>
        /// Converts <see cref="CmykColor"/> to the <see cref="RgbColor"/>.
        /// </summary>
        /// <remarks>
        /// The "obj" argument should not be equal to a null reference. Note that attempting 
        /// to convert a null reference produces <see cref="ArgumentNullException"/>.
        /// </remarks>
		public static implicit operator RgbColor(CmykColor obj)
		{
            if (obj == null)
                throw new ArgumentNullException("obj");

			return (RgbColor)obj.ConvertColorSpace(ColorSpace.Rgb);
		}

        /// <summary>
        /// Converts <see cref="long"/> CMYK value to the <see cref="CmykColor"/> object.
        /// </summary>
		public static implicit operator CmykColor(long value)
		{
			return Color.FromCmyk64(value);
		}

        /// <summary>
        /// Converts <see cref="CmykColor"/> object to <see cref="long"/> CMYK value.
        /// </summary>
        /// <remarks>
        /// The "obj" argument should not be equal to a null reference. Note that attempting 
        /// to convert a null reference produces <see cref="ArgumentNullException"/>.
        /// </remarks>
		public static implicit operator long(CmykColor obj)
		{
            if (obj == null)
                throw new ArgumentNullException("obj");

			return obj.ToInt64();
		}

        /// <summary>
        /// Converts <see cref="int"/> CMYK value to the <see cref="CmykColor"/> object.
        /// </summary>
		public static implicit operator CmykColor(int value)
		{
			return Color.FromCmyk32(value);
		}
		
        /// <summary>
        /// Converts <see cref="CmykColor"/> object to <see cref="int"/> CMYK value.
        /// </summary>
        /// <remarks>
        /// The "obj" argument should not be equal to a null reference. Note that attempting 
        /// to convert a null reference produces <see cref="ArgumentNullException"/>.
        /// </remarks>
		public static implicit operator int(CmykColor obj)
		{
            if (obj == null)
                throw new ArgumentNullException("obj");

			return obj.ToInt32();
		}

        /// <summary>
        /// Converts <see cref="CmykColor"/> to the <see cref="System.Drawing.Color"/>.
        /// </summary>
        /// <remarks>
        /// The "obj" argument should not be equal to a null reference. Note that attempting 
        /// to convert a null reference produces <see cref="ArgumentNullException"/>.
        /// </remarks>
        public static implicit operator System.Drawing.Color(CmykColor obj)
        {
            if (obj == null)
                throw new ArgumentNullException("obj");

            return obj.ToGdiplusColor();
        }

		/// <summary>
		/// Each channel must lie in 0..65535 so the ushort casts below keep the exact value. An
		/// out-of-range channel throws with that channel's name, before any field is set.
		/// </summary>
		internal CmykColor(int alpha, int cyan, int magenta, int yellow, int black)
		{
            if (alpha < 0 || alpha > 65535)
                throw new ArgumentOutOfRangeException("alpha");
            if (cyan < 0 || cyan > 65535)
                throw new ArgumentOutOfRangeException("cyan");
            if (magenta < 0 || magenta > 65535)
				throw new ArgumentOutOfRangeException("magenta");
            if (yellow < 0 || yellow > 65535)
				throw new ArgumentOutOfRangeException("yellow");
            if (black < 0 || black > 65535)
				throw new ArgumentOutOfRangeException("black");

			m_uintA = (ushort)alpha;
			m_uintC = (ushort)cyan;
			m_uintM = (ushort)magenta;
			m_uintY = (ushort)yellow;
			m_uintK = (ushort)black;
		}

		public CmykColor()
		{
		}


		/// <summary>
		/// Checks the equality of the given object and the current ones.
		/// </summary>
		/// <returns>
		/// The result is true only if all channels of the argument equal those of the current object.
		/// </returns>
        /// <remarks>
        /// Note that if the "obj" equals to a null reference, the exception will be thrown.
        /// </remarks>
        public override bool Equals(object obj)
        {
            if (obj == null)
                throw new ArgumentNullException("obj");

            CmykColor other = obj as CmykColor;
            if ((object)other == null)
                return false;
            // Alpha is compared together with C, M, Y and K at full 16-bit precision. Two colors
            // that look alike at 8 bits but differ in the low byte are not equal.
            return m_uintA == other.m_uintA &&
                   m_uintC == other.m_uintC &&
                   m_uintM == other.m_uintM &&
                   m_uintY == other.m_uintY &&
                   m_uintK == other.m_uintK;
        }
		
		/// <summary>
		/// Returns the equivalent <see cref="System.Drawing.Color"/> object.
		/// </summary>
		public override System.Drawing.Color ToGdiplusColor()
		{
			// No direct CMYK-to-GDI+ path is used; the color always goes through the RGB
			// conversion first.
			return ConvertColorSpace(ColorSpace.Rgb).ToGdiplusColor();
        }

		/// <summary>
		/// Converts the current color to a 32-bit signed integer.
		/// </summary>
		/// <remarks>
		/// The alpha channel is ignored.
		/// </remarks>
		public override int ToInt32()
		{
			// Only the high byte of each 16-bit channel is kept, packed as C, M, Y, K from the top
			// byte down, and alpha is dropped. Example: C=0xFF00, M=0x8000, Y=0x0000, K=0x1234
			// gives 0xFF800012, which is negative as an int whenever C >= 0x8000.
			return ((m_uintC >> 8) << 24) + ((m_uintM >> 8) << 16) + ((m_uintY >> 8) << 8) + (m_uintK >> 8);
		}

		/// <summary>
		/// Converts the current color to a 64-bit signed integer.
		/// </summary>
		/// <remarks>
		/// The alpha channel is ignored.
		/// </remarks>
		public override long ToInt64()
		{
            // All 16 bits of each channel are kept, with C in bits 48..63 and K in the low word.
            // Example: C=0x1234, M=0x5678, Y=0x9ABC, K=0xDEF0 gives 0x123456789ABCDEF0. Alpha is
            // not stored, and C >= 0x8000 makes the result negative.
            return ((long)m_uintC << 48) + ((long)m_uintM << 32) + ((long)m_uintY << 16) + m_uintK;
		}

		public override ColorSpace ColorSpace
		{
			get
			{
				return ColorSpace.Cmyk;
			}
		}
		
		public override byte A
		{
			get
			{
				// The 8-bit view of a channel is its high byte, so 0xABCD reads as 0xAB and the
				// low byte is lost.
				return (byte)(m_uintA >> 8);
			}
		}

		public override int A32
		{
			get
			{
				return m_uintA;
			}
		}

		public byte C
		{
			get
			{
				return (byte)(m_uintC >> 8);
			}
		}

		public int C32
		{
			get
			{
				return m_uintC;
			}
		}

		public byte M
		{
			get
			{
				return (byte)(m_uintM >> 8);
			}
		}

		public int M32
		{
			get
			{
				return m_uintM;
			}
		}

		public byte Y
		{
			get
			{
				return (byte)(m_uintY >> 8);
			}
		}

		public int Y32
		{
			get
			{
				return m_uintY;
			}
		}
	
		public byte K
		{
			get
			{
				return (byte)(m_uintK >> 8);
			}
		}

		public int K32
		{
			get
			{
				return m_uintK;
			}
		}

		public override int ChannelCount
		{
			get
			{
                // The five channels are K, Y, M, C and alpha. GetChannel, GetChannel32 and
                // ImportArray32 all use this order.
                return 5;
			}
		}

		public override byte GetChannel(int index)
		{
			switch(index)
			{
				// Indices run in reverse of the type name: 0 is K and 4 is alpha. Keep this
				// switch, GetChannel32 and ImportArray32 in step.
				case 0:
					return K;
				case 1:
					return Y;
				case 2:
					return M;
				case 3:
					return C;
				case 4:
					return A;
				default:
					throw new ArgumentOutOfRangeException("index");
			}
		}

		public override int GetChannel32(int index)
		{
			switch(index)
			{
				case 0:
					return K32;
				case 1:
					return Y32;
				case 2:
					return M32;
				case 3:
					return C32;
				case 4:
					return A32;
				default:
					throw new ArgumentOutOfRangeException("index");
			}
		}

		public override object Clone()
		{
            // The 16-bit values are passed so the clone loses no precision.
            return Color.FromAcmyk32(m_uintA, m_uintC, m_uintM, m_uintY, m_uintK);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

        internal override void ImportArray32(int[] array)
        {
            if (array == null)
                throw new ArgumentNullException("array");
            // Exactly ChannelCount (5) items are required, in the K, Y, M, C, A order that
            // GetChannel32 returns.
            if (array.Length != ChannelCount)
                throw new ArgumentException("Number of array items should be the same as channels count.");

            // Items are expected to lie in 0..65535; the cast keeps only the low 16 bits of each.
            m_uintK = (ushort)array[0];
            m_uintY = (ushort)array[1];
            m_uintM = (ushort)array[2];
            m_uintC = (ushort)array[3];
            m_uintA = (ushort)array[4];
        }

        public override PixelFormat PixelFormat 
        { 
            get 
            { 
                return PixelFormat.Format80bppAcmyk; 
            } 
        }
    }
}
