/*
 * Describes how a line is stroked: width, color, optional brush, join and cap styles, miter limit,
 * and a dash pattern with its offset. The color constructors start from Init's defaults and then
 * apply their arguments. The copy constructor instead sets every field from another pen, taking
 * color and brush through GetCopy and cloning the dash array. On disposal the pen disposes
 * whatever color and brush it holds, then Color and Brush read null.
 */
using System;

namespace Dalrivex.GraphicsMill.AdvancedDrawing
{
	/// <include file='AdvancedDrawing.xdoc' path='class[@name="Pen"]/*'/>
	public sealed class Pen : IDisposable
	{
		private float _width;
		private Color _color;
		private Brush _brush;
		private LineJoin _lineJoin;
		private LineCap _lineCap;
		private float _miterLimit;
		private float _dashOffset;
		private float[] _dashPattern;

		/// <include file='AdvancedDrawing.xdoc' path='class[@name="Pen"]/constructor[@name="Color, Int32"]/*'/>
		public Pen(Color color, float width)
		{
			// Init runs first so that the color given here replaces the black default instead of
			// being overwritten by it.
			this.Init();

			this._width = width;
			this.Color = color;
		}

		/// <include file='AdvancedDrawing.xdoc' path='class[@name="Pen"]/constructor[@name="Color"]/*'/>
		public Pen(Color color)
		{
			this.Init();

			this.Color = color;
			this._width = 1F;
		}

		/// <include file='AdvancedDrawing.xdoc' path='class[@name="Pen"]/constructor[@name="Pen"]/*'/>
		public Pen(Pen pen)
		{
			if (pen == null)
			{
				throw new ArgumentNullException("pen");
			}

			this._width = pen._width;
			this.Color = pen._color.GetCopy();

			this.LineJoin = pen._lineJoin;
			this.LineCap = pen._lineCap;
			this.MiterLimit = pen._miterLimit;
			this.DashOffset = pen._dashOffset;

			// Cloning means later edits to either pen's dash array leave the other's alone; a null
			// pattern on the source stays null here.
			float[] t = pen._dashPattern; 
			if (t != null)
			{
				this._dashPattern = (float[])t.Clone();
			}

			Brush sourceBrush = pen._brush; 
			if (sourceBrush != null)
			{
								
				Brush t1 = sourceBrush;
				{
					this._brush = t1.GetCopy();
				}
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// The brush is disposed only when its runtime type implements IDisposable, but the field
		/// is cleared either way. Nulling both fields makes a second call do nothing.
		/// </summary>
		private void InternalDispose()
		{
			Color tempColor = this._color;

			if (tempColor != null)
			{
				tempColor.Dispose();
				this._color = null;
			}

			Brush tempBrush = this._brush;

			if (tempBrush != null)
			{
				IDisposable disposableBrush = tempBrush as IDisposable;

				if (disposableBrush != null)
				{
					disposableBrush.Dispose();
				}
				this._brush = null;
			}
		}

		/// <include file='AdvancedDrawing.xdoc' path='class[@name="Pen"]/property[@name="Width"]/*'/>
		public float Width
		{
			get
			{
				return this._width;
			}
			set
			{
				this._width = value;
			}
		}

		/// <include file='AdvancedDrawing.xdoc' path='class[@name="Pen"]/property[@name="Color"]/*'/>
		public Color Color
		{
			get
			{
				return this._color;
			}
			set
			{
				// Null is refused here, yet the field becomes null after Dispose, so the getter
				// can still return null.
				if (value == null)
				{
					throw new ArgumentNullException("color");
				}

				this._color = value;
			}
		}

		/// <include file='AdvancedDrawing.xdoc' path='class[@name="Pen"]/property[@name="Brush"]/*'/>
		public Brush Brush
		{
			get
			{
				return this._brush;
			}
			set
			{
				// No null check: the pen keeps the caller's brush and will dispose it along with
				// the pen.
				this._brush = value;
			}
		}

		/// <include file='AdvancedDrawing.xdoc' path='class[@name="Pen"]/property[@name="LineJoin"]/*'/>
		public LineJoin LineJoin
		{
			get
			{
				return this._lineJoin;
			}
			set
			{
				Validator.ValidateEnum("lineJoin", typeof(LineJoin), (Enum)value);

				this._lineJoin = value;
			}
		}

		/// <include file='AdvancedDrawing.xdoc' path='class[@name="Pen"]/property[@name="LineCap"]/*'/>
		public LineCap LineCap
		{
			get
			{
				return this._lineCap;
			}
			set
			{
				Validator.ValidateEnum("lineCap", typeof(LineCap), (Enum)value);

				this._lineCap = value;
			}
		}

		/// <include file='AdvancedDrawing.xdoc' path='class[@name="Pen"]/property[@name="MiterLimit"]/*'/>
		public float MiterLimit
		{
			get
			{
				return this._miterLimit;
			}
			set
			{
				// Zero is allowed; only negative values throw.
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException("miterLimit", ExceptionMessages.NEGATIVE_VALUE);
				}

				this._miterLimit = value;
			}
		}

		/// <include file='AdvancedDrawing.xdoc' path='class[@name="Pen"]/property[@name="DashOffset"]/*'/>
		public float DashOffset
		{
			get
			{
				return this._dashOffset;
			}
			set
			{
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException("dashOffset", ExceptionMessages.NEGATIVE_VALUE);
				}

				this._dashOffset = value;
			}
		}

		/// <include file='AdvancedDrawing.xdoc' path='class[@name="Pen"]/property[@name="DashPattern"]/*'/>
		public float[] DashPattern
		{
			get
			{
				return this._dashPattern;
			}
			set
			{
				// Stored as given, null included, whereas Init's default is an empty array.
				this._dashPattern = value;
			}
		}

		/// <summary>
		/// Defaults for the color constructors: width 1, black, miter joins, Button caps, miter
		/// limit 10, offset 0 and no dashes. Going through the property setters runs their
		/// validation on these values too.
		/// </summary>
		private void Init()
		{
			this._width = 1F;
			this.Color = RgbColor.Black;

			this.LineJoin = LineJoin.Miter;
			this.LineCap = LineCap.Button;
			this.MiterLimit = 10F;
			this.DashOffset = 0F;
			
            float[] t = new float[0];
			this._dashPattern = t;					
		}

		/// <include file='AdvancedDrawing.xdoc' path='class[@name="Pen"]/method[@name="Dispose"]/*'/>
		protected void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]bool disposing)
		{
			// Only a true flag releases the color and brush; false does nothing.
			if (disposing)
			{
				this.InternalDispose();
			}
		}

		/// <include file='AdvancedDrawing.xdoc' path='class[@name="Pen"]/method[@name="Dispose"]/*'/>
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
			GC.KeepAlive(this);
		}
	}
}
