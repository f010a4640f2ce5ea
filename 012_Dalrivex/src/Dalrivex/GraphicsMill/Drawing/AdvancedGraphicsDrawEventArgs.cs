/*
 * Carries a Graphics object plus an integer width and height to Draw handlers; the internal
 * constructor sets the values once and they are only read afterwards.
 */
using System;
namespace Dalrivex.GraphicsMill.AdvancedDrawing
{
	public sealed class AdvancedGraphicsDrawEventArgs : EventArgs
	{
		private Dalrivex.GraphicsMill.AdvancedDrawing.Graphics _graphics;

		private int _width;

		private int _height;

		/// <summary>
		/// Stores the arguments without checks, so null or negative values pass straight through.
		/// </summary>
		internal AdvancedGraphicsDrawEventArgs(Dalrivex.GraphicsMill.AdvancedDrawing.Graphics graphics, int width, int height)
		{
			this._graphics = graphics;
			this._width = width;
			this._height = height;
		}

		public Dalrivex.GraphicsMill.AdvancedDrawing.Graphics Graphics
		{
			get
			{
				return this._graphics;
			}
		}

		public int Width
		{
			get
			{
				return this._width;
			}
		}

		public int Height
		{
			get
			{
				return this._height;
			}
		}
	}
}
