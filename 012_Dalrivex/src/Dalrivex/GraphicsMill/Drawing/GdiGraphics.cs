namespace Dalrivex.GraphicsMill.Drawing
{
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using Bitmap = Dalrivex.GraphicsMill.Bitmap;
	using Color = Dalrivex.GraphicsMill.Color;

	/// <summary>Represents a GDI drawing surface.</summary>
	/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/class[@name='GdiGraphics']/*" />
	public partial class GdiGraphics: UnitConverterObject
	{
		/// <summary>
		/// Works in one of two modes. With m_pBitmap set, size, resolution and change events come
		/// from that bitmap. Without it, size is read from the DC and resolution from the stored DC
		/// values. Each public member locks around an internal underscore method that does the
		/// work.
		/// </summary>
		unsafe WTL.CDC* m_pDc;
		/// <summary>
		/// Holds the object that was selected into the DC before UpdateBitmap first selected the
		/// bitmap's handle, or -1 if that has not happened.
		/// </summary>
		unsafe HBITMAP__* m_hDcBitmap;
		unsafe HBITMAP__* m_hBitmap;
		bool m_bInitializedFromHwnd;
		unsafe HWND__* m_hWnd;
		bool m_bToReleaseDc;
		Bitmap m_pBitmap;
		/// <summary>
		/// Holds the caller's Matrix by reference, not a copy. Transform returns this same
		/// instance, and edits to it affect the next draw because its Elements are read at draw
		/// time. Dispose disposes it, and replacing it through the setter does not dispose the old
		/// one.
		/// </summary>
		Matrix m_pMatrix;
		BitmapChangedEventHandler m_pChangedEventHandler;
		/// <summary>
		/// Used by the resolution getters only when no bitmap is bound. The resolution setters
		/// never change these values.
		/// </summary>
		float m_fDcHorizontalResolution;
		float m_fDcVerticalResolution;
		unsafe ImagingFramework.TransformationMatrix* m_pInternalTransformationMatrix;

		/// <summary>Creates a GdiGraphics instance from the specified handle to a device context.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='FromHdc2']/*" />
		public static GdiGraphics FromHdc(System.IntPtr hdc)
		{
			GdiGraphics graphics = new GdiGraphics(hdc);

			return graphics;
		}

		/// <exclude/>
		protected internal unsafe override void Dispose(bool disposing)
		{
			try
			{
				// Managed members, the bitmap link and the Matrix, are touched only when disposing
				// is true.
				if (disposing)	
				{
					//Break the reference from Bitmap to the Graphics object.
					if (m_pBitmap!=null && !m_pBitmap._IsDisposed)
					{
						m_pBitmap._Graphics = null;
						// Unsubscribing stops the bitmap from calling back into this disposed
						// object. It is skipped when the bitmap is already disposed.
						m_pBitmap.Changed -= m_pChangedEventHandler;
					}

					if (m_pMatrix!=null)
					{
						// This also disposes a matrix that came in through the Transform setter,
						// so the caller should not use that matrix after this object is disposed.
						m_pMatrix.Dispose();
						m_pMatrix = null;
					}
				}

				// A DC obtained for a window is given back with ReleaseDC. This step and the ones
				// below run whether or not disposing is true, since they release unmanaged
				// handles.
				if (m_bInitializedFromHwnd)
				{
					HDC__* hDC = *((HDC__**)m_pDc);
					Module1.ReleaseDC(m_hWnd, hDC);
				}

				if (m_bToReleaseDc)
				{
					if (m_pDc != null)
					{
						// -1 marks that UpdateBitmap never selected a bitmap into the DC, so there
						// is no earlier object to pass back.
						if (m_hDcBitmap != (void*)new System.IntPtr(-1))
						{
							Module1.bav(m_pDc, m_hDcBitmap);
						}
						Module1.bau(m_pDc);
					}
				}

				if (m_pDc != null)
				{
					WTL.CDC* ptr = m_pDc;
					if (ptr != null)
					{
						Module1.bas(ptr, 1);
					}
					m_pDc = null;
				}

				if (m_pInternalTransformationMatrix != null)
				{
					ImagingFramework.TransformationMatrix* ptr = m_pInternalTransformationMatrix;
					if (ptr != null)
					{
						Module1.bat(ptr, 1);
					}
					m_pInternalTransformationMatrix = null;
				}
			}
			finally
			{
				// Runs even if a release call above throws, so the object never keeps pointing at
				// the DC and the base class is always disposed.
				m_pDc = null;
				m_pBitmap = null;
				base.Dispose(disposing);
			}
		}

		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='Dispose']/*" />
		public override void Dispose()
		{
			base.Dispose();
		}

		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='Lock']/*" />
		public override void Lock()
		{
			// Lock order is this object first, then the bitmap, and Unlock releases in the reverse
			// order. Code that takes both locks must keep this order.
			base.Lock();

			if (m_pBitmap!=null)
			{
				m_pBitmap.Lock();
			}
		}

		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='Unlock']/*" />
		public override void Unlock()
		{
			if (m_pBitmap!=null)
			{
				m_pBitmap.Unlock();
			}
			base.Unlock();
		}

		#region Properties
		/// <summary>Gets the curernt graphics mode.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/property[@name='Mode']/*" />
		public GdiGraphicsMode Mode
		{
			get
			{
				GdiGraphicsMode mode;

				// Mode follows m_pBitmap alone, so once Dispose clears it the mode reads Hdc.
				if (m_pBitmap!=null) mode = GdiGraphicsMode.Bitmap;
				else mode = GdiGraphicsMode.Hdc;

				return mode;
			}
		}
		#endregion

		#region SetPixel method

		/// <summary>Sets the color of the pixel at the specified location.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='SetPixel']/*" />
		public void SetPixel(int x, int y, Color color)
		{
			Lock();
			try
			{
				_SetPixel(x, y, color);
			}
			finally
			{
				Unlock();
			}
		}

		#endregion

		#region GetPixel method

		/// <summary>Gets the color of the specified pixel.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='GetPixel']/*" />
		public Color GetPixel(int x, int y)
		{
			Color color = null;

			Lock();

			try
			{
				color = _GetPixel(x, y);
			}
			finally
			{
				Unlock();
			}

			return color;
		}

		#endregion

		#region Properties
		/// <summary>Gets the width of the source bitmap.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/property[@name='Width']/*" />
		public int Width
		{
			get
			{
				int width;

				Lock();

				try
				{
					width = _Width;
				}
				finally
				{
					Unlock();
				}

				return width;
			}
		}

		/// <summary>Gets the height of the source bitmap.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/property[@name='Height']/*" />
		public int Height
		{
			get
			{
				int height;

				Lock();

				try
				{
					height = _Height;
				}
				finally
				{
					Unlock();
				}

				return height;
			}
		}

		/// <summary>Gets the width of the source bitmap in the current measurement unit.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/property[@name='LogicalWidth']/*" />
		public float LogicalWidth
		{
			get
			{
				float width;

				Lock();

				try
				{
					width = _LogicalWidth;
				}
				finally
				{
					Unlock();
				}

				return width;
			}
		}

		/// <summary>Gets the height of the source bitmap in the current measurement unit.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/property[@name='LogicalHeight']/*" />
		public float LogicalHeight
		{
			get
			{
				float height;

				Lock();

				try
				{
					height = _LogicalHeight;
				}
				finally
				{
					Unlock();
				}

				return height;
			}
		}

		/// <summary>Gets or sets the affine transformation matrix.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/property[@name='Transform']/*" />
		public Matrix Transform
		{
			get
			{
				Matrix transform = null;

				Lock();

				try
				{
					transform = _Transform;
				}
				finally
				{
					Unlock();
				}

				return transform;
			}
			set
			{
				Lock();

				try
				{
					_Transform = value;
				}
				finally
				{
					Unlock();
				}
			}
		}

		#endregion

		#region Clear method
		/// <summary>Clears the current image with the specified background color.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='Clear']/*" />
		public void Clear(RgbColor backgroundColor)
		{
			// Changing is raised before the lock and before argument checks, and Changed only
			// after a normal return. If the call throws, handlers see Changing with no matching
			// Changed. Every drawing method below follows this pattern.
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				_Clear(backgroundColor);
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		#endregion

		#region Clip-related members
		
		/// <summary>Gets a rectangle that represents the bounding rectangle of the current clipping region.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/property[@name='ClipBounds']/*" />
		public RectangleF ClipBounds
		{
			get
			{
				RectangleF rect = new RectangleF();

				Lock();

				try
				{
					rect = _ClipBounds;
				}
				finally
				{
					Unlock();
				}

				return rect;
			}
		}

		/// <summary>Gets a value that indicates whether the area within the current clipping region is empty.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/property[@name='IsClipEmpty']/*" />
		public bool IsClipEmpty
		{
			[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			get
			{
				bool isEmpty;

				Lock();

				try
				{
					isEmpty = _IsClipEmpty;
				}
				finally
				{
					Unlock();
				}

				return isEmpty;
			}
		}

		/// <summary>Gets a value indicating whether the area within the current clipping rectangle has an infinite size.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/property[@name='IsClipInfinite']/*" />
		public bool IsClipInfinite
		{
			[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			get
			{
				bool isInfinite;

				Lock();

				try
				{
					isInfinite = _IsClipInfinite;
				}
				finally
				{
					Unlock();
				}

				return isInfinite;
			}
		}

		/// <summary>Gets a System.Drawing.Region instance that represents the clipping region.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/property[@name='Clip']/*" />
		public Region Clip
		{
			get
			{
				Region region = null;

				Lock();

				try
				{
					region = _Clip;
				}
				finally
				{
					Unlock();
				}

				return region;
			}
		}

		/// <summary>Updates the clipping region of this GdiGraphics to 
		/// exclude the area specified by a specific region.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='ExcludeClip4']/*" />
		public void ExcludeClip(Region clipRegion)
		{
			Lock();

			try
			{
				_ExcludeClip(clipRegion);
			}
			finally
			{
				Unlock();
			}
		}

		/// <summary>Updates the clipping region of this GdiGraphics to 
		/// exclude the area specified by a specific rectangle.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='ExcludeClip3']/*" />
		public void ExcludeClip(Rectangle clipRectangle)
		{
			Lock();

			try
			{
				RectangleF rect = new RectangleF(
							clipRectangle.Left,
							clipRectangle.Top,
							clipRectangle.Width,
							clipRectangle.Height);

				// Integer rectangles are widened to float and treated as coordinates in the
				// current unit, the same as the RectangleF overload.
				_ExcludeClip(rect);
			}
			finally
			{
				Unlock();
			}
		}

		/// <summary>Updates the clipping region of this GdiGraphics to 
		/// exclude the area specified by a specific rectangle.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='ExcludeClip1']/*" />
		public void ExcludeClip(RectangleF clipRectangle)
		{
			Lock();

			try
			{
				_ExcludeClip(clipRectangle);
			}
			finally
			{
				Unlock();
			}
		}
		
		/// <summary>Updates the clipping region of this GdiGraphics to the intersection 
		/// of the current clipping region and the specified System.Drawing.Region.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='IntersectClip4']/*" />
		public void IntersectClip(Region clipRegion)
		{
			Lock();

			try
			{
				_IntersectClip(clipRegion);
			}
			finally
			{
				Unlock();
			}
		}

		/// <summary>Updates the clipping region of this GdiGraphics to the intersection 
		/// of the current clipping region and the specified rectangle.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='IntersectClip3']/*" />
		public void IntersectClip(Rectangle clipRectangle)
		{
			Lock();

			try
			{
				RectangleF rect = new RectangleF(
							clipRectangle.Left,
							clipRectangle.Top,
							clipRectangle.Width,
							clipRectangle.Height);

				_IntersectClip(rect);
			}
			finally
			{
				Unlock();
			}
		}

		/// <summary>Updates the clipping region of this GdiGraphics to 
		/// the intersection of the current clipping region and the specified rectangle.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='IntersectClip1']/*" />
		public void IntersectClip(RectangleF clipRectangle)
		{
			Lock();

			try
			{
				_IntersectClip(clipRectangle);
			}
			finally
			{
				Unlock();
			}
		}

		/// <summary>Resets the clip region of this GdiGraphics to an infinite region.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='ResetClip']/*" />
		public void ResetClip()
		{
			Lock();

			try
			{
				_ResetClip();
			}
			finally
			{
				Unlock();
			}
		}

		/// <summary>Sets the Clip property to the combination 
		/// of itself and the specified System.Drawing.Region, by using the specified combining mode.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='SetClip4']/*" />
		public void SetClip(Region clipRegion, CombineMode combineMode)
		{
			Lock();

			try
			{
				_SetClip(clipRegion, combineMode);
			}
			finally
			{
				Unlock();
			}
		}

		/// <summary>Sets the Clip property to the combination 
		/// of itself and the specified rectangle, by using the specified combining mode.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='SetClip1']/*" />
		public void SetClip(Rectangle clipRectangle, CombineMode combineMode)
		{
			Lock();

			try
			{
				RectangleF rect = new RectangleF(
							clipRectangle.Left,
							clipRectangle.Top,
							clipRectangle.Width,
							clipRectangle.Height);
				_SetClip(rect, combineMode);
			}
			finally
			{
				Unlock();
			}
		}

		/// <summary>Sets the Clip property to the combination 
		/// of itself and the specified rectangle, by using the specified combining mode.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='SetClip2']/*" />
		public void SetClip(RectangleF clipRectangle, CombineMode combineMode)
		{
			Lock();

			try
			{
				_SetClip(clipRectangle, combineMode);
			}
			finally
			{
				Unlock();
			}
		}

		/// <summary>Sets the Clip property to the specified System.Drawing.Region. 
		/// Replaces the previous clipping region.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='SetClip3']/*" />
		public void SetClip(Region clipRegion)
		{
			Lock();

			try
			{
				_SetClip(clipRegion);
			}
			finally
			{
				Unlock();
			}
		}

		/// <summary>Sets the Clip property to the specified rectangle. 
		/// Replaces the previous clipping region.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='SetClip1']/*" />
		public void SetClip(Rectangle clipRectangle)
		{
			Lock();

			try
			{
				RectangleF rect = new RectangleF(
							clipRectangle.Left,
							clipRectangle.Top,
							clipRectangle.Width,
							clipRectangle.Height);

				_SetClip(rect);
			}
			finally
			{
				Unlock();
			}
		}

		/// <summary>Sets the Clip property to the specified rectangle. 
		/// Replaces the previous clipping region.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='SetClip2']/*" />
		public void SetClip(RectangleF clipRectangle)
		{
			Lock();

			try
			{
				_SetClip(clipRectangle);
			}
			finally
			{
				Unlock();
			}
		}

		/// <summary>Offsets the clipping region by the specified amount.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='TranslateClip1']/*" />
		public void TranslateClip(int dx, int dy)
		{
			Lock();

			try
			{
				_TranslateClip(dx, dy);
			}
			finally
			{
				Unlock();
			}
		}

		/// <summary>Offsets the clipping region by the specified amount.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='TranslateClip2']/*" />
		public void TranslateClip(float dx, float dy)
		{
			Lock();

			try
			{
				_TranslateClip(dx, dy);
			}
			finally
			{
				Unlock();
			}
		}

		#endregion

		#region GetHdc method
		/// <summary>Gets a System.IntPtr that represents the Win32 device context.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='GetHdc']/*" />
		public unsafe System.IntPtr GetHdc()
		{
			//Assign a profile to m_pDc if it is a bitmap
			if (m_pBitmap != null && Module1.cdd(m_pBitmap._InternalBitmapData) != null)
			{
				// In bitmap mode, when cdd returns a profile for the bitmap's data, SetICMProfileW
				// sets it on the DC before the handle is handed out.
				HDC__* hDC = *((HDC__**)m_pDc);
				Module1.SetICMProfileW(hDC, Module1.cdd(m_pBitmap._InternalBitmapData));
			}

			System.IntPtr retVal;

			// Reads the HDC stored at the start of the WTL CDC object. The handle stays owned by
			// this object and is released or freed by Dispose, so callers must not release it or
			// use it afterwards. Unlike the other public members, this takes no lock.
			HDC__* ptrRHS = *((HDC__**)m_pDc);
			retVal = new System.IntPtr((void*)ptrRHS);

			return retVal;
		}

		#endregion

		#region DrawLine method
		/// <summary>Draws a line connecting two points.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='DrawLine6']/*" />
		public void DrawLine(Pen pen, float x1, float y1, float x2, float y2)
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				_DrawLine(pen, x1, y1, x2, y2);
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		/// <summary>Draws a line connecting two points.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='DrawLine2']/*" />
		public void DrawLine(Pen pen, int x1, int y1, int x2, int y2)
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				_DrawLine(pen, x1, y1, x2, y2);
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		/// <summary>Draws a line connecting two points.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='DrawLine4']/*" />
		public void DrawLine(Pen pen, PointF point1, PointF point2)
		{
			Lock();
			RaiseBitmapChangingEvent();

			try
			{
				_DrawLine(pen, point1.X, point1.Y, point2.X, point2.Y);
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		/// <summary>Draws a line connecting two points.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='DrawLine3']/*" />
		public void DrawLine(Pen pen, System.Drawing.Point point1, System.Drawing.Point point2)
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				_DrawLine(pen, point1.X, point1.Y, point2.X, point2.Y);
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}
		#endregion

		#region DrawRectangle method

		/// <summary>Draws a rectangle specified by a coordinate pair, a width, and a height.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='DrawRectangle5']/*" />
		public void DrawRectangle(Pen pen, float x, float y, float width, float height)
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				_DrawRectangle(pen, x, y, width, height);
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		/// <summary>Draws a rectangle specified by a coordinate pair, a width, and a height.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='DrawRectangle2']/*" />
		public void DrawRectangle(Pen pen, int x, int y, int width, int height)
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				_DrawRectangle(pen, x, y, width, height);
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		/// <summary>Draws a rectangle specified by a coordinate pair, a width, and a height.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='DrawRectangle4']/*" />
		public void DrawRectangle(Pen pen, RectangleF rect)
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				_DrawRectangle(pen, rect.Left, rect.Top, rect.Width, rect.Height);
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		/// <summary>Draws a rectangle specified by a coordinate pair, a width, and a height.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='DrawRectangle3']/*" />
		public void DrawRectangle(Pen pen, Rectangle rect)
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				_DrawRectangle(pen, rect.Left, rect.Top, rect.Width, rect.Height);
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}
		#endregion

		#region DrawPolygon method

		/// <summary>Draws a closed polygon defined by an array of System.Drawing.PointF structures.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='DrawPolygon4']/*" />
		public void DrawPolygon(Pen pen, PointF[] points)
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				_DrawPolygon(pen, points);
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		/// <summary>Draws a closed polygon defined by an array of System.Drawing.Point structures.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='DrawPolygon3']/*" />
		public void DrawPolygon(Pen pen, System.Drawing.Point[] points)
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				_DrawPolygon(pen, ConvertPointArrayToPointFArray(points));
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		#endregion

		#region DrawArc method

		/// <summary>Draws an arc representing a portion of an ellipse specified by a System.Drawing.RectangleF structure.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='DrawArc6']/*" />
		public void DrawArc(Pen pen, float x, float y, float width, float height, float startAngle,	float sweepAngle) 
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				_DrawArc(pen, x, y, width, height, startAngle, sweepAngle);
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		/// <summary>Draws an arc representing a portion of an ellipse specified by a System.Drawing.RectangleF structure.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='DrawArc2']/*" />
		public void	DrawArc(Pen pen, int x, int y, int width, int height, float startAngle, float sweepAngle) 
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				_DrawArc(pen, x, y, width, height, startAngle, sweepAngle);
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		/// <summary>Draws an arc representing a portion of an ellipse specified by a System.Drawing.RectangleF structure.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='DrawArc4']/*" />
		public void DrawArc(Pen pen, RectangleF rect, float startAngle, float sweepAngle) 
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				_DrawArc(pen, rect.Left, rect.Top, rect.Width, rect.Height, startAngle, sweepAngle);
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		/// <summary>Draws an arc representing a portion of an ellipse specified by a System.Drawing.RectangleF structure.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='DrawArc3']/*" />
		public void DrawArc(Pen pen, Rectangle rect, float startAngle, float sweepAngle) 
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				_DrawArc(pen, rect.Left, rect.Top, rect.Width, rect.Height, startAngle, sweepAngle);
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}
		#endregion

		#region DrawBezier method

		/// <summary>Draws a Bézier spline defined by four ordered triples representing x and y coordinates.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='DrawBezier8']/*" />
		public void	DrawBezier(Pen pen, float x1, float y1, float x2, float	y2, float x3, float y3, float x4, float y4) 
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				_DrawBezier(pen, x1, y1, x2, y2, x3, y3, x4, y4);
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		/// <summary>Draws a Bézier spline defined by four ordered triples representing x and y coordinates.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='DrawBezier2']/*" />
		public void	DrawBezier(Pen pen, int x1, int y1, int x2, int	y2, int	x3,	int	y3,	int	x4,	int	y4)
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				_DrawBezier(pen, x1, y1, x2, y2, x3, y3, x4, y4);
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		/// <summary>Draws a Bézier spline defined by four ordered triples representing x and y coordinates.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='DrawBezier4']/*" />
		public void	DrawBezier(Pen pen, PointF pt1, PointF pt2, PointF pt3,	PointF pt4) 
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				_DrawBezier(pen, pt1.X, pt1.Y, pt2.X, pt2.Y, pt3.X, pt3.Y, pt4.X, pt4.Y);
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		/// <summary>Draws a Bézier spline defined by four ordered triples representing x and y coordinates.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='DrawBezier3']/*" />
		public void	DrawBezier(Pen pen, System.Drawing.Point pt1, System.Drawing.Point pt2, System.Drawing.Point pt3, System.Drawing.Point pt4) 
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				_DrawBezier(pen, pt1.X, pt1.Y, pt2.X, pt2.Y, pt3.X, pt3.Y, pt4.X, pt4.Y);
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}
		#endregion

		#region DrawBeziers method

		/// <summary>Draws a series of Bézier curves from an array of System.Drawing.PointF structures.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='DrawBeziers4']/*" />
		public void	DrawBeziers(Pen	pen, PointF[] points)
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				_DrawBeziers(pen, points);
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		/// <summary>Draws a series of Bézier curves from an array of System.Drawing.Point structures.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='DrawBeziers3']/*" />
		public void	DrawBeziers(Pen	pen, System.Drawing.Point[] points)
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				_DrawBeziers(pen, ConvertPointArrayToPointFArray(points));
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}
		#endregion

		#region DrawLines method

		/// <summary>Draws a series of line segments that connect an array of System.Drawing.PointF structures.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='DrawLines4']/*" />
		public void	DrawLines(Pen pen, PointF[] points)
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				_DrawLines(pen, points);
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}
		
		/// <summary>Draws a series of line segments that connect an array of System.Drawing.Point structures.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='DrawLines3']/*" />
		public void	DrawLines(Pen pen, System.Drawing.Point[] points)
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				_DrawLines(pen, ConvertPointArrayToPointFArray(points));
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}
		#endregion

		#region DrawEllipse method

		/// <summary>Draws an ellipse specified by a bounding rectangle defined by a pair of coordinates, a width, and a height.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='DrawEllipse5']/*" />
		public void DrawEllipse(Pen pen, float x, float y, float width, float height)
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				_DrawEllipse(pen, x, y, width, height);
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		/// <summary>Draws an ellipse specified by a bounding rectangle defined by a pair of coordinates, a width, and a height.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='DrawEllipse2']/*" />
		public void DrawEllipse(Pen pen, int x, int y, int width, int height)
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				_DrawEllipse(pen, x, y, width, height);
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		/// <summary>Draws an ellipse specified by a bounding rectangle defined by a pair of coordinates, a width, and a height.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='DrawEllipse4']/*" />
		public void DrawEllipse(Pen pen, RectangleF rect)
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				_DrawEllipse(pen, rect.Left, rect.Top, rect.Width, rect.Height);
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		/// <summary>Draws an ellipse specified by a bounding rectangle defined by a pair of coordinates, a width, and a height.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='DrawEllipse3']/*" />
		public void DrawEllipse(Pen pen, Rectangle rect)
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				_DrawEllipse(pen, rect.Left, rect.Top, rect.Width, rect.Height);
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		#endregion

		#region DrawPie method

		/// <summary>Draws a pie shape defined by an ellipse specified by a pair of coordinates, a width, a height, and two radial lines.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='DrawPie6']/*" />
		public void	DrawPie(Pen pen, float x, float y, float width, float height, float startAngle,	float sweepAngle )
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				_DrawPie(pen, x, y, width, height, startAngle, sweepAngle);
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		/// <summary>Draws a pie shape defined by an ellipse specified by a pair of coordinates, a width, a height, and two radial lines.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='DrawPie2']/*" />
		public void	DrawPie(Pen pen, int x, int y, int width, int height, int startAngle, int sweepAngle)
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				_DrawPie(pen, x, y, width, height, startAngle, sweepAngle);
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		/// <summary>Draws a pie shape defined by an ellipse specified by a pair of coordinates, a width, a height, and two radial lines.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='DrawPie4']/*" />
		public void	DrawPie(Pen pen, RectangleF rect, float startAngle, float sweepAngle) 
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				_DrawPie(pen, rect.Left, rect.Top, rect.Width, rect.Height, startAngle, sweepAngle);
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		/// <summary>Draws a pie shape defined by an ellipse specified by a pair of coordinates, a width, a height, and two radial lines.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='DrawPie3']/*" />
		public void	DrawPie(Pen pen, Rectangle rect, float startAngle, float sweepAngle) 
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				_DrawPie(pen, rect.Left, rect.Top, rect.Width, rect.Height, startAngle, sweepAngle);
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		#endregion

		#region DrawImage method

		/// <summary>Draws a specified part of a Bitmap instance, using its original physical resolution, 
		/// at a location specified by a point.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='DrawImage15']/*" />
		public void	DrawImage(Bitmap bitmap, PointF	point, Dalrivex.GraphicsMill.Transforms.CombineMode combine)
		{
			RaiseBitmapChangingEvent();	
			Lock();
			// The target is locked before the source bitmap and unlocked after it.
			bitmap.Lock();

			// The bitmap receives this object's unit before its _LogicalWidth and _LogicalHeight
			// are read as the full source size. The save happens before try and the restore in
			// finally, and _DrawImage nests its own save and restore inside this pair, so the
			// pairs must stay balanced.
			bitmap._SaveUnit(this.m_enUnit);
			try
			{
				// The destination size comes from the bitmap's pixel size through cas, using this
				// surface's resolution and unit rather than the bitmap's.
				float width = (float)Module1.cas(bitmap._Width,
											_HorizontalResolution,
											Module1.bbf(this.m_enUnit));

				float height = (float)Module1.cas(bitmap._Height,
											_VerticalResolution,
											Module1.bbf(this.m_enUnit));

				// The point overloads fix opacity at 1 and interpolation at MediumSpeed.
				_DrawImage(bitmap, 
							point.X, 
							point.Y, 
							width, 
							height,
							0, 
							0, 
							bitmap._LogicalWidth,
							bitmap._LogicalHeight, 
							combine, 
							1, 
							Dalrivex.GraphicsMill.Transforms.InterpolationMode.MediumSpeed);
			}
			finally
			{
				bitmap._RestoreUnit();
				bitmap.Unlock();
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		/// <summary>Draws a specified part of a Bitmap instance, using its original physical resolution, 
		/// at a location specified by a point.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='DrawImage10']/*" />
		public void DrawImage(Bitmap bitmap, System.Drawing.Point point, Dalrivex.GraphicsMill.Transforms.CombineMode combine)
		{
			RaiseBitmapChangingEvent();
			Lock();
			bitmap.Lock();

			bitmap._SaveUnit(this.m_enUnit);
			try
			{
				float width = (float)Module1.cas(bitmap._Width,
											_HorizontalResolution,
											Module1.bbf(this.m_enUnit));

				float height = (float)Module1.cas(bitmap._Height,
											_VerticalResolution,
											Module1.bbf(this.m_enUnit));

				_DrawImage(bitmap, 
							point.X, 
							point.Y, 
							width,
							height,
							0, 
							0, 
							bitmap._LogicalWidth, 
							bitmap._LogicalHeight, 
							combine, 
							1, 
							Dalrivex.GraphicsMill.Transforms.InterpolationMode.MediumSpeed);
			}
			finally
			{
				bitmap._RestoreUnit();
				bitmap.Unlock();
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		/// <summary>Draws a specified part of a Bitmap instance, using its original physical resolution, 
		/// at a location specified by a point.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='DrawImage11']/*" />
		public void DrawImage(Bitmap bitmap, float destinationX, float destinationY, Dalrivex.GraphicsMill.Transforms.CombineMode combine)
		{
			RaiseBitmapChangingEvent();
			Lock();
			bitmap.Lock();

			bitmap._SaveUnit(this.m_enUnit);
			try
			{
				float width = (float)Module1.cas(bitmap._Width,
											_HorizontalResolution,
											Module1.bbf(this.m_enUnit));

				float height = (float)Module1.cas(bitmap._Height,
											_VerticalResolution,
											Module1.bbf(this.m_enUnit));

				_DrawImage(bitmap, 
							destinationX, 
							destinationY, 
							width, 
							height, 
							0, 
							0, 
							bitmap._LogicalWidth, 
							bitmap._LogicalHeight, 
							combine, 
							1, 
							Dalrivex.GraphicsMill.Transforms.InterpolationMode.MediumSpeed);
			}
			finally
			{
				bitmap._RestoreUnit();

				bitmap.Unlock();
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		/// <summary>Draws a specified part of a Bitmap instance, using its original physical resolution, 
		/// at a location specified by a point.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='DrawImage12']/*" />
		public void DrawImage(Bitmap bitmap, int destinationX, int destinationY, Dalrivex.GraphicsMill.Transforms.CombineMode combine)
		{
			RaiseBitmapChangingEvent();
			Lock();
			bitmap.Lock();

			bitmap._SaveUnit(this.m_enUnit);
			try
			{
				float width = (float)Module1.cas(bitmap._Width,
											_HorizontalResolution,
											Module1.bbf(this.m_enUnit));

				float height = (float)Module1.cas(bitmap._Height,
											_VerticalResolution,
											Module1.bbf(this.m_enUnit));

				_DrawImage(bitmap, 
							destinationX, 
							destinationY, 
							width, 
							height, 
							0, 
							0, 
							bitmap._LogicalWidth, 
							bitmap._LogicalHeight, 
							combine, 
							1, 
							Dalrivex.GraphicsMill.Transforms.InterpolationMode.MediumSpeed);
			}
			finally
			{
				bitmap._RestoreUnit();
				bitmap.Unlock();
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		/// <summary>Draws a specified portion of a Bitmap instance at a specified location and with a specified size.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='DrawImage9']/*" />
		public void DrawImage(Bitmap bitmap, float destinationX, float destinationY,	float destinationWidth,	float	destinationHeight,	
																					float sourceX, float sourceY, float sourceWidth, float sourceHeight, 
																					Dalrivex.GraphicsMill.Transforms.CombineMode combine, float opacity, Dalrivex.GraphicsMill.Transforms.InterpolationMode interpolationMode) 
		{
			RaiseBitmapChangingEvent();	
			Lock();
			bitmap.Lock();

			try
			{
				// No unit is saved here. Source coordinates are taken in this object's unit and
				// turned into bitmap pixels inside _DrawImage.
				_DrawImage( bitmap, 
							destinationX, destinationY, 
							destinationWidth, destinationHeight, 
							sourceX, sourceY, 
							sourceWidth, sourceHeight, 
							combine, 
							opacity, 
							interpolationMode);
			}
			finally
			{
				bitmap.Unlock();
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		/// <summary>Draws a specified portion of a Bitmap instance at a specified location and with a specified size.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='DrawImage7']/*" />
		public void DrawImage(Bitmap bitmap, int destinationX, int destinationY, int destinationWidth,	int	destinationHeight, 
																					int sourceX, int sourceY, int sourceWidth, int sourceHeight, 
																					Dalrivex.GraphicsMill.Transforms.CombineMode combine, float opacity, Dalrivex.GraphicsMill.Transforms.InterpolationMode interpolationMode)
		{
			RaiseBitmapChangingEvent();	
			Lock();
			bitmap.Lock();

			try
			{
				_DrawImage( bitmap, 
							destinationX, destinationY, 
							destinationWidth, destinationHeight, 
							sourceX, sourceY, 
							sourceWidth, sourceHeight, 
							combine, 
							opacity, 
							interpolationMode);
			}
			finally
			{
				bitmap.Unlock();
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		/// <summary>Draws a specified portion of a Bitmap instance at a specified location and with a specified size.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='DrawImage3']/*" />
		public void DrawImage(Bitmap bitmap, System.Drawing.RectangleF destinationRect,	RectangleF sourceRect, 
						Dalrivex.GraphicsMill.Transforms.CombineMode combine, float opacity, Dalrivex.GraphicsMill.Transforms.InterpolationMode interpolationMode) 
		{
			RaiseBitmapChangingEvent();	
			Lock();
			bitmap.Lock();

			try
			{	
				_DrawImage(bitmap, 
							destinationRect.Left, destinationRect.Top, 
							destinationRect.Width, destinationRect.Height, 
							sourceRect.Left, sourceRect.Top, 
							sourceRect.Width, sourceRect.Height, combine, opacity, interpolationMode);
			}
			finally
			{
				bitmap.Unlock();
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		/// <summary>Draws a specified portion of a Bitmap instance at a specified location and with a specified size.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='DrawImage6']/*" />
		public void DrawImage(Bitmap bitmap, System.Drawing.Rectangle destinationRect, System.Drawing.Rectangle sourceRect, 
								Dalrivex.GraphicsMill.Transforms.CombineMode combine, float opacity, Dalrivex.GraphicsMill.Transforms.InterpolationMode interpolationMode) 
		{
			RaiseBitmapChangingEvent();	
			Lock();
			bitmap.Lock();

			try
			{
				_DrawImage(bitmap, 
							destinationRect.Left, destinationRect.Top, 
							destinationRect.Width, destinationRect.Height, 
							sourceRect.Left, sourceRect.Top, 
							sourceRect.Width, sourceRect.Height, 
							combine,
							opacity, 
							interpolationMode);
			}
			finally
			{
				bitmap.Unlock();
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		/// <summary>Draws a specified portion of a Bitmap instance at a specified location and with a specified size.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='DrawImage13']/*" />
		public void DrawImage(Bitmap bitmap, float destinationX, float destinationY, float	destinationWidth, float	destinationHeight, 
							Dalrivex.GraphicsMill.Transforms.CombineMode combine, float opacity, Dalrivex.GraphicsMill.Transforms.InterpolationMode interpolationMode)
		{
			RaiseBitmapChangingEvent();
			Lock();
			bitmap.Lock();

			bitmap._SaveUnit(this.m_enUnit);
			try
			{
				_DrawImage(bitmap, 
							destinationX, destinationY, destinationWidth, destinationHeight,
							0, 0, bitmap._LogicalWidth, bitmap._LogicalHeight, 
							combine, opacity, interpolationMode);
			}
			finally
			{
				bitmap._RestoreUnit();
				bitmap.Unlock();
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		/// <summary>Draws a specified portion of a Bitmap instance at a specified location and with a specified size.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='DrawImage8']/*" />
		public void DrawImage(Bitmap bitmap, int destinationX, int destinationY, int destinationWidth, int destinationHeight, 
							Dalrivex.GraphicsMill.Transforms.CombineMode combine, float opacity, Dalrivex.GraphicsMill.Transforms.InterpolationMode interpolationMode)
		{
			RaiseBitmapChangingEvent();
			Lock();
			bitmap.Lock();

			bitmap._SaveUnit(this.m_enUnit);
			try
			{
				_DrawImage(bitmap, 
							destinationX, destinationY, destinationWidth, destinationHeight,
							0, 0, bitmap._LogicalWidth, bitmap._LogicalHeight, 
							combine, opacity, interpolationMode);
			}
			finally
			{
				bitmap._RestoreUnit();
				bitmap.Unlock();
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		/// <summary>Draws a specified portion of a Bitmap instance at a specified location and with a specified size.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='DrawImage14']/*" />
		public void DrawImage(Bitmap bitmap, RectangleF destinationRect, Dalrivex.GraphicsMill.Transforms.CombineMode combine, float opacity, Dalrivex.GraphicsMill.Transforms.InterpolationMode interpolationMode) 
		{
			RaiseBitmapChangingEvent();
			Lock();
			bitmap.Lock();

			bitmap._SaveUnit(this.m_enUnit);
			try
			{
				_DrawImage( bitmap, 
							destinationRect.Left, destinationRect.Top, 
							destinationRect.Width, destinationRect.Height,
							0, 0, bitmap._LogicalWidth, bitmap._LogicalHeight, 
							combine, opacity, interpolationMode);
			}
			finally
			{
				bitmap._RestoreUnit();
				bitmap.Unlock();
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		/// <summary>Draws a specified portion of a Bitmap instance at a specified location and with a specified size.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='DrawImage4']/*" />
		public void DrawImage(Bitmap bitmap, Rectangle destinationRect, Dalrivex.GraphicsMill.Transforms.CombineMode combine, float opacity, Dalrivex.GraphicsMill.Transforms.InterpolationMode interpolationMode) 
		{
			RaiseBitmapChangingEvent();
			Lock();
			bitmap.Lock();

			bitmap._SaveUnit(this.m_enUnit);
			try
			{
				_DrawImage(bitmap, destinationRect.Left, destinationRect.Top, destinationRect.Width, destinationRect.Height,
							0, 0, bitmap._LogicalWidth, bitmap._LogicalHeight, 
							combine, opacity, interpolationMode);
			}
			finally
			{
				bitmap._RestoreUnit();
				bitmap.Unlock();
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		#endregion

		#region DrawString method

		/// <summary>Draws the specified text string at the specified location with the specified 
		/// brush and font.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='DrawString12']/*" />
		public void	DrawString(String s, Font font, SolidBrush brush, PointF point) 
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				_DrawString(s, font, brush, point.X, point.Y, (float[])null);
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		/// <summary>Draws the specified text string at the specified location with the specified 
		/// brush and font.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='DrawString10']/*" />
		public void	DrawString(String s, Font font, SolidBrush brush, System.Drawing.Point point) 
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				_DrawString(s, font, brush, point.X, point.Y, (float[])null);
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		/// <summary>Draws the specified text string at the specified location with the specified 
		/// brush and font.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='DrawString11']/*" />
		public void	DrawString(String s, Font font, SolidBrush brush, float	x, float y) 
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				_DrawString(s, font, brush, x, y, (float[])null);
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		/// <summary>Draws the specified text string at the specified location with the specified 
		/// brush and font.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='DrawString9']/*" />
		public void	DrawString(String s, Font font, SolidBrush brush, int x, int y)
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				_DrawString(s, font, brush, x, y, (float[])null);
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		/// <summary>Draws the specified text string at the specified location with the specified 
		/// pen, brush and font.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='DrawString10']/*" />
		public void	DrawString(String s, Font font, Pen pen, Brush brush, System.Drawing.Point point)
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				_DrawString(s, font, pen, brush, point.X, point.Y, (float[])null);
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		/// <summary>Draws the specified text string at the specified location with the 
		/// specified pen, brush and font.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='DrawString9']/*" />
		public void	DrawString(String s, Font font, Pen pen, Brush brush, PointF point)
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				_DrawString(s, font, pen, brush, point.X, point.Y, (float[])null);
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		/// <summary>Draws the specified text string at the specified location with the specified 
		/// brush and font.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='DrawString14']/*" />
		public void DrawString(String s, Font font, SolidBrush brush, System.Drawing.PointF point, float[] kernings)
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				_DrawString(s, font, brush, point.X, point.Y, kernings);
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		/// <summary>Draws the specified text string at the specified location with the specified 
		/// brush and font.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='DrawString12']/*" />
		public void DrawString(String s, Font font, SolidBrush brush, System.Drawing.Point point, int[] kernings)
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				float[] floatKernings = null;

				// A null kernings array stays null. Otherwise each value is widened, so { 1, -2 }
				// becomes { 1f, -2f }.
				if(kernings!=null)
				{
					floatKernings = new float[kernings.Length];
					for(int i=0; i<kernings.Length; i++)
					{
						floatKernings[i] = kernings[i];
					}
				}

				_DrawString(s, font, brush, point.X, point.Y, floatKernings);
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		/// <summary>Draws the specified text string at the specified location with the specified 
		/// brush and font.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='DrawString13']/*" />
		public void DrawString(String s, Font font, SolidBrush brush, float x, float y, float[] kernings)
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				_DrawString(s, font, brush, x, y, kernings);
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		/// <summary>Draws the specified text string at the specified location with the specified 
		/// brush and font.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='DrawString11']/*" />
		public void DrawString(String s, Font font, SolidBrush brush, int x, int y, int[] kernings)
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				float[] floatKernings = null;

				if (kernings!=null)
				{
					floatKernings = new float[kernings.Length];
					for (int i=0; i<kernings.Length; i++)
					{
						floatKernings[i] = kernings[i];
					}
				}

				_DrawString(s, font, brush, x, y, floatKernings);	
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		/// <summary>Draws the specified text string at the specified location with the specified 
		/// pen, brush and font.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='DrawString21']/*" />
		public void DrawString(String s, Font font, Pen pen, Brush brush, System.Drawing.PointF point, float[] kernings)
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				_DrawString(s, font, pen, brush, point.X, point.Y, kernings);
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		/// <summary>Draws the specified text string at the specified location with the specified 
		/// pen, brush and font.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='DrawString19']/*" />
		public void	DrawString(String s, Font font, Pen pen, Brush brush, System.Drawing.Point point, int[] kernings)
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				float[] floatKernings = null;

				if (kernings!=null)
				{
					floatKernings = new float[kernings.Length];
					for (int i=0; i<kernings.Length; i++)
					{
						floatKernings[i] = kernings[i];
					}
				}

				_DrawString(s, font, pen, brush, point.X, point.Y, floatKernings);
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		/// <summary>Draws the specified text string at the specified location with the specified 
		/// pen, brush and font.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='DrawString20']/*" />
		public void	DrawString(String s, Font font, Pen pen, Brush brush, float	x, float y)
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				_DrawString(s, font, pen, brush, x, y, (float[])null);
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		/// <summary>Draws the specified text string at the specified location with the specified 
		/// pen, brush and font.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='DrawString18']/*" />
		public void	DrawString(String s, Font font, Pen pen, Brush brush, int x, int y)
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				_DrawString(s, font, pen, brush, x, y, (float[])null);
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		/// <summary>Draws the specified text string at the specified location with the specified 
		/// pen, brush and font.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='DrawString7']/*" />
		public void	DrawString(String s, Font font, Pen pen, Brush brush, float x, float y, float[] kernings)
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				_DrawString(s, font, pen, brush, x, y, kernings);
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		/// <summary>Draws the specified text string at the specified location with the specified 
		/// pen, brush and font.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='DrawString5']/*" />
		public void	DrawString(String s, Font font, Pen pen, Brush brush, int x, int y, int[] kernings)
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				float[] floatKernings = null;

				if (kernings!=null)
				{
					floatKernings = new float[kernings.Length];
					for (int i=0; i<kernings.Length; i++)
					{
						floatKernings[i] = kernings[i];
					}
				}

				_DrawString(s, font, pen, brush, x, y, floatKernings);
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		/// <summary>Draws the specified text string within the specified System.Drawing.RectangleF.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='DrawString6']/*" />
		public void DrawString(String s, Font font, SolidBrush brush, RectangleF rect, 
			TextTrimmingMode trim, bool hotkeyPrefix, bool clipping, bool wordWrap)
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				_DrawString(s, font, brush, rect.Left, rect.Top, rect.Width, rect.Height, trim, 
					hotkeyPrefix, clipping, wordWrap);
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		/// <summary>Draws the specified text string within the specified Rectangle.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='DrawString4']/*" />
		public void DrawString(String s, Font font, SolidBrush brush, System.Drawing.Rectangle rect, 
			TextTrimmingMode trim, bool hotkeyPrefix, bool clipping, bool wordWrap)
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				_DrawString(s, font, brush, rect.Left, rect.Top, rect.Width, rect.Height, trim, 
					hotkeyPrefix, clipping, wordWrap);
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		/// <summary>Draws the specified text string within the specified rectangle.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='DrawString5']/*" />
		public void	DrawString(String s, Font font, SolidBrush brush, float	x, float y, float width, float height,
								TextTrimmingMode trim, bool hotkeyPrefix, bool clipping, bool wordWrap)
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				_DrawString(s, font, brush, x, y, width, height, trim, hotkeyPrefix, clipping, wordWrap);
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		/// <summary>Draws the specified text string within the specified rectangle.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='DrawString3']/*" />
		public void	DrawString(String s, Font font, SolidBrush brush, int x, int y, int width, int height,
							TextTrimmingMode trim, bool hotkeyPrefix, bool clipping, bool wordWrap)
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				_DrawString(s, font, brush, x, y, width, height, trim, hotkeyPrefix, clipping, wordWrap);
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		#endregion

		#region DrawText method

		/// <summary>
		/// Draws the specified text string within the specified layout rectangle.
		/// </summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='DrawText2']/*" />
		public void DrawText(string s, Font font, SolidBrush brush, RectangleF rect,
			bool clipping, int tabSize)
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				// DrawText and DrawFormattedText differ only in this flag: false here, true in
				// DrawFormattedText.
				_DrawText(s, false, font, brush, rect.Left, rect.Top, rect.Width, rect.Height, 
					clipping, tabSize);
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}
		
		/// <summary>
		/// Draws the specified text string within the specified layout rectangle.
		/// </summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='DrawText1']/*" />
		public void DrawText(string s, Font font, SolidBrush brush, Rectangle rect,
			bool clipping, int tabSize)
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				_DrawText(s, false, font, brush, rect.Left, rect.Top, rect.Width, rect.Height, 
					clipping, tabSize);
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}


		/// <summary>
		/// Draws the specified text string within the specified layout rectangle.
		/// </summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='DrawText7']/*" />
		public void DrawText(string s, Font font, SolidBrush brush, int x, int y, int width, int height, 
			bool clipping, int tabSize)
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				_DrawText(s, false, font, brush, x, y, width, height, clipping, tabSize);
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}
		
		/// <summary>
		/// Draws the specified text string within the specified layout rectangle.
		/// </summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='DrawText6']/*" />
		public void DrawText(string s, Font font, SolidBrush brush, float x, float y, float width, float height,
			bool clipping, int tabSize)
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				_DrawText(s, false, font, brush, x, y, width, height, clipping, tabSize);
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		#endregion

		#region DrawFormattedText method

		/// <summary>
		/// Formats the specified text string and draws it inside the specified layout rectangle.
		/// </summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='DrawFormattedText4']/*" />
		public void DrawFormattedText(string s, Font font, SolidBrush brush, RectangleF rect,
			bool clipping, int tabSize)
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				_DrawText(s, true, font, brush, rect.Left, rect.Top, rect.Width, rect.Height, 
					clipping, tabSize);
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		/// <summary>
		/// Formats the specified text string and draws it inside the specified layout rectangle.
		/// </summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='DrawFormattedText3']/*" />
		public void DrawFormattedText(string s, Font font, SolidBrush brush, System.Drawing.Rectangle rect,
			bool clipping, int tabSize)
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				_DrawText(s, true, font, brush, rect.Left, rect.Top, rect.Width, rect.Height, 
					clipping, tabSize);
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}


		/// <summary>
		/// Formats the specified text string and draws it inside the specified layout rectangle.
		/// </summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='DrawFormattedText2']/*" />
		public void DrawFormattedText(string s, Font font, SolidBrush brush, int x, int y, int width, int height,
			bool clipping, int tabSize)
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				_DrawText(s, true, font, brush, x, y, width, height, clipping, tabSize);
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		/// <summary>
		/// Formats the specified text string and draws it inside the specified layout rectangle.
		/// </summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='DrawFormattedText1']/*" />
		public void DrawFormattedText(string s, Font font, SolidBrush brush, float x, float y, float width, float height,
			bool clipping, int tabSize)
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				_DrawText(s, true, font, brush, x, y, width, height, clipping, tabSize);
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		#endregion

		#region FillRectangle method

		/// <summary>Fills the interior of a rectangle specified by a pair of coordinates, a width, and a height.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='FillRectangle4']/*" />
		public void	FillRectangle(Brush	brush, float x, float y, float width, float height)
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				_FillRectangle(brush, x, y, width, height);
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		/// <summary>Fills the interior of a rectangle specified by a pair of coordinates, a width, and a height.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='FillRectangle2']/*" />
		public void	FillRectangle(Brush	brush, int x, int y, int width,	int height)
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				_FillRectangle(brush, x, y, width, height);	
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		/// <summary>Fills the interior of a rectangle specified by a pair of coordinates, a width, and a height.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='FillRectangle3']/*" />
		public void	FillRectangle(Brush	brush, RectangleF rect)
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				_FillRectangle(brush, rect.Left, rect.Top, rect.Width, rect.Height);
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		/// <summary>Fills the interior of a rectangle specified by a pair of coordinates, a width, and a height.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='FillRectangle1']/*" />
		public void	FillRectangle(Brush	brush, Rectangle rect)
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				_FillRectangle(brush, rect.Left, rect.Top, rect.Width, rect.Height);
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		#endregion

		#region FillEllipse method

		/// <summary>Fills the interior of an ellipse defined by a bounding rectangle specified by a pair of coordinates, a width, and a height.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='FillEllipse4']/*" />
		public void	FillEllipse(Brush brush, float x, float y, float width, float height)
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				_FillEllipse(brush, x, y, width, height);
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		/// <summary>Fills the interior of an ellipse defined by a bounding rectangle specified by a pair of coordinates, a width, and a height.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='FillEllipse2']/*" />
		public void	FillEllipse(Brush brush, int x, int	y, int width, int height)
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				_FillEllipse(brush, x, y, width, height);
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		/// <summary>Fills the interior of an ellipse defined by a bounding rectangle specified by a pair of coordinates, a width, and a height.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='FillEllipse3']/*" />
		public void	FillEllipse(Brush brush, RectangleF rect)
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				_FillEllipse(brush, rect.Left, rect.Top, rect.Width, rect.Height);
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		/// <summary>Fills the interior of an ellipse defined by a bounding rectangle specified by a pair of coordinates, a width, and a height.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='FillEllipse1']/*" />
		public void	FillEllipse(Brush brush, Rectangle rect)
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				_FillEllipse(brush, rect.Left, rect.Top, rect.Width, rect.Height);
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		#endregion

		#region FillPolygon method

		/// <summary>Fills the interior of a polygon defined by an array of points specified by System.Drawing.PointF structures.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='FillPolygon3']/*" />
		public void	FillPolygon(Brush brush, PointF[] points, System.Drawing.Drawing2D.FillMode fillMode)
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				_FillPolygon(brush, points, fillMode);
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		/// <summary>Fills the interior of a polygon defined by an array of points specified by System.Drawing.Point structures.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='FillPolygon6']/*" />
		public void  FillPolygon(Brush brush, System.Drawing.Point[] points, System.Drawing.Drawing2D.FillMode fillMode)
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				_FillPolygon(brush, ConvertPointArrayToPointFArray(points), fillMode);
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		/// <summary>Fills the interior of a polygon defined by an array of points specified by System.Drawing.PointF structures.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='FillPolygon2']/*" />
		public void	FillPolygon(Brush brush, PointF[] points)
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				// Without an explicit fill mode, polygons are filled with FillMode.Alternate.
				_FillPolygon(brush, points, System.Drawing.Drawing2D.FillMode.Alternate);
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		/// <summary>Fills the interior of a polygon defined by an array of points specified by System.Drawing.Point structures.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='FillPolygon1']/*" />
		public void  FillPolygon(Brush brush, System.Drawing.Point[] points)
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				_FillPolygon(brush, ConvertPointArrayToPointFArray(points), System.Drawing.Drawing2D.FillMode.Alternate);
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}
		#endregion

		#region FillPie method

		/// <summary>Fills the interior of a pie section defined by an ellipse specified by a pair of coordinates, a width, a height, and two radial lines.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='FillPie6']/*" />
		public void FillPie(Brush brush, float left, float top, float width, float height, float startAngle, float sweepAngle)
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				_FillPie(brush, left, top, width, height, startAngle, sweepAngle);
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		/// <summary>Fills the interior of a pie section defined by an ellipse specified by a pair of coordinates, a width, a height, and two radial lines.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='FillPie2']/*" />
		public void	FillPie(Brush brush, int left, int top, int width, int height, int startAngle, int sweepAngle)
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				_FillPie(brush, left, top, width, height, startAngle, sweepAngle);
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		/// <summary>Fills the interior of a pie section defined by an ellipse specified by a pair of coordinates, a width, a height, and two radial lines.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='FillPie4']/*" />
		public void	FillPie(Brush brush, RectangleF rect, float startAngle, float sweepAngle)
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				_FillPie(brush, rect.Left, rect.Top, rect.Width, rect.Height, startAngle, sweepAngle);
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}

		/// <summary>Fills the interior of a pie section defined by an ellipse specified by a pair of coordinates, a width, a height, and two radial lines.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='FillPie3']/*" />
		public void	FillPie(Brush brush, Rectangle rect, float startAngle, float sweepAngle)
		{
			RaiseBitmapChangingEvent();
			Lock();

			try
			{
				_FillPie(brush, rect.Left, rect.Top, rect.Width, rect.Height, startAngle, sweepAngle);
			}
			finally
			{
				Unlock();
			}

			RaiseBitmapChangedEvent();
		}
		#endregion

		#region FloodFill method
		/// <summary>Fills an enclosed area with the brush.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='FloodFill6']/*" />
		public void	FloodFill(int x, 
							  int y, 
							  Brush brush,  
							  Color targetColor, 
							  Dalrivex.GraphicsMill.Transforms.FloodFillMode mode, 
							  float	tolerance, 
							  [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool preserveAlpha, 
							  [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool processHalftones)
		{
			// Only this object's lock is taken, and m_pBitmap is not locked here. Unlike the
			// drawing methods, no Changing or Changed event is raised by this method.
			_LockWithoutBitmap();
			try
			{
				// Integer coordinates are widened to float and read in the current unit, not as
				// pixels, since UpdateSettings gives the transform this object's unit.
				_FloodFill(x, y, brush, targetColor, mode, tolerance, preserveAlpha, processHalftones);
			}
			finally
			{
				_UnlockWithoutBitmap();
			}
		}

		/// <summary>Fills an enclosed area with the brush.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='FloodFill4']/*" />
		public void FloodFill(int x, int y, Brush brush,  Color targetColor, Dalrivex.GraphicsMill.Transforms.FloodFillMode mode, float tolerance)
		{
			_LockWithoutBitmap();
			try
			{
				_FloodFill(x, y, brush, targetColor, mode, tolerance);
			}
			finally
			{
				_UnlockWithoutBitmap();
			}
		}

		/// <summary>Fills an enclosed area with the brush.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='FloodFill6']/*" />
		public void	FloodFill(float x, 
							  float y, 
							  Brush brush,  
							  Color targetColor, 
							  Dalrivex.GraphicsMill.Transforms.FloodFillMode mode, 
							  float	tolerance, 
							  [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool preserveAlpha, 
							  [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool processHalftones)
		{
			_LockWithoutBitmap();
			try
			{
				_FloodFill(x, y, brush, targetColor, mode, tolerance, preserveAlpha, processHalftones);
			}
			finally
			{
				_UnlockWithoutBitmap();
			}
		}

		/// <summary>Fills an enclosed area with the brush.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='FloodFill4']/*" />
		public void FloodFill(float x, float y, Brush brush,  Color targetColor, Dalrivex.GraphicsMill.Transforms.FloodFillMode mode, float tolerance)
		{
			_LockWithoutBitmap();
			try
			{
				_FloodFill(x, y, brush, targetColor, mode, tolerance);
			}
			finally
			{
				_UnlockWithoutBitmap();
			}
		}

		/// <summary>Fills an enclosed area with the brush.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='FloodFill6']/*" />
		public void FloodFill(System.Drawing.Point point,  
							  Brush brush,  
							  Color targetColor, 
							  Dalrivex.GraphicsMill.Transforms.FloodFillMode mode, 
							  float tolerance, 
							  [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool preserveAlpha, 
							  [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool processHalftones)
		{
			_LockWithoutBitmap();
			try
			{
				_FloodFill(point.X, point.Y, brush, targetColor, mode, tolerance, preserveAlpha, processHalftones);
			}
			finally
			{
				_UnlockWithoutBitmap();
			}
		}

		/// <summary>Fills an enclosed area with the brush.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='FloodFill4']/*" />
		public void FloodFill(System.Drawing.Point point,  
							  Brush brush,  
							  Color targetColor, 
							  Dalrivex.GraphicsMill.Transforms.FloodFillMode mode, 
							  float	tolerance)
		{
			_LockWithoutBitmap();
			try
			{
				_FloodFill(point.X, point.Y, brush, targetColor, mode, tolerance);
			}
			finally
			{
				_UnlockWithoutBitmap();
			}
		}

		/// <summary>Fills an enclosed area with the brush.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='FloodFill6']/*" />
		public void	FloodFill(PointF point, 
							  Brush brush,  
							  Color targetColor, 
							  Dalrivex.GraphicsMill.Transforms.FloodFillMode mode, 
							  float	tolerance, 
							  [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool preserveAlpha, 
							  [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool processHalftones)
		{
			_LockWithoutBitmap();
			try
			{
				_FloodFill(point.X, point.Y, brush, targetColor, mode, tolerance, preserveAlpha, processHalftones);
			}
			finally
			{
				_UnlockWithoutBitmap();
			}
		}

		/// <summary>Fills an enclosed area with the brush.</summary>
		/// <include file='DocumentationStrings.xml' path="/DocumentationStrings/method[@name='FloodFill4']/*" />
		public void	FloodFill(PointF point, Brush brush,  Color targetColor, Dalrivex.GraphicsMill.Transforms.FloodFillMode mode, float tolerance)
		{
			_LockWithoutBitmap();
			try
			{
				_FloodFill(point.X, point.Y, brush, targetColor, mode, tolerance);
			}
			finally
			{
				_UnlockWithoutBitmap();
			}
		}
		#endregion

		internal void _LockWithoutBitmap()
		{
			// Takes only the base lock, leaving m_pBitmap unlocked.
			base.Lock();
		}

		internal void _UnlockWithoutBitmap()
		{
			base.Unlock();
		}

		#region _SetPixel method
		internal unsafe void _SetPixel(int x, int y, Color color)
		{
			RgbColor newColor = null;

			// x and y are device pixels checked against the pixel size, not the logical size, and
			// go to GDI without unit conversion. The valid range is 0 to _Width-1, so a
			// 100-pixel-wide surface rejects x=100. Checks run in the order x, y, color.
			if (x < 0 || x >= _Width) throw new System.ArgumentOutOfRangeException("x");
			if (y < 0 || y >= _Height) throw new System.ArgumentOutOfRangeException("y");
			if (color == null) throw new System.ArgumentNullException("color");

			newColor = color.ConvertColorSpace(ColorSpace.Rgb) as RgbColor;
			uint red = newColor.R;
			uint green = newColor.G;
			uint blue = newColor.B;

			// Packs the color as 0x00BBGGRR for the GDI call, with red in the low byte. For
			// R=0x12, G=0x34, B=0x56 the value is 0x00563412. Only R, G and B are read, so any
			// alpha in the input color is not carried over.
			uint rgb = red | (green << 8) | (blue << 16);

			HDC__* hDC = *((HDC__**)m_pDc);
			Module1.SetPixel(hDC, x, y, rgb);
		}

		#endregion

		#region _GetPixel method
		internal unsafe Color _GetPixel(int x, int y)
		{
			// Same pixel bounds as _SetPixel. In bitmap mode, m_pBitmap._ValidateLicenseKey runs
			// before the DC is read.
			if (x < 0 || x >= _Width) throw new System.ArgumentOutOfRangeException("x");
			if (y < 0 || y >= _Height) throw new System.ArgumentOutOfRangeException("y");

			if (m_pBitmap!=null) m_pBitmap._ValidateLicenseKey();

			HDC__* hDC = *((HDC__**)m_pDc);
			uint rgb = Module1.GetPixel(hDC, x, y);

			// Unpacks the same 0x00BBGGRR layout that _SetPixel writes: 0x00563412 gives R=0x12,
			// G=0x34, B=0x56. The top byte is ignored.
			Color color = Color.FromRgb((byte)(rgb & 0x000000FF), 
				(byte)((rgb >> 8) & 0x000000FF), (byte)((rgb >> 16) & 0x000000FF));

			return color;
		}
		#endregion

		#region Properties	
		internal unsafe int _Width
		{
			get
			{
				int width;

				// In Hdc mode the size is read from the DC through GetDeviceCaps on every access.
				if (m_pBitmap!=null)
				{
					width = m_pBitmap._Width;
				}
				else
				{
					HDC__* hDC = *((HDC__**)m_pDc);
					width = Module1.GetDeviceCaps(hDC, 8);
				}

				return width;
			}
		}

		internal unsafe int _Height
		{
			get
			{
				int height;

				if (m_pBitmap!=null)
				{
					height = m_pBitmap._Height;
				}
				else
				{
					HDC__* hDC = *((HDC__**)m_pDc);
					height = Module1.GetDeviceCaps(hDC, 10);
				}

				return height;
			}
		}

		internal float _LogicalWidth
		{
			get
			{
				float width = _HorizontalPixelsToUnits(_Width);
				return width;
			}
		}

		internal float _LogicalHeight
		{
			get
			{
				float height = _VerticalPixelsToUnits(_Height);
				return height;
			}
		}

		internal Matrix _Transform
		{
			get
			{
				Matrix retVal = m_pMatrix;			
				return retVal;
			}
			set
			{
				// Null is rejected under the parameter name matrix, so this setter cannot return
				// the object to having no transform.
				if (value == null) throw new System.ArgumentNullException("matrix");
				m_pMatrix = value;
			}
		}
		#endregion

		#region _Draw methods
		internal void _Clear(RgbColor backgroundColor)
		{
			if (backgroundColor == null) throw new System.ArgumentNullException("backgroundColor");

			// Covers the whole surface from 0,0, with its size in the current unit, through the
			// same _FillRectangle path that FillRectangle uses. A null color throws after the
			// Changing event has been raised.
			_FillRectangle(new SolidBrush(backgroundColor), 0, 0, _LogicalWidth, _LogicalHeight);
		}
		#endregion

		#region Clip-related internal members
		internal bool _IsClipEmpty
		{
			[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			get
			{
				bool isEmpty;
				RectangleF clip = _ClipBounds;
				// RectangleF.IsEmpty is true when width or height is zero or negative, so clip
				// bounds of 10 x 0 count as empty wherever they sit.
				isEmpty = clip.IsEmpty;
				return isEmpty;
			}
		}

		internal bool _IsClipInfinite
		{
			[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			get
			{
				bool isInfinite;
				RectangleF clipPlane = new RectangleF(0, 0, _LogicalWidth, _LogicalHeight);
				RectangleF clip = _ClipBounds;
				// RectangleF.Contains is inclusive, so a clip whose bounds exactly equal the
				// surface counts as infinite. On a 100 x 50 surface, bounds 0,0,100,50 give true
				// and bounds 0,0,99,50 give false.
				isInfinite = clip.Contains(clipPlane);
				return isInfinite;
			}
		}

		internal unsafe void _ExcludeClip(Region clipRegion)
		{
			System.Drawing.Graphics gr = null;

			if (clipRegion == null) throw new System.ArgumentNullException("clipRegion");

			HDC__* hDC = *((HDC__**)m_pDc);
			// GetHrgn needs a Graphics, so one is made on the same DC just for this call and
			// disposed right after.
			gr = System.Drawing.Graphics.FromHdc(new System.IntPtr(hDC));
			try
			{
				System.IntPtr hRgn = clipRegion.GetHrgn(gr);
				// Passes 4, the same code _SetClip uses for CombineMode.Exclude.
				Module1.baw(m_pDc, (HRGN__*)hRgn.ToPointer(), 4);
				clipRegion.ReleaseHrgn(hRgn);
			}
			finally
			{
				gr.Dispose();
			}
		}

		internal unsafe void _ExcludeClip(RectangleF clipRectangle)
		{
			int left;
			int top;
			int right;
			int bottom;

			// Edges are converted one at a time, not sizes. For X=10 and Width=30 the right edge
			// is converted from 40. GDI receives left, top, right, bottom.
			bottom = _VerticalUnitsToPixels(clipRectangle.Bottom);
			right = _HorizontalUnitsToPixels(clipRectangle.Right);
			top = _VerticalUnitsToPixels(clipRectangle.Top);
			left = _HorizontalUnitsToPixels(clipRectangle.Left);

			HDC__* hDC = *((HDC__**)m_pDc);
			Module1.ExcludeClipRect(hDC, left, top, right, bottom);
		}

		internal unsafe void _IntersectClip(Region clipRegion)
		{
			System.Drawing.Graphics gr = null;

			if (clipRegion == null) throw new System.ArgumentNullException("clipRegion");

			HDC__* hDC = *((HDC__**)m_pDc);
			gr = System.Drawing.Graphics.FromHdc(new System.IntPtr(hDC));
			try
			{
				System.IntPtr hRgn = clipRegion.GetHrgn(gr);
				// Passes 1, the same code _SetClip uses for CombineMode.Intersect.
				Module1.baw(m_pDc, (HRGN__*)hRgn.ToPointer(), 1);
				clipRegion.ReleaseHrgn(hRgn);
			}
			finally
			{
				gr.Dispose();
			}
		}

		internal unsafe void _IntersectClip(RectangleF clipRectangle)
		{
			int left;
			int top;
			int right;
			int bottom;

			// Same edge-by-edge conversion as _ExcludeClip. The resulting rectangle is intersected
			// with the DC's current clip.
			bottom = _VerticalUnitsToPixels(clipRectangle.Bottom);
			right = _HorizontalUnitsToPixels(clipRectangle.Right);
			top = _VerticalUnitsToPixels(clipRectangle.Top);
			left = _HorizontalUnitsToPixels(clipRectangle.Left);

			HDC__* hDC = *((HDC__**)m_pDc);
			Module1.IntersectClipRect(hDC, left, top, right, bottom);
		}

		internal unsafe void _ResetClip()
		{
			HDC__* hDC = *((HDC__**)m_pDc);
			// A null region removes the clip region from the DC.
			Module1.SelectClipRgn(hDC, null);
		}

		internal unsafe void _SetClip(Region clipRegion, System.Drawing.Drawing2D.CombineMode combineMode)
		{
			int combineMode2 = 0;
			System.Drawing.Graphics gr = null;

			if (clipRegion == null) throw new System.ArgumentNullException("clipRegion");

			// Undefined enum values are rejected here. 3 is only a starting value: every defined
			// mode except Complement overwrites it, and Complement throws.
			Validator.ValidateEnum("combineMode", typeof(System.Drawing.Drawing2D.CombineMode), combineMode);

			combineMode2 = 3;
			switch (combineMode)
			{
				case System.Drawing.Drawing2D.CombineMode.Replace:
					combineMode2 = 5;
					break;
				case System.Drawing.Drawing2D.CombineMode.Intersect:
					combineMode2 = 1;
					break;
				case System.Drawing.Drawing2D.CombineMode.Union:
					combineMode2 = 2;
					break;
				case System.Drawing.Drawing2D.CombineMode.Xor:
					combineMode2 = 3;
					break;
				case System.Drawing.Drawing2D.CombineMode.Exclude:
					combineMode2 = 4;
					break;
				case System.Drawing.Drawing2D.CombineMode.Complement:
					throw new System.ArgumentException("The specified combine mode is not supported.combineMode");
			}

			HDC__* hDC = *((HDC__**)m_pDc);
			gr = System.Drawing.Graphics.FromHdc(new System.IntPtr(hDC));
			try
			{
				System.IntPtr hRgn = clipRegion.GetHrgn(gr);
				Module1.baw(m_pDc, (HRGN__*)hRgn.ToPointer(), combineMode2);
				clipRegion.ReleaseHrgn(hRgn);
			}
			finally
			{
				gr.Dispose();
			}
		}

		internal unsafe void _SetClip(Region clipRegion)
		{
			System.Drawing.Graphics gr = null;

			if (clipRegion == null) throw new System.ArgumentNullException("clipRegion");

			HDC__* hDC = *((HDC__**)m_pDc);
			gr = System.Drawing.Graphics.FromHdc(new System.IntPtr(hDC));
			try
			{
				System.IntPtr hRgn = clipRegion.GetHrgn(gr);
				Module1.baw(m_pDc, (HRGN__*)hRgn.ToPointer());
				clipRegion.ReleaseHrgn(hRgn);
			}
			finally
			{
				gr.Dispose();
			}
		}

		internal unsafe void _TranslateClip(float dx, float dy)
		{
			int offsetX;
			int offsetY;

			// Offsets are in the current unit and converted to whole device pixels. The int
			// overload of TranslateClip also lands here, so its values are units, not pixels.
			offsetY = _VerticalUnitsToPixels(dy);
			offsetX = _HorizontalUnitsToPixels(dx);

			HDC__* hDC = *((HDC__**)m_pDc);
			Module1.OffsetClipRgn(hDC, offsetX, offsetY);
		}
		#endregion

		#region _DrawImage methods
		internal void _DrawImage(Bitmap bitmap, float destinationX, float destinationY, float destinationWidth, float destinationHeight, 
			float sourceX, float sourceY, float sourceWidth, float sourceHeight, Dalrivex.GraphicsMill.Transforms.CombineMode combine, float opacity, Dalrivex.GraphicsMill.Transforms.InterpolationMode interpolationMode)
		{
			int pixelSourceX;
			int pixelSourceY;
			int pixelSourceWidth;
			int pixelSourceHeight;

			if (bitmap == null) throw new System.ArgumentNullException("bitmap");
			if (bitmap._IsEmpty) throw new BitmapEmptyException("bitmap");

			// Refreshes the target bitmap's internal data before drawing into it. In Hdc mode
			// there is nothing to refresh.
			if (m_pBitmap!=null) m_pBitmap._UpdateInternalBitmapData();

			Validator.ValidateEnum("combine", typeof(Dalrivex.GraphicsMill.Transforms.CombineMode), combine);
			Validator.ValidateEnum("interpolationMode", typeof(Dalrivex.GraphicsMill.Transforms.InterpolationMode), interpolationMode);

			// Source values are in this object's unit but are converted with the source bitmap's
			// resolution. The destination values below use this surface's resolution, and the two
			// differ when the bitmaps have different resolutions.
			pixelSourceX = Module1.caj(sourceX, Module1.bbf(this.m_enUnit), bitmap._HorizontalResolution);
			pixelSourceY = Module1.caj(sourceY, Module1.bbf(this.m_enUnit), bitmap._VerticalResolution);
			pixelSourceWidth = Module1.caj(sourceWidth, Module1.bbf(this.m_enUnit), bitmap._HorizontalResolution);
			pixelSourceHeight = Module1.caj(sourceHeight, Module1.bbf(this.m_enUnit), bitmap._VerticalResolution);

			// The bitmap is given Unit.Pixel for _Draw, matching the values passed below, which
			// have all been converted to pixels already. _RestoreUnit in finally undoes it even
			// when _Draw throws.
			bitmap._SaveUnit(Unit.Pixel);
			try
			{			
				bitmap._Draw(this, 
					_HorizontalUnitsToPixels(destinationX),
					_VerticalUnitsToPixels(destinationY),
					_HorizontalUnitsToPixels(destinationWidth),
					_VerticalUnitsToPixels(destinationHeight),
					(float)pixelSourceX, 
					(float)pixelSourceY, 
					(float)pixelSourceWidth,
					(float)pixelSourceHeight, 
					combine, 
					opacity, 
					interpolationMode);
			}
			finally
			{
				bitmap._RestoreUnit();
			}
		}
		#endregion

		#region _FloodFill method
		internal void _FloodFill(float x,  
								 float y,  
								 Brush brush,  
								 Color targetColor, 
								 Dalrivex.GraphicsMill.Transforms.FloodFillMode mode, 
								 float tolerance, 
								 [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool preserveAlpha, 
								 [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool processHalftones)
		{
			Dalrivex.GraphicsMill.Transforms.FloodFill imagingFloodFill = null;

			// Flood fill works only in bitmap mode, on a non-empty bitmap, with a SolidColor
			// brush. Any other case throws before the bitmap data is touched.
			if (m_pBitmap == null) throw new System.Exception("This method is only applicable on graphics instances created on bitmap object.");
			if (m_pBitmap._IsEmpty) throw new System.Exception("Bitmap is empty.");
			if (brush == null) throw new System.ArgumentNullException("brush");
			if (brush.Type != BrushType.SolidColor) throw new System.ArgumentException("Hatch brushes is not supported.", "brush");

			m_pBitmap._UpdateInternalBitmapData();	

			Validator.ValidateEnum("mode", typeof(Dalrivex.GraphicsMill.Transforms.FloodFillMode), mode);

			// Only the brush's color is passed to the transform.
			imagingFloodFill = new Dalrivex.GraphicsMill.Transforms.FloodFill(x, y, (Color)((SolidBrush)brush).Color, 
															targetColor, mode, tolerance, preserveAlpha, processHalftones);
			// The transform gets this object's unit, so x and y are read in the same unit as the
			// rest of this surface.
			UpdateSettings(imagingFloodFill);
			imagingFloodFill.ApplyTransform(m_pBitmap);
		}

		internal void _FloodFill(float x,  
			float y,  
			Brush brush,  
			Color targetColor, 
			Dalrivex.GraphicsMill.Transforms.FloodFillMode mode, 
			float tolerance)
		{
			Dalrivex.GraphicsMill.Transforms.FloodFill imagingFloodFill = null;

			if (m_pBitmap == null) throw new System.Exception("This method is only applicable on graphics instances created on bitmap object.");
			if (m_pBitmap._IsEmpty) throw new System.Exception("Bitmap is empty.");
			if (brush == null) throw new System.ArgumentNullException("brush");
			if (brush.Type != BrushType.SolidColor) throw new System.ArgumentException("Hatch brushes is not supported.", "brush");

			m_pBitmap._UpdateInternalBitmapData();	

			Validator.ValidateEnum("mode", typeof(Dalrivex.GraphicsMill.Transforms.FloodFillMode), mode);

			imagingFloodFill = new Dalrivex.GraphicsMill.Transforms.FloodFill(x, y, (Color)((SolidBrush)brush).Color, 
				targetColor, mode, tolerance);
			UpdateSettings(imagingFloodFill);
			imagingFloodFill.ApplyTransform(m_pBitmap);
		}
		#endregion

		/// <exclude/>
		protected internal override float GetHorizontalResolution()
		{
			float resolution;

			if (m_pBitmap != null)
			{
				resolution = m_pBitmap._HorizontalResolution;
			}
			else
			{
				resolution = m_fDcHorizontalResolution;
			}

			return resolution;
		}

		/// <exclude/>
		protected internal override void SetHorizontalResolution(float horizontalResolution) 
		{
			// In Hdc mode the value is ignored, and GetHorizontalResolution keeps returning
			// m_fDcHorizontalResolution.
			if (m_pBitmap != null)
			{
				m_pBitmap._HorizontalResolution = horizontalResolution;
			}
		}

		/// <exclude/>
		protected internal override float GetVerticalResolution()
		{
			float resolution;

			if (m_pBitmap != null)
			{
				resolution = m_pBitmap._VerticalResolution;
			}
			else
			{
				resolution = m_fDcVerticalResolution;
			}

			return resolution;
		}

		/// <exclude/>
		protected internal override void SetVerticalResolution(float verticalResolution) 
		{
			// In Hdc mode the value is ignored, and GetVerticalResolution keeps returning
			// m_fDcVerticalResolution.
			if (m_pBitmap != null)
			{
				m_pBitmap._VerticalResolution = verticalResolution;
			}
		}
		
		#region Private functions

		private static System.Drawing.PointF[] ConvertPointArrayToPointFArray(System.Drawing.Point[] points)
		{
			int i;
			System.Drawing.PointF[] resultPoints = null;

			if (points == null) throw new System.ArgumentNullException("points");

			resultPoints = new System.Drawing.PointF[points.Length];
			for (i = 0; i < points.Length; i++)
			{
				resultPoints[i].X = points[i].X;
				resultPoints[i].Y = points[i].Y;
			}

			return resultPoints;
		}

		unsafe void UpdateDrawableItemSettings(ImagingFramework.DrawableItem* item)
		{
			float[] elements = null;

			if (item == null) throw new System.ArgumentNullException("item");

			if (m_pMatrix != null)
			{
				// Matrix.Elements is m11, m12, m21, m22, dx, dy. The four scale and shear terms
				// are copied as they are. Only the translation pair at indices 4 and 5 is
				// converted from units to pixels, horizontally and vertically.
				elements = m_pMatrix.Elements;
				Module1.ccf(m_pInternalTransformationMatrix, 0, 0, elements[0]);
				Module1.ccf(m_pInternalTransformationMatrix, 0, 1, elements[1]);
				Module1.ccf(m_pInternalTransformationMatrix, 1, 0, elements[2]);
				Module1.ccf(m_pInternalTransformationMatrix, 1, 1, elements[3]);
				Module1.ccf(m_pInternalTransformationMatrix, 2, 0, _HorizontalUnitsToPixels(elements[4]));
				Module1.ccf(m_pInternalTransformationMatrix, 2, 1, _VerticalUnitsToPixels(elements[5]));
			}
			else
			{
				Module1.cce(m_pInternalTransformationMatrix);
			}
			Module1.ccd(Module1.ccc(item), m_pInternalTransformationMatrix);
		}

		unsafe void ExportPenSettings(Pen sourcePen, ImagingFramework.DrawableItem* item)
		{
			if (sourcePen == null) throw new System.ArgumentNullException("sourcePen");
			if (item == null) throw new System.ArgumentNullException("item");

			sourcePen._Export(Module1.ccb(item), this);
		}

		static unsafe void ExportBrushSettings(Brush sourceBrush, ImagingFramework.DrawableItem* item, System.Drawing.Drawing2D.FillMode mode)
		{
			if (sourceBrush == null) throw new System.ArgumentNullException("sourceBrush");
			if (item == null) throw new System.ArgumentNullException("item");

			sourceBrush._Export(Module1.cca(item), mode);
		}

		unsafe void ExportFontSettings(Font sourceFont, Pen sourcePen, Brush sourceBrush, ImagingFramework.Text* item)
		{
			if (sourceFont == null) throw new System.ArgumentNullException("sourceFont");
			if (item == null) throw new System.ArgumentNullException("item");

			sourceFont._Export(Module1.cbd(item));
			// The font's tracking is in the current unit and is converted to pixels horizontally.
			Module1.cbh(item, _HorizontalUnitsToPixels(sourceFont._Tracking));
			// Pen and brush are optional here and skipped when null. The brush always gets
			// FillMode.Alternate.
			if (sourcePen != null) sourcePen._Export(Module1.ccb((ImagingFramework.DrawableItem*)item), this);
			if (sourceBrush != null) sourceBrush._Export(Module1.cca((ImagingFramework.DrawableItem*)item), System.Drawing.Drawing2D.FillMode.Alternate);
		}

		static unsafe void ExportFontSettings(Font sourceFont, SolidBrush sourceBrush, ImagingFramework.FontSettings* item)
		{
			if (sourceFont == null) throw new System.ArgumentNullException("sourceFont");
			if (sourceBrush == null) throw new System.ArgumentNullException("sourceBrush");

			sourceFont._Export(item);
			// Only the brush's color, as ToInt32, is passed on.
			Module1.cah(item, sourceBrush.Color.ToInt32());
		}

		static unsafe void ExportFontSettings(Font sourceFont, SolidBrush sourceBrush, ImagingFramework.BoundedText* item)
		{
			if (sourceFont == null) throw new System.ArgumentNullException("sourceFont");
			if (sourceBrush == null) throw new System.ArgumentNullException("sourceBrush");
			if (item == null) throw new System.ArgumentNullException("item");

			sourceFont._Export(Module1.cbz(item));
			Module1.cah(Module1.cbz(item), sourceBrush.Color.ToInt32());
		}

		unsafe void ExportFontSettings(Font sourceFont, SolidBrush sourceBrush, ImagingFramework.Text* item)
		{
			if (sourceFont == null) throw new System.ArgumentNullException("sourceFont");
			if (sourceBrush == null) throw new System.ArgumentNullException("sourceBrush");
			if (item == null) throw new System.ArgumentNullException("item");

			sourceFont._Export(Module1.cbd(item));
			Module1.cbh(item, _HorizontalUnitsToPixels(sourceFont._Tracking));
			Module1.cah(Module1.cbd(item), sourceBrush.Color.ToInt32());
		}

		void RaiseBitmapChangingEvent()
		{
			// In Hdc mode there is no bitmap to notify, and both raise methods do nothing.
			if (m_pBitmap != null) m_pBitmap._RaiseChangingEvent(BitmapChange.Draw);
		}

		void RaiseBitmapChangedEvent()
		{
			if (m_pBitmap != null) m_pBitmap._RaiseChangedEvent(BitmapChange.Draw);
		}

		void UpdateSettings(Dalrivex.GraphicsMill.Transforms.BitmapTransform transform)
		{
			if (transform == null) throw new System.ArgumentNullException("transform");

			transform._Unit = _Unit;
		}

		unsafe void UpdateBitmap()
		{
			// Reselects only when the handle from cdf differs from the one last selected. Repeated
			// Changed events with the same handle therefore do no GDI work.
			if (m_pBitmap != null && m_hBitmap != Module1.cdf(m_pBitmap._InternalBitmapData))
			{
				m_hBitmap = Module1.cdf(m_pBitmap._InternalBitmapData);
				// SelectObject returns the object that was selected before it. That value is kept
				// only on the first selection, while m_hDcBitmap still holds the -1 marker. Later
				// selections must not overwrite it, because Dispose hands this first value to bav.
				if (m_hDcBitmap == (void*)new System.IntPtr(-1))
				{
					HDC__* hDC = *((HDC__**)m_pDc);
					m_hDcBitmap = (HBITMAP__*)Module1.SelectObject(hDC, m_hBitmap);
				}
				else
				{
					HDC__* hDC = *((HDC__**)m_pDc);
					Module1.SelectObject(hDC, m_hBitmap);
				}
			}
		}
		#endregion

		#region Event handlers
		void OnBitmapChanged(object sender, BitmapChangedEventArgs e)
		{
			// Keeps the DC selected on the bitmap's current handle after the bitmap changes.
			UpdateBitmap();
		}
		#endregion
	}
}
