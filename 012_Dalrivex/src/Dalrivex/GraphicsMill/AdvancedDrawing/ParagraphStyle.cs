/*
 * Stores paragraph layout settings: a first-line indent, space before and after, left and right
 * indents, an alignment and a text direction. Each property reads or writes its field directly
 * with no range checks, so negative indents or spacing are kept as given. GetHashCode walks every
 * field in declaration order, folding each into a running value through Hash.CombineHash.
 */
namespace Dalrivex.GraphicsMill.AdvancedDrawing
{
	/// <include file='AdvancedDrawing.xdoc' path='class[@name="ParagraphStyle"]/*'/>
	public class ParagraphStyle
	{
		/// <include file='AdvancedDrawing.xdoc' path='class[@name="ParagraphStyle"]/constructor/*'/>
		public ParagraphStyle()
		{
			// A new style has every indent and spacing value at 0, left alignment and
			// left-to-right direction.
			this.firstLineIndent = 0;
			this.spaceBefore = 0;
			this.spaceAfter = 0;
			this.leftIndent = 0;
			this.rightIndent = 0;

			this.alignment = TextAlignment.Left;
			this.direction = TextDirection.LTR;
		}

		/// <summary>
		/// The first two measures are float and the last three double, so SpaceAfter, LeftIndent
		/// and RightIndent keep double precision while FirstLineIndent and SpaceBefore do not.
		/// </summary>
		private float firstLineIndent;
		private float spaceBefore;
		private double spaceAfter;
		private double leftIndent;
		private double rightIndent;

		private TextAlignment alignment;
		private TextDirection direction;

		/// <include file='AdvancedDrawing.xdoc' path='class[@name="ParagraphStyle"]/property[@name="FirstLineIndent"]/*'/>
		public float FirstLineIndent
		{
			get
			{
				return this.firstLineIndent;
			}
			set
			{
				this.firstLineIndent = value;
			}
		}

		/// <include file='AdvancedDrawing.xdoc' path='class[@name="ParagraphStyle"]/property[@name="SpaceBefore"]/*'/>
		public float SpaceBefore
		{
			get
			{
				return this.spaceBefore;
			}
			set
			{
				this.spaceBefore = value;
			}
		}

		/// <include file='AdvancedDrawing.xdoc' path='class[@name="ParagraphStyle"]/property[@name="SpaceAfter"]/*'/>
		public double SpaceAfter
		{
			get
			{
				return this.spaceAfter;
			}
			set
			{
				this.spaceAfter = value;
			}
		}

		/// <include file='AdvancedDrawing.xdoc' path='class[@name="ParagraphStyle"]/property[@name="LeftIndent"]/*'/>
		public double LeftIndent
		{
			get
			{
				return this.leftIndent;
			}
			set
			{
				this.leftIndent = value;
			}
		}

		/// <include file='AdvancedDrawing.xdoc' path='class[@name="ParagraphStyle"]/property[@name="RightIndent"]/*'/>
		public double RightIndent
		{
			get
			{
				return this.rightIndent;
			}
			set
			{
				this.rightIndent = value;
			}
		}

		/// <include file='AdvancedDrawing.xdoc' path='class[@name="ParagraphStyle"]/property[@name="Alignment"]/*'/>
		public TextAlignment Alignment
		{
			get
			{
				return this.alignment;
			}
			set
			{
				this.alignment = value;
			}
		}

		/// <include file='AdvancedDrawing.xdoc' path='class[@name="ParagraphStyle"]/property[@name="Direction"]/*'/>
		public TextDirection Direction
		{
			get
			{
				return this.direction;
			}
			set
			{
				this.direction = value;
			}
		}

		/// <exclude/>
		public override int GetHashCode()
		{
			// Returns the object's base hash, since styles compare by reference, so the hash does
			// not change when a setting changes.
			int hc = base.GetHashCode();
			// Scratch holders: each float or double field is copied into one of these before its
			// cast to int.
			double dblValue = 0;
			float fltValue = 0;

			fltValue = this.firstLineIndent;
			// The int cast truncates toward zero, so an indent of 2.7 enters as 2 and -2.7 as -2;
			// settings that differ only in their fraction combine identically.
			hc = Hash.CombineHash(hc, (int)fltValue);

			fltValue = this.spaceBefore;
			hc = Hash.CombineHash(hc, (int)fltValue);

			dblValue = this.spaceAfter;
			hc = Hash.CombineHash(hc, (int)dblValue);

			dblValue = this.leftIndent;
			hc = Hash.CombineHash(hc, (int)dblValue);

			dblValue = this.rightIndent;
			hc = Hash.CombineHash(hc, (int)dblValue);

			TextAlignment alignmentValue = this.alignment;
			// Enum settings enter as their underlying integer values.
			hc = Hash.CombineHash(hc, (int)alignmentValue);

			TextDirection textDirection = this.direction;
			hc = Hash.CombineHash(hc, (int)textDirection);

			return base.GetHashCode();
		}
	}
}
