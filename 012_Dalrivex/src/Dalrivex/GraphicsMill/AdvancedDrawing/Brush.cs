using System.Drawing;
using System.Drawing.Drawing2D;
using Dalrivex.GraphicsMill;

namespace Dalrivex.GraphicsMill.AdvancedDrawing
{
	/// <include file='AdvancedDrawing.xdoc' path='class[@name="Brush"]/*'/>
	public abstract class Brush
	{
		protected Brush()
		{

		}

		/// <summary>
		/// Each concrete brush builds its own native brush from the pointer it is given and returns
		/// the result.
		/// </summary>
		internal unsafe abstract std.ky* CreateIfwBrush(std.ky* p0);
	}
}
