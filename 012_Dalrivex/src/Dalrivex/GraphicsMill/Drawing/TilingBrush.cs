/*
 * Brush that tiles drawn content, holding a GraphicsContainer, a Graphics reference and a
 * transform. Dispose releases the container and clears the Graphics reference. After that, reading
 * Graphics throws ObjectDisposedException, while Content returns null. Both Dispose paths end in
 * ReleaseContent, which does nothing once the container is gone, so repeat calls are harmless.
 */
using System;
using System.Drawing.Drawing2D;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Dalrivex.GraphicsMill.Drawing
{
	public sealed class TilingBrush : Brush, IDisposable
	{
		private GraphicsContainer _graphicsContainer;

		private Graphics _graphics;

		private Matrix _transform;

		public Graphics Graphics
		{
			get
			{
				// The field is copied into a local so the null check and the return use the same
				// value.
				Graphics graphics = _graphics;
				if (graphics == null)
				{
					throw new ObjectDisposedException("TilingBrush");
				}
				return graphics;
			}
		}

		public GraphicsContainer Content => _graphicsContainer;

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

		private void ReleaseManaged()
		{
			ReleaseContent();
			GC.KeepAlive(this);
		}

		private void ReleaseContent()
		{
			GraphicsContainer graphicsContainer = _graphicsContainer;
			if (graphicsContainer != null)
			{
				// Graphics is cleared before the container is disposed, so the getter reports
				// disposal instead of returning a surface tied to a released container.
				_graphics = null;
				((IDisposable)graphicsContainer).Dispose();
				_graphicsContainer = null;
			}
		}

		[HandleProcessCorruptedStateExceptions]
		protected void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// The true and false paths both end in ReleaseContent. The true path goes through
			// ReleaseManaged, which also keeps this instance alive until release completes.
			if (disposing)
			{
				ReleaseManaged();
				return;
			}
			ReleaseContent();
		}

		public void Dispose()
		{
			Dispose(true);
			// SuppressFinalize stops any finalizer from running cleanup a second time after
			// explicit disposal.
			GC.SuppressFinalize(this);
			GC.KeepAlive(this);
		}
	}
}
