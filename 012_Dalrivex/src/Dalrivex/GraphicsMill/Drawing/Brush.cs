/*
 * Abstract base whose subclasses supply CreateIfwBrush, which works on native layout pointers.
 */
namespace Dalrivex.GraphicsMill.Drawing
{
	public abstract partial class Brush
	{
		internal unsafe abstract NativeLayouts.lx* CreateIfwBrush(NativeLayouts.lx* p0);

		protected Brush()
		{
		}
	}
}
