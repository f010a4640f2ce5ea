/*
 * Represents a color as four 16-bit channels (alpha, red, green and blue) and converts it to and
 * from System.Drawing colors, packed 32-bit and 64-bit integers, and the grayscale and CMYK color
 * types. The named color properties reuse the System.Drawing palette by passing each value through
 * the implicit System.Drawing.Color conversion, which calls the base factory
 * Color.FromGdiplusColor. The 8-bit views (A, R, G, B, ToGdiplusColor and ToInt32) keep only the
 * high byte of each channel. The 32-suffixed accessors, ToInt64, Equals and Clone work with the
 * full 16-bit values. Channel indexes run blue, green, red, alpha, and GetChannel, GetChannel32
 * and ImportArray32 share that order.
 */
using System;
using System.Web;
using System.Data.SqlClient;
using System.Runtime.InteropServices;
using Dalrivex.GraphicsMill;
using System.Drawing.Design;
using System.Drawing;
namespace Dalrivex.GraphicsMill {
	public partial class RgbColor : Dalrivex.GraphicsMill.Color {
		#region Predefined colors
		/// <summary>
		/// Each named color property follows the same pattern: the System.Drawing.Color value is
		/// cast through the implicit operator defined further down, so how the 8-bit channels are
		/// widened is decided by Color.FromGdiplusColor. The getter runs that conversion on every
		/// access; nothing is cached in a field.
		/// </summary>
		public static RgbColor AliceBlue {
			get {
				return (RgbColor)System.Drawing.Color.AliceBlue;
			}
		}

		public static RgbColor AntiqueWhite {
			get {
				return (RgbColor)System.Drawing.Color.AntiqueWhite;
			}
		}

		public static RgbColor Aqua {
			get {
				return (RgbColor)System.Drawing.Color.Aqua;
			}
		}

		public static RgbColor Azure {
			get {
				return (RgbColor)System.Drawing.Color.Azure;
			}
		}

		public static RgbColor Beige {
			get {
				return (RgbColor)System.Drawing.Color.Beige;
			}
		}

		public static RgbColor Bisque {
			get {
				return (RgbColor)System.Drawing.Color.Bisque;
			}
		}

		public static RgbColor Black {
			get {
				return (RgbColor)System.Drawing.Color.Black;
			}
		}

		public static RgbColor BlanchedAlmond {
			get {
				return (RgbColor)System.Drawing.Color.BlanchedAlmond;
			}
		}

		public static RgbColor Blue {
			get {
				return (RgbColor)System.Drawing.Color.Blue;
			}
		}

		public static RgbColor BlueViolet {
			get {
				return (RgbColor)System.Drawing.Color.BlueViolet;
			}
		}

		public static RgbColor Brown {
			get {
				return (RgbColor)System.Drawing.Color.Brown;
			}
		}

		public static RgbColor BurlyWood {
			get {
				return (RgbColor)System.Drawing.Color.BurlyWood;
			}
		}

		public static RgbColor CadetBlue {
			get {
				return (RgbColor)System.Drawing.Color.CadetBlue;
			}
		}

		public static RgbColor Chartreuse {
			get {
				return (RgbColor)System.Drawing.Color.Chartreuse;
			}
		}

		public static RgbColor Chocolate {
			get {
				return (RgbColor)System.Drawing.Color.Chocolate;
			}
		}

		public static RgbColor Coral {
			get {
				return (RgbColor)System.Drawing.Color.Coral;
			}
		}

		public static RgbColor CornflowerBlue {
			get {
				return (RgbColor)System.Drawing.Color.CornflowerBlue;
			}
		}

		public static RgbColor Cornsilk {
			get {
				return (RgbColor)System.Drawing.Color.Cornsilk;
			}
		}

		public static RgbColor Crimson {
			get {
				return (RgbColor)System.Drawing.Color.Crimson;
			}
		}

		public static RgbColor Cyan {
			get {
				return (RgbColor)System.Drawing.Color.Cyan;
			}
		}

		public static RgbColor DarkBlue {
			get {
				return (RgbColor)System.Drawing.Color.DarkBlue;
			}
		}

		public static RgbColor DarkCyan {
			get {
				return (RgbColor)System.Drawing.Color.DarkCyan;
			}
		}

		public static RgbColor DarkGoldenrod {
			get {
				return (RgbColor)System.Drawing.Color.DarkGoldenrod;
			}
		}

