/*
 * Solid fill brush whose one setting, a color, is kept in an internal field that the public setter
 * guards against null.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using Dalrivex.GraphicsMill;

namespace Dalrivex.GraphicsMill.AdvancedDrawing
{
	/// <include file='AdvancedDrawing.xdoc' path='class[@name="SolidBrush"]/*'/>
	public sealed partial class SolidBrush : Brush
	{
		internal Color _color;

		/// <include file='AdvancedDrawing.xdoc' path='class[@name="SolidBrush"]/property[@name="Color"]/*'/>
		public Color Color
		{
			get
			{
				return this._color;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("color");
				}

				this._color = value;
			}
		}
	}
}
