/*
 * Brush of one solid color whose public setter rejects null.
 */
using System;

namespace Dalrivex.GraphicsMill.Drawing
{
	public sealed class SolidBrush : Brush
	{
		/// <summary>
		/// The field is internal, so code in this assembly can write it directly and bypass the
		/// null check.
		/// </summary>
		internal Color _color;

		public Color Color
		{
			get
			{
				return _color;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("color");
				}
				_color = value;
			}
		}
	}
}