		public static RgbColor DarkGray {
			get {
				return (RgbColor)System.Drawing.Color.DarkGray;
			}
		}

		public static RgbColor DarkGreen {
			get {
				return (RgbColor)System.Drawing.Color.DarkGreen;
			}
		}

		public static RgbColor DarkKhaki {
			get {
				return (RgbColor)System.Drawing.Color.DarkKhaki;
			}
		}

		public static RgbColor DarkMagenta {
			get {
				return (RgbColor)System.Drawing.Color.DarkMagenta;
			}
		}

		public static RgbColor DarkOliveGreen {
			get {
				return (RgbColor)System.Drawing.Color.DarkOliveGreen;
			}
		}

		public static RgbColor DarkOrange {
			get {
				return (RgbColor)System.Drawing.Color.DarkOrange;
			}
		}

		public static RgbColor DarkOrchid {
			get {
				return (RgbColor)System.Drawing.Color.DarkOrchid;
			}
		}

		public static RgbColor DarkRed {
			get {
				return (RgbColor)System.Drawing.Color.DarkRed;
			}
		}

		public static RgbColor DarkSalmon {
			get {
				return (RgbColor)System.Drawing.Color.DarkSalmon;
			}
		}

		public static RgbColor DarkSeaGreen {
			get {
				return (RgbColor)System.Drawing.Color.DarkSeaGreen;
			}
		}

		public static RgbColor DarkSlateBlue {
			get {
				return (RgbColor)System.Drawing.Color.DarkSlateBlue;
			}
		}

		public static RgbColor DarkSlateGray {
			get {
				return (RgbColor)System.Drawing.Color.DarkSlateGray;
			}
		}

		public static RgbColor DarkTurquoise {
			get {
				return (RgbColor)System.Drawing.Color.DarkTurquoise;
			}
		}

		public static RgbColor DarkViolet {
			get {
				return (RgbColor)System.Drawing.Color.DarkViolet;
			}
		}

		public static RgbColor DeepPink {
			get {
				return (RgbColor)System.Drawing.Color.DeepPink;
			}
		}

		public static RgbColor DeepSkyBlue {
			get {
				return (RgbColor)System.Drawing.Color.DeepSkyBlue;
			}
		}

		public static RgbColor DimGray {
			get {
				return (RgbColor)System.Drawing.Color.DimGray;
			}
		}

		public static RgbColor DodgerBlue {
			get {
				return (RgbColor)System.Drawing.Color.DodgerBlue;
			}
		}

		public static RgbColor Firebrick {
			get {
				return (RgbColor)System.Drawing.Color.Firebrick;
			}
		}

		public static RgbColor FloralWhite {
			get {
				return (RgbColor)System.Drawing.Color.FloralWhite;
			}
		}

		public static RgbColor ForestGreen {
			get {
				return (RgbColor)System.Drawing.Color.ForestGreen;
			}
		}

		public static RgbColor Fuchsia {
			get {
				return (RgbColor)System.Drawing.Color.Fuchsia;
			}
		}

		public static RgbColor Gainsboro {
			get {
				return (RgbColor)System.Drawing.Color.Gainsboro;
			}
		}

		public static RgbColor GhostWhite {
			get {
				return (RgbColor)System.Drawing.Color.GhostWhite;
			}
		}

		public static RgbColor Gold {
			get {
				return (RgbColor)System.Drawing.Color.Gold;
			}
		}

		public static RgbColor Goldenrod {
			get {
				return (RgbColor)System.Drawing.Color.Goldenrod;
			}
		}

		public static RgbColor Gray {
			get {
				return (RgbColor)System.Drawing.Color.Gray;
			}
		}

		public static RgbColor Green {
			get {
				return (RgbColor)System.Drawing.Color.Green;
			}
		}

		public static RgbColor GreenYellow {
			get {
				return (RgbColor)System.Drawing.Color.GreenYellow;
			}
		}

		public static RgbColor Honeydew {
			get {
				return (RgbColor)System.Drawing.Color.Honeydew;
			}
		}

		public static RgbColor HotPink {
			get {
				return (RgbColor)System.Drawing.Color.HotPink;
			}
		}

		public static RgbColor IndianRed {
			get {
				return (RgbColor)System.Drawing.Color.IndianRed;
			}
		}

		public static RgbColor Indigo {
			get {
				return (RgbColor)System.Drawing.Color.Indigo;
			}
		}

