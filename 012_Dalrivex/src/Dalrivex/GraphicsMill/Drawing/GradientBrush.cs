/*
 * Shared state of gradient brushes: the color stop array, a background color, flags for extending
 * past the start and end, and a transform matrix. Setters store references directly. Changing the
 * assigned array or Matrix afterwards therefore changes this brush too.
 */
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;

namespace Dalrivex.GraphicsMill.AdvancedDrawing
{
	public abstract class GradientBrush : Brush
	{
		/// <summary>
		/// Null until assigned. Derived copy constructors clone this array, so it must be set
		/// before copying.
		/// </summary>
		private ColorStop[] _colorStops;

		private Color _backgroundColor;

		/// <summary>
		/// Both extend flags start false, since no constructor here sets them.
		/// </summary>
		private bool _startExtend;

		private bool _endExtend;

		/// <summary>
		/// System.Drawing.Drawing2D.Matrix is a reference type. Sharing one instance between
		/// brushes means a change to it affects both.
		/// </summary>
		private Matrix _transform;

		public ColorStop[] ColorStops
		{
			get
			{
				return _colorStops;
			}
			set
			{
				_colorStops = value;
			}
		}

		public Color BackgroundColor
		{
			get
			{
				return _backgroundColor;
			}
			set
			{
				_backgroundColor = value;
			}
		}

		public bool StartExtend
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return _startExtend;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				_startExtend = value;
			}
		}

		public bool EndExtend
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return _endExtend;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				_endExtend = value;
			}
		}

		public Matrix Transform
		{
			get
			{
				return _transform;
			}
			set
			{
				_transform = value;
			}
		}
	}
}
