/*
 * Gradient brush defined by a start circle and an end circle, each with a center point and radius.
 * The copy constructor copies the stop array shallowly and clones the transform. The new brush
 * therefore has its own array and matrix but shares the ColorStop objects with its source. Points
 * and radii are value types and are copied directly.
 */
using System;
using System.Drawing;

namespace Dalrivex.GraphicsMill.AdvancedDrawing
{
	public sealed class RadialGradientBrush : GradientBrush
	{
		private PointF _startPoint;

		private float _startRadius;

		private PointF _endPoint;

		private float _endRadius;

		public PointF StartPoint
		{
			get
			{
				return _startPoint;
			}
			set
			{
				_startPoint = value;
			}
		}

		/// <summary>
		/// Radii are plain floats with no range check, so negative values are stored as given.
		/// </summary>
		public float StartRadius
		{
			get
			{
				return _startRadius;
			}
			set
			{
				_startRadius = value;
			}
		}

		public PointF EndPoint
		{
			get
			{
				return _endPoint;
			}
			set
			{
				_endPoint = value;
			}
		}

		public float EndRadius
		{
			get
			{
				return _endRadius;
			}
			set
			{
				_endRadius = value;
			}
		}

		public RadialGradientBrush(RadialGradientBrush brush)
		{
			if (brush == null)
			{
				throw new ArgumentNullException("brush");
			}
			// Array.Clone duplicates only the array, so individual ColorStop objects stay shared
			// with the source brush.
			ColorStops = (ColorStop[])brush.ColorStops.Clone();
			BackgroundColor = brush.BackgroundColor;
			_startPoint = brush._startPoint;
			_startRadius = brush._startRadius;
			_endPoint = brush._endPoint;
			_endRadius = brush._endRadius;
			// The cloned matrix lets each brush's transform change independently.
			Transform = brush.Transform.Clone();
			GC.KeepAlive(this);
		}

		public RadialGradientBrush()
		{
		}
	}
}