		public static RgbColor Khaki {
			get {
				return (RgbColor)System.Drawing.Color.Khaki;
			}
		}

		public static RgbColor Lavender {
			get {
				return (RgbColor)System.Drawing.Color.Lavender;
			}
		}

		public static RgbColor LavenderBlush {
			get {
				return (RgbColor)System.Drawing.Color.LavenderBlush;
			}
		}

		public static RgbColor LawnGreen {
			get {
				return (RgbColor)System.Drawing.Color.LawnGreen;
			}
		}

		public static RgbColor LemonChiffon {
			get {
				return (RgbColor)System.Drawing.Color.LemonChiffon;
			}
		}

		public static RgbColor LightBlue {
			get {
				return (RgbColor)System.Drawing.Color.LightBlue;
			}
		}

		public static RgbColor LightCoral {
			get {
				return (RgbColor)System.Drawing.Color.LightCoral;
			}
		}

		public static RgbColor LightCyan {
			get {
				return (RgbColor)System.Drawing.Color.LightCyan;
			}
		}

		public static RgbColor LightGoldenrodYellow {
			get {
				return (RgbColor)System.Drawing.Color.LightGoldenrodYellow;
			}
		}

		public static RgbColor LightGray {
			get {
				return (RgbColor)System.Drawing.Color.LightGray;
			}
		}

		public static RgbColor LightGreen {
			get {
				return (RgbColor)System.Drawing.Color.LightGreen;
			}
		}

		public static RgbColor LightPink {
			get {
				return (RgbColor)System.Drawing.Color.LightPink;
			}
		}

		public static RgbColor LightSalmon {
			get {
				return (RgbColor)System.Drawing.Color.LightSalmon;
			}
		}

		public static RgbColor LightSeaGreen {
			get {
				return (RgbColor)System.Drawing.Color.LightSeaGreen;
			}
		}

		public static RgbColor LightSkyBlue {
			get {
				return (RgbColor)System.Drawing.Color.LightSkyBlue;
			}
		}

		public static RgbColor LightSlateGray {
			get {
				return (RgbColor)System.Drawing.Color.LightSlateGray;
			}
		}

		public static RgbColor LightSteelBlue {
			get {
				return (RgbColor)System.Drawing.Color.LightSteelBlue;
			}
		}

		public static RgbColor LightYellow {
			get {
				return (RgbColor)System.Drawing.Color.LightYellow;
			}
		}

		public static RgbColor Lime {
			get {
				return (RgbColor)System.Drawing.Color.Lime;
			}
		}

		public static RgbColor LimeGreen {
			get {
				return (RgbColor)System.Drawing.Color.LimeGreen;
			}
		}

		public static RgbColor Linen {
			get {
				return (RgbColor)System.Drawing.Color.Linen;
			}
		}

		public static RgbColor Magenta {
			get {
				return (RgbColor)System.Drawing.Color.Magenta;
			}
		}

		public static RgbColor Maroon {
			get {
				return (RgbColor)System.Drawing.Color.Maroon;
			}
		}

		public static RgbColor MediumAquamarine {
			get {
				return (RgbColor)System.Drawing.Color.MediumAquamarine;
			}
		}

		public static RgbColor MediumBlue {
			get {
				return (RgbColor)System.Drawing.Color.MediumBlue;
			}
		}

		public static RgbColor MediumOrchid {
			get {
				return (RgbColor)System.Drawing.Color.MediumOrchid;
			}
		}

		public static RgbColor MediumPurple {
			get {
				return (RgbColor)System.Drawing.Color.MediumPurple;
			}
		}

		public static RgbColor MediumSeaGreen {
			get {
				return (RgbColor)System.Drawing.Color.MediumSeaGreen;
			}
		}

		public static RgbColor MediumSlateBlue {
			get {
				return (RgbColor)System.Drawing.Color.MediumSlateBlue;
			}
		}

		public static RgbColor MediumSpringGreen {
			get {
				return (RgbColor)System.Drawing.Color.MediumSpringGreen;
			}
		}

		public static RgbColor MediumTurquoise {
			get {
				return (RgbColor)System.Drawing.Color.MediumTurquoise;
			}
		}

		public static RgbColor MediumVioletRed {
			get {
				return (RgbColor)System.Drawing.Color.MediumVioletRed;
			}
		}

		public static RgbColor MidnightBlue {
			get {
				return (RgbColor)System.Drawing.Color.MidnightBlue;
			}
		}

