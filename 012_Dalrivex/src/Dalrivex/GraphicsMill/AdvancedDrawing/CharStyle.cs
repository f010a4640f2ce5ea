/*
 * Describes the character formatting of a run of text as a mutable set of values: PostScript font
 * name, size, spacing, faux bold and italic, superscript and subscript geometry, baseline shift,
 * OpenType features, digit type, decorations, caps and scaling. The main constructor gives every
 * field a default, and the parameterless one delegates to it with Arial at size 10. Each property
 * reads or writes its field without validation. The boolean properties carry one-byte marshaling
 * attributes, so they cross into native code as single bytes.
 */
namespace Dalrivex.GraphicsMill.AdvancedDrawing
{
	using System;
	using System.Collections.ObjectModel;
	using System.Runtime.InteropServices;

	public class CharStyle
	{
		private string postScriptName;
		private float size;
		private double tracking;
		private double leading;
		private bool fauxBold;
		private bool fauxItalic;
		private double wordSpacingScale;
		private bool superscript;
		private double superscriptPosition;
		private double superscriptSize;
		private bool subscript;
		private double subscriptPosition;
		private double subscriptSize;
		private double baselineShift;
		private Collection<OpenTypeFeature> openTypeFeatures;
		private DigitType digitType;
		private bool underline;
		private bool strikeThrough;
		private bool allCaps;
		private bool smallCaps;
		private double horizontalScale;
		private double verticalScale;

	
		/// <summary>
		/// Only the font name is checked: a null name throws ArgumentNullException. Size is stored
		/// as given, including zero or negative values.
		/// </summary>
		public CharStyle(string postScriptName, float size)
		{
			if (postScriptName == null)
			{
				throw new ArgumentNullException("postScriptName");
			}

			this.postScriptName = postScriptName;
			this.size = size;
			this.tracking = 0;
			this.leading = 0;
			this.fauxBold = false;
			this.fauxItalic = false;
			this.wordSpacingScale = 1.0;
			this.superscript = false;
			// The position and size defaults are float literals stored in double fields. They
			// widen to about 0.333000004 and 0.583000004, not exactly 0.333 and 0.583.
			this.superscriptPosition = 0.333f;
			this.superscriptSize = 0.583f;
			this.subscript = false;
			this.subscriptPosition = 0.333f;
			this.subscriptSize = 0.583f;
			this.baselineShift = 0.0;
			// Every style starts with its own empty feature list, so adding features to one new
			// style does not affect another.
			this.openTypeFeatures = new Collection<OpenTypeFeature>();
			this.digitType = DigitType.Arabic;
			this.underline = false;
			this.strikeThrough = false;
			this.allCaps = false;
			this.smallCaps = false;
			this.horizontalScale = 1.0;
			this.verticalScale = 1.0;
		}

		/// <summary>
		/// Delegates to the main constructor, so a default style uses the font name Arial at size
		/// 10, with every other setting at its default.
		/// </summary>
		public CharStyle()
			: this("Arial", 10f)
		{
		}

		public string PostScriptName
		{
			get { return postScriptName; }
			// The setter does not repeat the constructor's null check. A null assigned here makes
			// GetHashCode throw NullReferenceException when it hashes the name.
			set { postScriptName = value; }
		}

		public float Size
		{
			get
			{
				return size;
			}
			set
			{
				size = value;
			}
		}

		public double Tracking
		{
			get
			{
				return tracking;
			}
			set
			{
				tracking = value;
			}
		}

		public double Leading
		{
			get
			{
				return leading;
			}
			set
			{
				leading = value;
			}
		}

		public bool FauxBold
		{
			// The U1 attributes marshal this bool as a single byte, 0 or 1, in both directions
			// through interop, instead of the default four-byte BOOL.
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return fauxBold;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				fauxBold = value;
			}
		}

