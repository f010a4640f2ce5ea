/*
 * Tiling brush that exposes a Graphics object, a GraphicsContainer and a Matrix transform. Dispose
 * with either flag value ends in InternalDispose, which clears the Graphics reference before
 * disposing the container. After that, reading Graphics throws ObjectDisposedException, while
 * Content simply returns null.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using Dalrivex.GraphicsMill;

namespace Dalrivex.GraphicsMill.AdvancedDrawing
{
	/// <include file='AdvancedDrawing.xdoc' path='class[@name="TilingBrush"]/*'/>
	public sealed class TilingBrush : Brush, IDisposable
	{
		private GraphicsContainer _graphicsContainer;
		private Graphics _graphics;
		private Matrix _transform;

		/// <include file='AdvancedDrawing.xdoc' path='class[@name="TilingBrush"]/property[@name="Graphics"]/*'/>
		public Graphics Graphics
		{
			get
			{
				Graphics graphics = this._graphics;
				// A null field is how disposal is detected here; Content has no such check.
				if (graphics == null)
				{
					throw new ObjectDisposedException("TilingBrush");
				}
				
                return graphics;
			}
		}

		/// <include file='AdvancedDrawing.xdoc' path='class[@name="TilingBrush"]/property[@name="Content"]/*'/>
		public GraphicsContainer Content
		{
			get
			{
				return this._graphicsContainer;
			}
		}

		/// <include file='AdvancedDrawing.xdoc' path='class[@name="TilingBrush"]/property[@name="Transform"]/*'/>
		public Matrix Transform
		{
			get { return this._transform; }
			// The matrix is stored as given, with no copy or null check.
			set { this._transform = value; }
		}

		[HandleProcessCorruptedStateExceptions]
		protected void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
		{
			if (disposing)
			{
				this.ReleaseResources();
			}
			else
			{
				this.InternalDispose();
			}
		}

		private void ReleaseResources()
		{
			this.InternalDispose();
			GC.KeepAlive(this);
		}

		private void InternalDispose()
		{
			GraphicsContainer graphicsContainer = this._graphicsContainer;

			// A null container means disposal already happened, so repeated Dispose calls do
			// nothing; _graphics is cleared only on this path.
			if (graphicsContainer != null)
			{
				this._graphics = null;

				graphicsContainer.Dispose();
				this._graphicsContainer = null;
			}
		}

		/// <include file='AdvancedDrawing.xdoc' path='class[@name="TilingBrush"]/method[@name="Dispose"]/*'/>
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
			GC.KeepAlive(this);
		}
	}
}
