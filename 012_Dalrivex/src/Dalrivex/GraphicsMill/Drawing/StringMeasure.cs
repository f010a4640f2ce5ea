using System.Runtime.InteropServices;

namespace Dalrivex.GraphicsMill.AdvancedDrawing
{
	/// <summary>
	/// Text measurement result: width, height, ascender and descender. IsEmpty looks only at width
	/// and height. A default instance has all fields zero and so counts as empty.
	/// </summary>
	public struct StringMeasure
	{
		private float _width;

		private float _height;

		private float _ascender;

		private float _descender;

		public float Width
		{
			get
			{
				return _width;
			}
			set
			{
				_width = value;
			}
		}

		public float Height
		{
			get
			{
				return _height;
			}
			set
			{
				_height = value;
			}
		}

		public float Ascender
		{
			get
			{
				return _ascender;
			}
			set
			{
				_ascender = value;
			}
		}

		public float Descender
		{
			get
			{
				return _descender;
			}
			set
			{
				_descender = value;
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsEmpty()
		{
			// A size counts as empty if either dimension is zero or negative. Width 10 with height
			// 0 gives true, and width 10 with height 2 gives false.
			return _width <= 0f || _height <= 0f;
		}
	}
}