		public bool FauxItalic
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return fauxItalic;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				fauxItalic = value;
			}
		}

		public double WordSpacingScale
		{
			get
			{
				return wordSpacingScale;
			}
			set
			{
				wordSpacingScale = value;
			}
		}

		public bool Superscript
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return superscript;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				superscript = value;
			}
		}

		public double SuperscriptPosition
		{
			get
			{
				return superscriptPosition;
			}
			set
			{
				superscriptPosition = value;
			}
		}

		public double SuperscriptSize
		{
			get
			{
				return superscriptSize;
			}
			set
			{
				superscriptSize = value;
			}
		}

		public bool Subscript
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return subscript;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				subscript = value;
			}
		}

		public double SubscriptPosition
		{
			get
			{
				return subscriptPosition;
			}
			set
			{
				subscriptPosition = value;
			}
		}

		public double SubscriptSize
		{
			get
			{
				return subscriptSize;
			}
			set
			{
				subscriptSize = value;
			}
		}

		public double BaselineShift
		{
			get
			{
				return baselineShift;
			}
			set
			{
				baselineShift = value;
			}
		}

		public Collection<OpenTypeFeature> OpenTypeFeatures
		{
			get
			{
				return openTypeFeatures;
			}
			set
			{
				// The setter stores the caller's collection reference itself. Later edits the
				// caller makes to that collection are therefore seen by this style. A null value
				// makes the feature loop in GetHashCode throw.
				openTypeFeatures = value;
			}
		}

		public DigitType DigitType
		{
			get
			{
				return digitType;
			}
			set
			{
				digitType = value;
			}
		}

		public bool Underline
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return underline;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				underline = value;
			}
		}

		public bool StrikeThrough
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return strikeThrough;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				strikeThrough = value;
			}
		}

		public bool AllCaps
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return allCaps;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				allCaps = value;
			}
		}

		public bool SmallCaps
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return smallCaps;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				smallCaps = value;
			}
		}

		public double HorizontalScale
		{
			get
			{
				return horizontalScale;
			}
			set
			{
				horizontalScale = value;
			}
		}

		public double VerticalScale
		{
			get
			{
				return verticalScale;
			}
			set
			{
				verticalScale = value;
			}
		}

		/// <summary>
		/// Returns the object-identity hash, since styles compare by reference, so the hash does not
		/// change when a setting changes.
		/// </summary>
		public override int GetHashCode()
		{
			int result = base.GetHashCode();
			result = Hash.CombineHash(result, postScriptName.GetHashCode());
			result = Hash.CombineHash(result, size.GetHashCode());
			result = Hash.CombineHash(result, tracking.GetHashCode());
			result = Hash.CombineHash(result, leading.GetHashCode());
			result = Hash.CombineHash(result, fauxBold.GetHashCode());
			result = Hash.CombineHash(result, fauxItalic.GetHashCode());
			result = Hash.CombineHash(result, wordSpacingScale.GetHashCode());
			result = Hash.CombineHash(result, superscript.GetHashCode());
			result = Hash.CombineHash(result, superscriptPosition.GetHashCode());
			result = Hash.CombineHash(result, superscriptSize.GetHashCode());
			result = Hash.CombineHash(result, subscript.GetHashCode());
			result = Hash.CombineHash(result, subscriptPosition.GetHashCode());
			result = Hash.CombineHash(result, subscriptSize.GetHashCode());
			result = Hash.CombineHash(result, baselineShift.GetHashCode());
			result = Hash.CombineHash(result, digitType.GetHashCode());
			result = Hash.CombineHash(result, underline.GetHashCode());
			result = Hash.CombineHash(result, strikeThrough.GetHashCode());
			result = Hash.CombineHash(result, allCaps.GetHashCode());
			result = Hash.CombineHash(result, smallCaps.GetHashCode());
			result = Hash.CombineHash(result, horizontalScale.GetHashCode());
			result = Hash.CombineHash(result, verticalScale.GetHashCode());
			foreach (OpenTypeFeature openTypeFeature in openTypeFeatures)
			{
				result = Hash.CombineHash(result, (int)openTypeFeature.Tag * openTypeFeature.Value);
			}

			// Keeps this instance reachable until every field has been read for the hash.
			GC.KeepAlive(this);
			return base.GetHashCode();
		}
	}
}
