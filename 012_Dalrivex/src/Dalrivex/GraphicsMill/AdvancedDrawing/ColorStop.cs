/*
 * Holds the settings of one color stop as plain mutable data: a color, a position, an exponent and
 * an encode range. Each property reads or writes its field directly with no checks, so any float,
 * including negative or out-of-range values, is stored as given.
 */
namespace Dalrivex.GraphicsMill.AdvancedDrawing
{
	/// <include file='AdvancedDrawing.xdoc' path='class[@name="ColorStop"]/*'/>
	public class ColorStop
	{
		/// <include file='AdvancedDrawing.xdoc' path='class[@name="ColorStop"]/constructor/*'/>
		public ColorStop()
		{
			// A new stop is transparent at position 0, with exponent 1 and an encode range running
			// from 0 to 1.
			this.color = RgbColor.Transparent;
			this.encodeStart = 0;
			this.encodeEnd = 1f;
			this.exponent = 1f;
			this.position = 0;
		}

		private Color color;
		private float position;
		private float exponent;
		private float encodeStart;
		private float encodeEnd;

		/// <include file='AdvancedDrawing.xdoc' path='class[@name="ColorStop"]/property[@name="Color"]/*'/>
		public Color Color
		{
			// Unlike the pen's Color setter, this one has no null check, so a stop can hold null.
			get { return this.color; }
			set { this.color = value; }
		}

		/// <include file='AdvancedDrawing.xdoc' path='class[@name="ColorStop"]/property[@name="Position"]/*'/>
		public float Position
		{
			get { return this.position; }
			set { this.position = value; }
		}

		/// <include file='AdvancedDrawing.xdoc' path='class[@name="ColorStop"]/property[@name="Exponent"]/*'/>
		public float Exponent
		{
			get { return this.exponent; }
			set { this.exponent = value; }
		}

		/// <include file='AdvancedDrawing.xdoc' path='class[@name="ColorStop"]/property[@name="EncodeStart"]/*'/>
		public float EncodeStart
		{
			get { return this.encodeStart; }
			set { this.encodeStart = value; }
		}

		/// <include file='AdvancedDrawing.xdoc' path='class[@name="ColorStop"]/property[@name="EncodeEnd"]/*'/>
		public float EncodeEnd
		{
			get { return this.encodeEnd; }
			set { this.encodeEnd = value; }
		}
	}
}