		public static RgbColor MintCream {
			get {
				return (RgbColor)System.Drawing.Color.MintCream;
			}
		}

		public static RgbColor MistyRose {
			get {
				return (RgbColor)System.Drawing.Color.MistyRose;
			}
		}

		public static RgbColor Moccasin {
			get {
				return (RgbColor)System.Drawing.Color.Moccasin;
			}
		}

		public static RgbColor NavajoWhite {
			get {
				return (RgbColor)System.Drawing.Color.NavajoWhite;
			}
		}

		public static RgbColor Navy {
			get {
				return (RgbColor)System.Drawing.Color.Navy;
			}
		}

		public static RgbColor OldLace {
			get {
				return (RgbColor)System.Drawing.Color.OldLace;
			}
		}

		public static RgbColor Olive {
			get {
				return (RgbColor)System.Drawing.Color.Olive;
			}
		}

		public static RgbColor OliveDrab {
			get {
				return (RgbColor)System.Drawing.Color.OliveDrab;
			}
		}

		public static RgbColor Orange {
			get {
				return (RgbColor)System.Drawing.Color.Orange;
			}
		}

		public static RgbColor OrangeRed {
			get {
				return (RgbColor)System.Drawing.Color.OrangeRed;
			}
		}

		public static RgbColor Orchid {
			get {
				return (RgbColor)System.Drawing.Color.Orchid;
			}
		}

		public static RgbColor PaleGoldenrod {
			get {
				return (RgbColor)System.Drawing.Color.PaleGoldenrod;
			}
		}

		public static RgbColor PaleGreen {
			get {
				return (RgbColor)System.Drawing.Color.PaleGreen;
			}
		}

		public static RgbColor PaleTurquoise {
			get {
				return (RgbColor)System.Drawing.Color.PaleTurquoise;
			}
		}

		public static RgbColor PaleVioletRed {
			get {
				return (RgbColor)System.Drawing.Color.PaleVioletRed;
			}
		}

		public static RgbColor PapayaWhip {
			get {
				return (RgbColor)System.Drawing.Color.PapayaWhip;
			}
		}

		public static RgbColor PeachPuff {
			get {
				return (RgbColor)System.Drawing.Color.PeachPuff;
			}
		}

		public static RgbColor Peru {
			get {
				return (RgbColor)System.Drawing.Color.Peru;
			}
		}

		public static RgbColor Pink {
			get {
				return (RgbColor)System.Drawing.Color.Pink;
			}
		}

		public static RgbColor Plum {
			get {
				return (RgbColor)System.Drawing.Color.Plum;
			}
		}

		public static RgbColor PowderBlue {
			get {
				return (RgbColor)System.Drawing.Color.PowderBlue;
			}
		}

		public static RgbColor Purple {
			get {
				return (RgbColor)System.Drawing.Color.Purple;
			}
		}

		public static RgbColor Red {
			get {
				return (RgbColor)System.Drawing.Color.Red;
			}
		}

		public static RgbColor RosyBrown {
			get {
				return (RgbColor)System.Drawing.Color.RosyBrown;
			}
		}

		public static RgbColor RoyalBlue {
			get {
				return (RgbColor)System.Drawing.Color.RoyalBlue;
			}
		}

		public static RgbColor SaddleBrown {
			get {
				return (RgbColor)System.Drawing.Color.SaddleBrown;
			}
		}

		public static RgbColor Salmon {
			get {
				return (RgbColor)System.Drawing.Color.Salmon;
			}
		}

		public static RgbColor SandyBrown {
			get {
				return (RgbColor)System.Drawing.Color.SandyBrown;
			}
		}

		public static RgbColor SeaGreen {
			get {
				return (RgbColor)System.Drawing.Color.SeaGreen;
			}
		}

		public static RgbColor SeaShell {
			get {
				return (RgbColor)System.Drawing.Color.SeaShell;
			}
		}

		public static RgbColor Sienna {
			get {
				return (RgbColor)System.Drawing.Color.Sienna;
			}
		}

		public static RgbColor Silver {
			get {
				return (RgbColor)System.Drawing.Color.Silver;
			}
		}

		public static RgbColor SkyBlue {
			get {
				return (RgbColor)System.Drawing.Color.SkyBlue;
			}
		}

		public static RgbColor SlateBlue {
			get {
				return (RgbColor)System.Drawing.Color.SlateBlue;
			}
		}

