// Stand-in for the native imaging engine, which is not served: SVG drawings are read through the Svg
// package (System.Drawing based). An SVG user unit counts as a point, so a drawing is rasterised at
// its size times the resolution over 72; its shapes (outline, fill, stroke) are listed in pixels.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using Svg;

namespace ImagingFramework
{
	/// <summary>A filled or stroked shape of an SVG drawing, in pixels of the decoder's resolution.</summary>
	public sealed class EngineSvgShape
	{
		public GraphicsPath Outline { get; internal set; }

		/// <summary>Gets the fill colour, or null for none.</summary>
		public Color? Fill { get; internal set; }

		/// <summary>Gets the stroke colour, or null for none.</summary>
		public Color? Stroke { get; internal set; }

		/// <summary>Gets the stroke width in pixels.</summary>
		public float StrokeWidth { get; internal set; }
	}

	public sealed partial class EngineDecoder
	{
		private SvgDocument _svg;
		private float _svgDpiX = 72f, _svgDpiY = 72f;

		/// <summary>Sets the resolution an SVG drawing is read at; 72 DPI by default.</summary>
		public void SetSvgResolution(float dpiX, float dpiY)
		{
			_svgDpiX = dpiX;
			_svgDpiY = dpiY;
		}

		/// <summary>Reads the drawing from the stream; a stream that can seek is left at the position it had.</summary>
		private void OpenSvg(Stream stream)
		{
			long position = stream.CanSeek ? stream.Position : 0;
			try
			{
				_svg = SvgDocument.Open<SvgDocument>(stream);
			}
			catch (System.Xml.XmlException e)
			{
				throw new InvalidDataException("The SVG data cannot be decoded.", e);
			}
			finally
			{
				if (stream.CanSeek)
					stream.Position = position;
			}
			_svg.Ppi = 72;
			SizeF size = _svg.GetDimensions();
			int width = Math.Max(1, (int)Math.Round(size.Width * _svgDpiX / 72f));
			int height = Math.Max(1, (int)Math.Round(size.Height * _svgDpiY / 72f));
			_image = _svg.Draw(width, height);
			_image.SetResolution(_svgDpiX, _svgDpiY);
		}

		/// <summary>Gets a drawing of the SVG drawing on a System.Drawing surface at the size of the decoded image.</summary>
		public Action<Graphics> GetSvgDrawing()
		{
			SvgDocument svg = _svg;
			SizeF size = _svg.GetDimensions();
			float scaleX = _image.Width / size.Width, scaleY = _image.Height / size.Height;
			return graphics =>
			{
				System.Drawing.Drawing2D.GraphicsState state = graphics.Save();
				graphics.ScaleTransform(scaleX, scaleY);
				svg.Draw(graphics);
				graphics.Restore(state);
			};
		}

		/// <summary>Gets the filled or stroked shapes of the SVG drawing, in document order.</summary>
		public IList<EngineSvgShape> GetSvgShapes()
		{
			List<EngineSvgShape> shapes = new List<EngineSvgShape>();
			SizeF size = _svg.GetDimensions();
			SvgViewBox viewBox = _svg.ViewBox;
			Matrix toPixels = new Matrix();
			if (viewBox.Width > 0 && viewBox.Height > 0)
			{
				toPixels.Scale(size.Width / viewBox.Width, size.Height / viewBox.Height);
				toPixels.Translate(-viewBox.MinX, -viewBox.MinY);
			}
			toPixels.Scale(_image.Width / size.Width, _image.Height / size.Height, MatrixOrder.Append);
			using (System.Drawing.Bitmap surface = new System.Drawing.Bitmap(1, 1))
			using (ISvgRenderer renderer = SvgRenderer.FromImage(surface))
			{
				foreach (SvgPathBasedElement element in _svg.Descendants().OfType<SvgPathBasedElement>())
				{
					GraphicsPath path = element.Path(renderer);
					if (path == null)
						continue;
					Matrix transform = new Matrix();
					for (SvgElement node = element; node != null && !(node is SvgDocument); node = node.Parent)
					{
						if (node.Transforms != null)
							transform.Multiply(node.Transforms.GetMatrix(), MatrixOrder.Append);
					}
					transform.Multiply(toPixels, MatrixOrder.Append);
					GraphicsPath outline = (GraphicsPath)path.Clone();
					outline.Transform(transform);
					Color? stroke = ToColor(element.Stroke, element.StrokeOpacity, null);
					shapes.Add(new EngineSvgShape
					{
						Outline = outline,
						Fill = ToColor(element.Fill, element.FillOpacity, Color.Black),
						Stroke = stroke,
						StrokeWidth = stroke == null ? 0 : element.StrokeWidth.Value * _image.Width / size.Width
					});
				}
			}
			return shapes;
		}

		/// <summary>A solid paint as a colour with its opacity; no paint given is the default, "none" and other paints are null.</summary>
		private static Color? ToColor(SvgPaintServer paint, float opacity, Color? unset)
		{
			if (paint == null)
				return unset;
			SvgColourServer solid = paint as SvgColourServer;
			if (solid == null || paint == SvgPaintServer.None)
				return null;
			Color colour = solid.Colour;
			return Color.FromArgb((int)Math.Round(colour.A * Math.Max(0f, Math.Min(1f, opacity))), colour.R, colour.G, colour.B);
		}
	}
}
