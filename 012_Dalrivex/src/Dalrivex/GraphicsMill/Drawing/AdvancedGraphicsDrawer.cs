/*
 * Keeps a multicast list of Draw handlers through Delegate.Combine and Delegate.Remove, and
 * raising the event calls each handler in turn.
 */
using System;
namespace Dalrivex.GraphicsMill.AdvancedDrawing
{
	public sealed class AdvancedGraphicsDrawer : Drawer
	{
		private EventHandler<AdvancedGraphicsDrawEventArgs> _draw;

		public event EventHandler<AdvancedGraphicsDrawEventArgs> Draw
		{
			add
			{
				this._draw = (EventHandler<AdvancedGraphicsDrawEventArgs>)Delegate.Combine(this._draw, value);
			}
			remove
			{
				this._draw = (EventHandler<AdvancedGraphicsDrawEventArgs>)Delegate.Remove(this._draw, value);
			}
		}

		private void raise_Draw(object sender, AdvancedGraphicsDrawEventArgs e)
		{
			// The local copy stops a concurrent remove from setting the field to null between the
			// check and the call.
			EventHandler<AdvancedGraphicsDrawEventArgs> handler = this._draw;
			if (handler != null)
			{
				handler(sender, e);
			}
		}
	}
}