		public static RgbColor SlateGray {
			get {
				return (RgbColor)System.Drawing.Color.SlateGray;
			}
		}

		public static RgbColor Snow {
			get {
				return (RgbColor)System.Drawing.Color.Snow;
			}
		}

		public static RgbColor SpringGreen {
			get {
				return (RgbColor)System.Drawing.Color.SpringGreen;
			}
		}

		public static RgbColor SteelBlue {
			get {
				return (RgbColor)System.Drawing.Color.SteelBlue;
			}
		}

		public static RgbColor Tan {
			get {
				return (RgbColor)System.Drawing.Color.Tan;
			}
		}

		public static RgbColor Teal {
			get {
				return (RgbColor)System.Drawing.Color.Teal;
			}
		}

		public static RgbColor Thistle {
			get {
				return (RgbColor)System.Drawing.Color.Thistle;
			}
		}

		public static RgbColor Tomato {
			get {
				return (RgbColor)System.Drawing.Color.Tomato;
			}
		}

		public static RgbColor Transparent {
			get {
				return (RgbColor)System.Drawing.Color.Transparent;
			}
		}

		public static RgbColor Turquoise {
			get {
				return (RgbColor)System.Drawing.Color.Turquoise;
			}
		}

		public static RgbColor Violet {
			get {
				return (RgbColor)System.Drawing.Color.Violet;
			}
		}

		public static RgbColor Wheat {
			get {
				return (RgbColor)System.Drawing.Color.Wheat;
			}
		}

		public static RgbColor White {
			get {
				return (RgbColor)System.Drawing.Color.White;
			}
		}

		public static RgbColor WhiteSmoke {
			get {
				return (RgbColor)System.Drawing.Color.WhiteSmoke;
			}
		}

		public static RgbColor Yellow {
			get {
				return (RgbColor)System.Drawing.Color.Yellow;
			}
		}

		public static RgbColor YellowGreen {
			get {
				return (RgbColor)System.Drawing.Color.YellowGreen;
			}
		}
		#endregion

        #region Conversion operators

		/// <summary>
		/// Conversion to grayscale delegates to ConvertColorSpace and casts the result. The null
		/// check runs first, so a null color fails with ArgumentNullException naming obj instead of
		/// a NullReferenceException from the method call. Because the operator is implicit, a plain
		/// assignment of a null RgbColor to a GrayScaleColor variable can throw.
		/// </summary>
		public static implicit operator GrayScaleColor (RgbColor obj) {
			if (obj == null)
				throw new ArgumentNullException("obj");
			return (GrayScaleColor)obj.ConvertColorSpace(ColorSpace.Grayscale);
		}
		
    
		/// <summary>
		/// Same path as the grayscale operator but targeting ColorSpace.Cmyk. The cast requires
		/// ConvertColorSpace to hand back a CmykColor for that space.
		/// </summary>
		public static implicit operator CmykColor (RgbColor obj) {
			if (obj == null)
				throw new ArgumentNullException("obj");
			return (CmykColor)obj.ConvertColorSpace(ColorSpace.Cmyk);
		}
		
    
        /// <summary>
        /// A long is read by Color.FromArgb64. A value produced by ToInt64 below stores alpha in
        /// bits 48 to 63, red in 32 to 47, green in 16 to 31 and blue in 0 to 15.
        /// </summary>
        public static implicit operator RgbColor (long value) {
			return Color.FromArgb64(value);
		}

        /// <summary>
        /// This keeps the full 16-bit precision of every channel; see ToInt64 for the bit layout.
        /// Even though the operator is implicit, a statement such as long v = color; throws
        /// ArgumentNullException when color is null.
        /// </summary>
        public static implicit operator long (RgbColor obj) {
			if (obj == null)
				throw new ArgumentNullException("obj");
			return obj.ToInt64();
        }

        /// <summary>
        /// An int is handed to Color.FromArgb32. ToInt32 produces the matching layout of one byte
        /// per channel, with alpha in the top byte.
        /// </summary>
        public static implicit operator RgbColor (int value) {
			return Color.FromArgb32(value);
		}

        /// <summary>
        /// Narrowing to int goes through ToInt32 and drops the low byte of every channel.
        /// Converting back through the int operator therefore cannot restore the original 16-bit
        /// values, e.g. red 0x12FF comes out of ToInt32 as 0x12.
        /// </summary>
        public static implicit operator int (RgbColor obj) {
			if (obj == null)
				throw new ArgumentNullException("obj");
			return obj.ToInt32();
        }

