/*
 * Gradient brush running along a line between two points. A copy constructor duplicates another
 * brush: it copies the stop array shallowly and clones the transform, so the two brushes hold
 * separate arrays and matrices but share the same ColorStop objects.
 */
using System;
using System.Drawing;

namespace Dalrivex.GraphicsMill.AdvancedDrawing
{
	public sealed class LinearGradientBrush : GradientBrush
	{
		private PointF _startPoint;

		private PointF _endPoint;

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

		public LinearGradientBrush(LinearGradientBrush brush)
		{
			if (brush == null)
			{
				throw new ArgumentNullException("brush");
			}
			// Array.Clone copies only the array, so both brushes hold the same ColorStop
			// instances.
			ColorStops = (ColorStop[])brush.ColorStops.Clone();
			BackgroundColor = brush.BackgroundColor;
			_startPoint = brush._startPoint;
			_endPoint = brush._endPoint;
			// Matrix.Clone gives this brush its own matrix, so later changes to the source
			// transform do not carry over.
			Transform = brush.Transform.Clone();
			// KeepAlive keeps this instance reachable until the constructor has finished.
			GC.KeepAlive(this);
		}

		public LinearGradientBrush()
		{
		}
	}
}
