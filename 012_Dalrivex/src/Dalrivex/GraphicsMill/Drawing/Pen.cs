using System;

namespace Dalrivex.GraphicsMill.AdvancedDrawing
{
	/// <summary>
	/// Defines an object used to draw lines and curves.
	/// </summary>
	public sealed class Pen: IDisposable
	{
		/// <summary>
		/// Width has no range check in this class, so zero, negative and NaN widths are stored as
		/// given.
		/// </summary>
		private float _width;
		private Color _color;
		private Brush _brush;
		private LineJoin _lineJoin;
		private LineCap _lineCap;		
		private float _miterLimit;
		private float _dashOffset;
		private float[] _dashPattern;
		
		/// <summary>
		/// Initialize a new instance of <b>Pen</b> class. 
		/// </summary>
		/// <param name="color">
		/// A Color structure that indicates the color of this <b>Pen</b>.
		/// </param>
		/// <param name="width">
		/// A value indicating the width of this <b>Pen</b> expressed in unit of the Graphics object used for drawing.
		/// </param>
		public Pen(Color color, float width)
		{
			// Init runs first so its defaults are in place, and the arguments below then overwrite
			// them.
			Init();
			_width = width;
			Color = color;
		}

		/// <summary>
		/// Initialize a new instance of <b>Pen</b> class. 
		/// The width of the new Pen is 1.0 pixel.
		/// </summary>
		/// <param name="color">
		/// A Color structure that indicates the color of this <b>Pen</b>.
		/// </param>
		public Pen(Color color)
		{
			Init();
			Color = color;
			_width = 1;
		}

		/// <summary>
		/// Initializes a new <b>Pen</b> that is a copy of the specified <b>Pen</b> object.
		/// </summary>
		/// <param name="pen">
		/// A <b>Pen</b> object.
		/// </param>
		public Pen(Pen pen) 
		{
			if (pen == null)
				throw new ArgumentNullException("pen");

			 // The copy skips Init and sets every field from the source; the enum and range
			 // setters check the values again on the way in.
			 _width =  pen._width;
			 Color = pen._color.GetCopy();
			 LineJoin = pen._lineJoin;
			 LineCap = pen._lineCap;
			 MiterLimit = pen._miterLimit;
			 DashOffset = pen._dashOffset;

			 // A null source pattern leaves this copy's pattern null rather than the empty
			 // default.
			 if (pen._dashPattern != null)
			 {
				// Clone gives the copy its own float array, so editing one pen's dashes leaves the
				// other's alone.
				float[] dashPattern = (float[])pen._dashPattern.Clone();
				_dashPattern = dashPattern;
			 }

				Brush tmpBrush = pen._brush;

			 if (tmpBrush != null)
			 {
				 Brush brush = tmpBrush.GetCopy();
				_brush = brush;
			 }

			 System.GC.KeepAlive(this);
		}

		/// <summary>
		/// The pen owns its color and brush. Dispose releases whatever was assigned, so an instance
		/// also used elsewhere is disposed too. Afterwards Color reads null.
		/// </summary>
		private void ReleaseResources()
		{
			Color color;
			
			color = _color;

			// The object cast forces a reference check, so any == operator Color may define is
			// bypassed.
			if ((object)color != null)
			{
				((IDisposable)color).Dispose();
				_color = null;
			}

			Brush brush = _brush;

			if (brush != null)
			{
				// A brush that is not IDisposable is only dropped.
				IDisposable disposable = brush as IDisposable;

				if (disposable != null)
				{
					disposable.Dispose();
				}

				_brush = null;
			}

		}

		/// <summary>
		/// Gets or sets a value indicating the width of this <b>Pen</b> expressed in unit of the Graphics object used for drawing.
		/// </summary>
		/// <remarks>
		/// Because the value of this property is expressed in the page units of the Graphics object used for drawing, 
		/// the actual width of the line drawn by the Pen object can be different from the width value, if the Graphics object does not use pixels as its page unit. 
		/// For example, if the width of the Graphics object is specified as inches and the Width property of the Pen object is specified as 1, the width of a line drawn by the <b>Pen</b> object is one inch. 
		/// If the width of the Graphics object is specified as pixels and the width of the <b>Pen</b> object is specified as 1, the width of a line drawn by the Pen object is one pixel.
		/// </remarks>
		public float Width
		{
			get
			{
				return _width;
			}
			set
			{
				_width = value;
			}
		}