        /// <summary>
        /// Every named color property above relies on this operator. The widening from 8 to 16 bits
        /// per channel happens inside Color.FromGdiplusColor.
        /// </summary>
        public static implicit operator RgbColor (System.Drawing.Color obj) {
			return Color.FromGdiplusColor(obj);
        }

        /// <summary>
        /// Goes through ToGdiplusColor, so only the high byte of each channel reaches the
        /// System.Drawing value.
        /// </summary>
        public static implicit operator System.Drawing.Color (RgbColor obj) {
			if (obj == null)
				throw new ArgumentNullException("obj");
			return obj.ToGdiplusColor();
        }
        #endregion
        #region Constructors and initialization
		/// <summary>
		/// Each argument must lie in 0 to 65535, the range of a ushort, so the casts below never
		/// wrap. The checks run in alpha, red, green, blue order, so when several arguments are out
		/// of range the exception names the first of those. The constructor is internal; outside
		/// callers go through the conversion operators and the base factory methods.
		/// </summary>
		internal RgbColor(int alpha, int red, int green, int blue) {
            if (alpha < 0 || alpha > 65535)
                throw new ArgumentOutOfRangeException("alpha");
            if (red < 0 || red > 65535)
                throw new ArgumentOutOfRangeException("red");
            if (green < 0 || green > 65535)
                throw new ArgumentOutOfRangeException("green");
            if (blue < 0 || blue > 65535)
                throw new ArgumentOutOfRangeException("blue");

            // The checks above make these narrowing casts exact, e.g. red = 65535 stores 0xFFFF
            // and red = 256 stores 0x0100.
            m_uintA = (ushort)alpha;
            m_uintR = (ushort)red;
            m_uintG = (ushort)green;
            m_uintB = (ushort)blue;
		}

		/// <summary>
		/// Unlike the four-argument constructor, this one validates nothing and assigns no channel.
		/// </summary>
		public RgbColor() {
		}

        #endregion

        #region Methods

        /// <summary>
        /// Equality compares all four full 16-bit channels. Two colors whose 8-bit views (A, R, G,
        /// B, ToInt32) match can still be unequal, e.g. red 0x1200 against red 0x12FF. A grayscale
        /// or CMYK color that looks the same also compares unequal, because the type test fails.
        /// The MarshalAs U1 attribute marks the returned bool as a one-byte value when marshaled.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Equals(object obj) {
            // A null argument raises ArgumentNullException; it does not return false.
            if (obj == null)
                throw new ArgumentNullException("obj");
			// An object of another type is not equal.
            return obj is RgbColor color && ((m_uintA == color.m_uintA) && (m_uintR == color.m_uintR) && (m_uintG == color.m_uintG) && (m_uintB == color.m_uintB));
		}

        /// <summary>
        /// Each channel is shifted right by 8 to keep its high byte, which always fits the 0 to 255
        /// range FromArgb requires. For example, a channel of 0x80FF becomes 128 and 0xFFFF becomes
        /// 255.
        /// </summary>
        public override System.Drawing.Color ToGdiplusColor() {
			return System.Drawing.Color.FromArgb(m_uintA >> 8, m_uintR >> 8, m_uintG >> 8, m_uintB >> 8);
		}

		/// <summary>
		/// Packs the high byte of each channel as alpha, red, green, blue, from the top byte down.
		/// The shifted parts never overlap, so the additions act like a bitwise OR. Example:
		/// A=0xFFFF, R=0x1234, G=0x0000, B=0xABCD gives 0xFF1200AB. That value is negative as an
		/// int because an alpha byte of 128 or more sets the sign bit.
		/// </summary>
		public override Int32 ToInt32() {
			return ((m_uintA >> 8) << 24) + ((m_uintR >> 8) << 16) + ((m_uintG >> 8) << 8) + (m_uintB >> 8);
		}

		/// <summary>
		/// Packs the full 16-bit channels with alpha in the top 16 bits and blue in the bottom 16.
		/// Each channel is cast to long before its shift, so no bits are lost to 32-bit arithmetic.
		/// Example: A=0xFFFF, R=0x0001, G=0x0002, B=0x0003 gives 0xFFFF000100020003, and the long
		/// is negative whenever alpha is 0x8000 or more.
		/// </summary>
		public override Int64 ToInt64() {
			return ((long)m_uintA << 48) + ((long)m_uintR << 32) + ((long)m_uintG << 16) + ((long)m_uintB);
		}

