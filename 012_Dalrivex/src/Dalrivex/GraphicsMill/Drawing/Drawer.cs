/*
 * Pipeline element that lets callers draw on each image passing through, by handling events.
 * Process raises BeginDraw, then Draw with a graphics object bound to the image and its size, then
 * EndDraw. It returns the same bitmap, so drawing changes that image in place. Each Raise helper
 * calls its delegate field with no null check. The On methods and Process check that field before
 * calling a helper.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using System.Diagnostics.CodeAnalysis;

namespace Dalrivex.GraphicsMill.AdvancedDrawing
{
	public class Drawer : PipelineElement
	{
		public Drawer() :
			base("Drawer", true, true, false)
		{
		}

		public event EventHandler<BeginDrawEventArgs> BeginDraw
		{
			add
			{
				// GC.KeepAlive keeps this object reachable until the handler list has been
				// updated.
				_beginDraw += value;
				GC.KeepAlive(this);
			}
			remove
			{
				_beginDraw -= value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Throws if _beginDraw is null, so callers must first confirm a handler is attached, as
		/// OnBeginDraw does.
		/// </summary>
		private void RaiseBeginDraw(object sender, BeginDrawEventArgs e)
		{
			_beginDraw(sender, e);
			GC.KeepAlive(this);
		}

		public event EventHandler<EndDrawEventArgs> EndDraw
		{
			add
			{

				_endDraw += value;
				GC.KeepAlive(this);
            }
			remove
			{
				_endDraw -= value;
				GC.KeepAlive(this);
            }
        }

		private void RaiseEndDraw(object sender, EndDrawEventArgs e)
		{
			_endDraw(sender, e);
			GC.KeepAlive(this);
		}

		public event EventHandler<DrawEventArgs> Draw
		{
			add
			{
				_draw += value;
				GC.KeepAlive(this);
            }
			remove
			{
				_draw -= value;
				GC.KeepAlive(this);
            }
        }

		/// <summary>Raises BeginDraw for the handlers there are.</summary>
		internal void OnBeginDraw()
		{
			if (_beginDraw != null)
				RaiseBeginDraw(this, new BeginDrawEventArgs());
		}

		/// <summary>Raises EndDraw for the handlers there are.</summary>
		internal void OnEndDraw()
		{
			if (_endDraw != null)
				RaiseEndDraw(this, new EndDrawEventArgs());
		}

		/// <summary>Raises BeginDraw, then Draw with a graphics on the image passing through, then EndDraw.</summary>
		internal override Bitmap Process(Bitmap image)
		{
			OnBeginDraw();
			// With no Draw handler attached, GetAdvancedGraphics is never called and no
			// DrawEventArgs is built.
			if (_draw != null)
				RaiseDraw(this, new DrawEventArgs(image.GetAdvancedGraphics(), image.Width, image.Height));
			OnEndDraw();
			return image;
		}

		private void RaiseDraw(object sender, DrawEventArgs e)
		{
			_draw(sender, e);
			GC.KeepAlive(this);
		}

		EventHandler<DrawEventArgs>		_draw;

		[SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
		GCHandle						_delegateHandle;
		NativeDrawDelegate				_nativeDrawDelegate;

		EventHandler<BeginDrawEventArgs>	_beginDraw;
		EventHandler<EndDrawEventArgs>		_endDraw;
	}
}