		/// <summary>
		/// Gets or sets the color of this <b>Pen</b>.
		/// </summary>
		public Color Color
		{
			get
			{
				return _color;
			}
			set
			{
				
				if (value == null)
					throw new ArgumentNullException("color");

				_color = value;
			}
		}
		/// <summary>
		/// Gets or sets the <b>Brush</b> that determines attributes of this <b>Pen</b>.
		/// </summary>
		public Brush Brush
		{
			get
			{
				return _brush;
			}
			set
			{
				_brush = value;
			}
		}
		/// <summary>
		/// Gets or sets line join for this <b>Pen</b>.
		/// </summary>
		/// <exception cref="ArgumentException">
		/// If <paramref name="LineJoin"/> does not define values specified in enumeration.
		/// </exception>
		public LineJoin LineJoin
		{
			get
			{
				return _lineJoin;
			}
			set
			{

				Validator.ValidateEnum("lineJoin", typeof(LineJoin), value);
				_lineJoin = value;
			}
		}
		/// <summary>
		/// Gets or sets line cap for this <b>Pen</b>.
		/// </summary>
		/// <exception cref="ArgumentException">
		/// <paramref name="LineCap"/> is not member of <b>LineCap</b> enumeration.
		/// </exception>
		public LineCap LineCap
		{
			get
			{
				return _lineCap;
			}
			set
			{
				Validator.ValidateEnum("lineCap", typeof(LineCap), value);
				_lineCap = value;
			}
		}
		/// <summary>
		/// Gets or sets the limit of the thickness of the join on a mitered corner.
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <paramref name="MiterLimit"/> is negative.
		/// </exception>
		/// <remarks>
		/// The miter length is the distance from the intersection of the line walls on the inside of the join to the intersection of the line walls outside of the join. 
		/// The miter length can be large when the angle between two lines is small. 
		/// If the lines form an angle whose measurement in degrees is theta, the ratio of miter length to line width is csc(theta/2). 
		/// The <b>MiterLimit</b> property specifies what ratio is acceptable and what ratio should be clipped; 
		/// any ratio greater than the limit is clipped. 
		/// The miter length, given the limit and the line width, is calculated as MiterLimit * Width. 
		/// In the degenerate case where the joining lines are parallel, the miter length is infinite and must be clipped.
		/// </remarks>
		public float MiterLimit
		{
			get
			{
				return _miterLimit;
			}
			set
			{
				// NaN passes this check, because every comparison with NaN is false; DashOffset
				// behaves the same way.
				if (value < 0)
					throw new ArgumentOutOfRangeException("miterLimit", ExceptionMessages.NEGATIVE_VALUE);

				_miterLimit = value;
			}
		}
		/// <summary>
		/// Gets or sets the offset for the pen's dash pattern.
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException">
		/// DashOffset is negative.
		/// </exception>
		public float DashOffset
		{
			get
			{
				return _dashOffset;
			}
			set
			{
				if (value < 0)
					throw new ArgumentOutOfRangeException("dashOffset", ExceptionMessages.NEGATIVE_VALUE);

				_dashOffset = value;
			}
		}
		/// <summary>
		/// Gets or sets an array of values that specifies a compound array.
		/// </summary>
		public float[] DashPattern
		{
			get
			{
				// The getter returns the stored array itself and the setter keeps the caller's
				// array, so later edits to either array change this pen's dashes. Null is
				// accepted.
				return _dashPattern;
			}
			set
			{
				_dashPattern = value;

			}
		}

		private void Init()
		{
			_width = 1;
			Color = RgbColor.Black;
			LineJoin = LineJoin.Miter;
			LineCap = LineCap.Button;

			MiterLimit = 10;
			DashOffset = 0;

			// An empty array rather than null, so a new pen's DashPattern is non-null until it is
			// set to null.
			float[] dashPattern = new float[]{};
			_dashPattern = dashPattern;
			
		}

		/// <summary>
		/// The disposable implementation.
		/// </summary>
		/// <param name="disposing">Disposing.</param>
		protected void Dispose(bool disposing)
		{
			// Only the explicit Dispose path releases resources; with false nothing happens.
			if (disposing)
			{
				ReleaseResources();
			}
		}


		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
			// Keeps the pen reachable until disposal has finished.
			System.GC.KeepAlive(this);
		}

		#endregion

	}
}