        #endregion

        #region Properties

		/// <summary>
		/// Always Rgb for this type; it is the source space when the grayscale and CMYK operators
		/// call ConvertColorSpace.
		/// </summary>
		public override ColorSpace ColorSpace {
			get {
				return ColorSpace.Rgb;
			}
		}

        /// <summary>
        /// The 8-bit accessors return the high byte of the stored channel, e.g. 0x7F80 yields 127.
        /// The low byte is only visible through the 32-suffixed properties, GetChannel32 and
        /// ToInt64.
        /// </summary>
        public override byte A {
            get { 
				return (byte)(m_uintA >> 8);
			}
        }

		/// <summary>
		/// A32, R32, G32 and B32 return the stored 16-bit channel widened to int, so their range is
		/// 0 to 65535 rather than 0 to 255.
		/// </summary>
		public override int A32 {
			get {
				return (int)m_uintA;
			}
		}

		public byte R {
			get { 
				return (byte)(m_uintR >> 8);
			}
		}

		public Int32 R32 {
			get {
				return (int)m_uintR;
			}
		}

		public byte G {
			get { 
				return (byte)(m_uintG >> 8);
			}
		}

		public Int32 G32 {
			get {
				return (int)m_uintG;
			}
		}

		public byte B {
			get { 
				return (byte)(m_uintB >> 8);
			}
		}

		public Int32 B32 {
			get {
				return (int)m_uintB;
			}
		}

		/// <summary>
		/// Four channels, matching the indexes 0 to 3 accepted by GetChannel and GetChannel32 and
		/// the array length ImportArray32 demands.
		/// </summary>
		public override int ChannelCount {
			get {
				return 4;
			}
		}

		/// <summary>
		/// Index order is blue, green, red, alpha, so index 0 is B, not A. Any index outside 0 to
		/// 3, negatives included, throws ArgumentOutOfRangeException.
		/// </summary>
		public override byte GetChannel (int index) {
			switch(index){
				case 0: {
					return B;
				}
				case 1: {
					return G;
				}
				case 2: {
					return R;
				}
				case 3: {
					return A;
				}
				default: {
					throw new ArgumentOutOfRangeException("index");
				}
			}
		}

		/// <summary>
		/// Same index order as GetChannel but returns full 16-bit values. Collecting GetChannel32
		/// for indexes 0 to 3 into an array yields exactly the layout ImportArray32 reads back.
		/// </summary>
		public override int GetChannel32 (int index) {
			switch(index){
				case 0: {
					return B32;
				}
				case 1: {
					return G32;
				}
				case 2: {
					return R32;
				}
				case 3: {
					return A32;
				}
				default: {
					throw new ArgumentOutOfRangeException("index");
				}
			}
		}
        #endregion
        #region Implementation
		/// <summary>
		/// Clone passes the full 16-bit channels to the base factory FromArgb32 in alpha, red,
		/// green, blue order. That differs from the blue-first order used by GetChannel and
		/// ImportArray32.
		/// </summary>
		public override object Clone() {
			return FromArgb32((int)m_uintA, (int)m_uintR, (int)m_uintG, (int)m_uintB);
		}
        #endregion
        #region framework internal use
		public override int GetHashCode() {
			return base.GetHashCode();
		}

        /// <summary>
        /// Fills the channels from an array in blue, green, red, alpha order, matching
        /// GetChannel32, and the length must equal ChannelCount's 4. A null array raises
        /// ArgumentNullException before the length is checked.
        /// </summary>
        internal override void ImportArray32(int[] array) {
            if (array == null)
                throw new ArgumentNullException("array");
            if (array.Length != 4)
                throw new ArgumentException("Number of array items should be the same as channels count.");

            // Values are cast without a range check, so under default unchecked arithmetic 70000
            // stores 4464 and -1 stores 65535.
            m_uintB = (ushort)array[0];
            m_uintG = (ushort)array[1];
            m_uintR = (ushort)array[2];
            m_uintA = (ushort)array[3];
        }

        /// <summary>
        /// Format64bppArgb matches the storage: four channels of 16 bits each make 64 bits per
        /// pixel, the same width ToInt64 packs.
        /// </summary>
        public override PixelFormat PixelFormat {
            get {
                return PixelFormat.Format64bppArgb;
            }
        }
        #endregion
	}
}
