using System.Drawing;
using System.Drawing.Drawing2D;
using Dalrivex.GraphicsMill;

namespace Dalrivex.GraphicsMill.AdvancedDrawing
{
	/// <include file='AdvancedDrawing.xdoc' path='class[@name="Brush"]/*'/>
	public abstract partial class Brush
	{
		/// <summary>
		/// Each concrete brush builds its own native brush from the pointer it is given and returns
		/// the result.
		/// </summary>
		internal unsafe virtual std.NativeBrushHandle* CreateIfwBrush(std.NativeBrushHandle* p0)
		{
			// The engine block refers to this brush; the renderer reads it through ToGdiplusBrush.
			ImagingFramework.Blocks.Set(p0, this);
			return p0;
		}
	}
}
