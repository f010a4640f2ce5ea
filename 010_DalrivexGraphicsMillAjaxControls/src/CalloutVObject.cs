/*
 * Draws a starburst-shaped callout: a fixed polygon that is stretched so its inner text area fits
 * the measured text. Each text or font setter whose new value differs clears ValidRect. The
 * Rectangle getter, GetPath and the draw methods then call ScaleToFitText, which sets
 * Transform.ScaleX and ScaleY again. GetPath applies scale, then rotation, then translation to the
 * polygon. Draw renders outline and text into GDI+ coordinates shifted to the stroke-inclusive
 * bounds and scaled from points to the target dpi, and callers place the result at Bounds
 * converted to pixels. Data round-trips the state as JSON through CalloutVObjectData.
 */
using System;
using System.Collections.Generic;
using Dalrivex.GraphicsMill.Transforms;
using System.Drawing.Drawing2D;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using MPoint = Dalrivex.GraphicsMill.AjaxControls.VectorObjects.Math.PointF;
using Dalrivex.GraphicsMill.AjaxControls.VectorObjects.Math;
using Dalrivex.GraphicsMill.Codecs;
using System.Drawing;

namespace Dalrivex.GraphicsMill.AjaxControls.VectorObjects
{
  using Color = System.Drawing.Color;
  using Graphics = System.Drawing.Graphics;
  using Pen = System.Drawing.Pen;
  using SolidBrush = System.Drawing.SolidBrush;
  using CombineMode = Dalrivex.GraphicsMill.Transforms.CombineMode;

  public class CalloutVObject : BaseRectangleVObject
  {
    /// <summary>
    /// Outline of the callout as a closed polygon in untransformed coordinates; the constructor
    /// copies it into a fresh array that becomes the instance's ControlPoints.
    /// </summary>
    public static readonly MPoint[] pattern = new MPoint[] {
             new MPoint(-234.9693f, -94.4785f),
             new MPoint(-166.2576f, -82.20855f),
             new MPoint(-184.0491f, -146.0122f),
             new MPoint(-119.0184f, -110.4294f),
             new MPoint(-116.5644f, -166.2576f),
             new MPoint(-73.6196f, -115.3374f),
             new MPoint(-63.1902f, -174.2331f),
             new MPoint(-19.01839f, -123.3129f),
             new MPoint(7.362f, -177.9141f),
             new MPoint(32.5153f, -122.6994f),
             new MPoint(76.07359f, -177.9141f),
             new MPoint(88.95702f, -117.1779f),
             new MPoint(150.3067f, -158.8957f),
             new MPoint(125.7669f, -93.86502f),
             new MPoint(189.5705f, -104.908f),
             new MPoint(147.8527f, -53.37419f),
             new MPoint(226.3803f, -38.6503f),
             new MPoint(132.5153f, 1.227005f),
             new MPoint(237.4233f, 33.12891f),
             new MPoint(125.1533f, 33.12891f),
             new MPoint(186.503f, 84.6626f),
             new MPoint(94.66249f, 72.3497f),
             new MPoint(124.5398f, 154.6013f),
             new MPoint(53.98772f, 100f),
             new MPoint(46.01219f, 152.1473f),
             new MPoint(11.04291f, 122.0859f),
             new MPoint(-6.134995f, 177.9141f),
             new MPoint(-36.80989f, 122.0859f),
             new MPoint(-84.6626f, 162.5767f),
             new MPoint(-87.73009f, 116.5644f),
             new MPoint(-138.6504f, 158.8957f),
             new MPoint(-119.6319f, 92.63809f),
             new MPoint(-206.135f, 153.9878f),
             new MPoint(-153.9878f, 79.1412f),
             new MPoint(-230.6749f, 98.7731f),
             new MPoint(-160.1228f, 43.5583f),
             new MPoint(-233.1289f, 44.17181f),
             new MPoint(-189.5705f, 6.748505f),
             new MPoint(-237.4233f, -30.67479f),
             new MPoint(-179.1411f, -50.9202f)
    };

    /// <summary>
    /// Text region in the same coordinates as pattern; its width and height are the divisors when
    /// fitting the scale to the measured text.
    /// </summary>
    private static readonly RotatedRectangleF innerArea = new RotatedRectangleF(-20.62879f, -14.35633f, 255.62578f, 132.98773f, 0);
    /// <summary>
    /// Per-instance clone of innerArea, read by ScaleToFitText and by Draw for the text centre.
    /// </summary>
    private RotatedRectangleF textArea;

    private string _text;
    private bool _bold;
    private bool _italic;
    private bool _underline;
    private Color _textColor;
    private float _fontSize;
    private string _fontName;

    public Color StrokeColor { get; set; }
    public Color FillColor { get; set; }
    public float Width { get; set; }
    /// <summary>
    /// True once the scale matches the current text and font; only ScaleToFitText sets it back to
    /// true.
    /// </summary>
    protected bool ValidRect { get; set; }

    public CalloutVObject()
      : base()
    {
      MPoint[] points = new MPoint[pattern.Length];
      pattern.CopyTo(points, 0);
      this.ControlPoints = points;
      this.textArea = innerArea.Clone();
      this.TextColor = Color.FromArgb(255, 0, 0, 0);
      this.StrokeColor = Color.FromArgb(255, 0, 0, 0);
      this.FillColor = Color.Empty;
      this.FontSize = 20;
      this.FontName = "Arial";
      this.Bold = false;
      this.Italic = false;
      this.Underline = false;

      // Starting invalid makes the first read of Rectangle or GetPath measure the text.
      this.ValidRect = false;

      // Size is derived from the text, so user resizing is turned off.
      this.Permissions.AllowArbitraryResize = false;
      this.Permissions.AllowProportionalResize = false;
    }

    public CalloutVObject(MPoint location) : this()
    {
      // Reading Rectangle here runs ScaleToFitText first, because ValidRect is false, so the
      // location is set on the already fitted rectangle.
      RotatedRectangleF rect = this.Rectangle;
      rect.Location = location;
      this.Rectangle = rect;
    }

    internal RotatedRectangleF TextArea
    {
      get
      {
        // Returns a clone so callers cannot change the stored area.
        return this.textArea.Clone();
      }
    }

    public string Text
    {
      get
      {
        return _text;
      }
      set
      {
        // Stays valid only if it was valid and the value is unchanged; assigning the same text
        // keeps the fitted scale. The other text and font setters follow the same rule.
        this.ValidRect = this.ValidRect && _text == value;
        _text = value;
      }
    }

    public bool Bold
    {
      get
      {
        return _bold;
      }
      set
      {
        this.ValidRect = this.ValidRect && _bold == value;
        _bold = value;
      }
    }

    public bool Italic
    {
      get
      {
        return _italic;
      }
      set
      {
        this.ValidRect = this.ValidRect && _italic == value;
        _italic = value;
      }
    }

    public bool Underline
    {
      get
      {
        return _underline;
      }
      set
      {
        this.ValidRect = this.ValidRect && _underline == value;
        _underline = value;
      }
    }

    public Color TextColor
    {
      get
      {
        return _textColor;
      }
      set
      {
        this.ValidRect = this.ValidRect && _textColor == value;
        _textColor = value;
      }
    }

    public float FontSize
    {
      get
      {
        return _fontSize;
      }
      set
      {
        this.ValidRect = this.ValidRect && _fontSize == value;
        _fontSize = value;
      }
    }

    public string FontName
    {
      get
      {
        return _fontName;
      }
      set
      {
        this.ValidRect = this.ValidRect && _fontName == value;
        _fontName = value;
      }
    }

    public override RotatedRectangleF Rectangle
    {
      get
      {
        // Lazily refits before handing out the rectangle, so it reflects the current text.
        if (!this.ValidRect)
        {
          this.ScaleToFitText();
        }
        return base.Rectangle;
      }
      set
      {
        base.Rectangle = value;
      }
    }

    private void ScaleToFitText()
    {
      // Skips remeasuring while the cached scale is still valid.
      if (this.ValidRect) return;
      // Falls back to 72 dpi without a canvas; at 72 dpi one pixel equals one point.
      float dpi = this.Canvas == null ? 72 : this.Canvas.ScreenXDpi;
      ScaleToFitText(dpi);
      this.ValidRect = true;
    }

    private void ScaleToFitText(float dpi)
    {
      // With null or empty text the shape keeps its pattern size.
      if (String.IsNullOrEmpty(this.Text))
      {
        this.Transform.ScaleX = 1;
        this.Transform.ScaleY = 1;
        return;
      }      
      SizeF textSize = (new TextRenderer()).MeasureText(this.Text, this.FontName, this.FontSize, GetFontStyle(), dpi);

      // Measured pixels are converted to points so they can be compared with textArea.
      textSize = new SizeF(Common.ConvertPixelsToPoints(dpi, textSize.Width), Common.ConvertPixelsToPoints(dpi, textSize.Height));

      float scaleX = textSize.Width / this.textArea.Width;
      float scaleY = textSize.Height / this.textArea.Height;
      // The larger ratio is kept, and the smaller one is raised to at least 75% of it. Example:
      // text of 300x60 pt gives scaleX ≈ 1.174 and scaleY ≈ 0.451; minScale = max(0.451, 0.880) =
      // 0.880, so the result is 1.174 x 0.880.
      float maxScale = System.Math.Max(scaleX, scaleY);
      float minScale = System.Math.Max(System.Math.Min(scaleX, scaleY), maxScale * 0.75f);

      // When both ratios are equal, scaleY gets minScale, which then equals maxScale.
      if (scaleX == maxScale)
        scaleY = minScale;
      else
        scaleX = minScale;

      this.Transform.ScaleX = scaleX;
      this.Transform.ScaleY = scaleY;
    }

    private FontStyle GetFontStyle()
    {
      FontStyle style = FontStyle.Regular;
      if (this.Bold)
        style |= FontStyle.Bold;
      if (this.Italic)
        style |= FontStyle.Italic;
      if (this.Underline)
        style |= FontStyle.Underline;
      return style;
    }

    /// <summary>
    /// Bounds of the bare polygon, without scale, rotation, translation or pen width.
    /// </summary>
    internal override RectangleF ControlBounds
    {
      get
      {
        using (var path = GetOriginalPath())
        {
          return path.GetBounds();
        }
      }
    }

    /// <summary>
    /// Transformed outline bounds, widened by a pen of the stroke width.
    /// </summary>
    public override System.Drawing.RectangleF Bounds
    {
      get
      {
        using (var path = GetPath())
        {
          using (var pen = new Pen(StrokeColor, Width))
          {
            return path.GetBounds(null, pen);
          }
        }
      }
    }

    public override System.Drawing.Drawing2D.GraphicsPath GetPath()
    {
      // Fits the scale first so the path uses the current text size.
      this.ScaleToFitText();
      var path = GetOriginalPath();
      var transform = this.Transform;
      using (var tr = new System.Drawing.Drawing2D.Matrix())
      {
        // Appended in order: scale, then rotate, then translate. Draw repeats the same order for
        // the text.
        tr.Scale((float)transform.ScaleX, (float)transform.ScaleY, MatrixOrder.Append);
        tr.Rotate((float)transform.Angle, MatrixOrder.Append);
        tr.Translate((float)transform.TranslateX, (float)transform.TranslateY, MatrixOrder.Append);
        path.Transform(tr);
      }
      return path;
    }

    protected internal override GraphicsPath GetOriginalPath()
    {
      GraphicsPath path = new GraphicsPath();
      path.StartFigure();
      // Converts control points to GDI+ points; CloseFigure joins the last point back to the
      // first.
      path.AddLines(Array.ConvertAll<MPoint, System.Drawing.PointF>(this.ControlPoints, p => { return new System.Drawing.PointF(p.X, p.Y); }));
      path.CloseFigure();
      return path;
    }

    private void Draw(Graphics gr, float dpi)
    {
      // Point-to-pixel factor, for example 1 at 72 dpi and 2 at 144 dpi.
      float penDpiScale = dpi / 72;

      // pen, at the point width, is used only to measure bounds in points; penScreen, scaled to
      // pixels, strokes the path.
      using (var penScreen = new System.Drawing.Pen(this.StrokeColor, this.Width * penDpiScale))
      using (var pen = new System.Drawing.Pen(this.StrokeColor, this.Width))
      using (var fillBrush = new SolidBrush(this.FillColor))
      using (var path = GetPath())
      using (var transform = new System.Drawing.Drawing2D.Matrix())
      {
        gr.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
        gr.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
        RectangleF bounds = path.GetBounds(null, pen);

        // Moves the stroke-inclusive bounds to the origin, then scales to pixels. The text below
        // gets the same shift and scale, so both line up.
        transform.Translate(-bounds.X, -bounds.Y);
        transform.Scale(penDpiScale, penDpiScale, MatrixOrder.Append);
        path.Transform(transform);

        // Skips filling when the colour is fully transparent, as with the default Color.Empty.
        if (fillBrush.Color.A > 0)
          gr.FillPath(fillBrush, path);
        // Skips stroking when Width is zero.
        if (penScreen.Width > 0)
          gr.DrawPath(penScreen, path);

        if (!String.IsNullOrEmpty(this.Text))
        {
          using (GraphicsPath textPath = new GraphicsPath())
          using (System.Drawing.Drawing2D.Matrix matrix = new System.Drawing.Drawing2D.Matrix())
          using (SolidBrush textBrush = new SolidBrush(this.TextColor))
          {
            Transform tr = this.Transform;
            textPath.StartFigure();


            TextRenderer renderer = new TextRenderer();
            using (StringFormat stringFormat = renderer.GetStringFormat())
            {
              using (FontFamily fontFamily = new FontFamily(this.FontName))
              {
                // The text anchor is the text-area centre scaled by the fit scale. The glyphs
                // themselves are not scaled, so they keep FontSize.
                MPoint textPoint = new MPoint(this.textArea.CenterX, this.textArea.CenterY);
                textPoint.Scale(tr.ScaleX, tr.ScaleY);
                stringFormat.Alignment = StringAlignment.Center;
                stringFormat.LineAlignment = StringAlignment.Center;
                textPath.AddString(this.Text, fontFamily, (int)GetFontStyle(), this.FontSize, new System.Drawing.PointF(textPoint.X, textPoint.Y), stringFormat);
              }
            }
            textPath.CloseFigure();

            // Rotation and translation match GetPath; then the same origin shift and dpi scale
            // used for the outline are applied.
            matrix.Rotate((float)tr.Angle, MatrixOrder.Append);
            matrix.Translate((float)tr.TranslateX, (float)tr.TranslateY, MatrixOrder.Append);
            matrix.Translate(-bounds.X, -bounds.Y, MatrixOrder.Append);
            matrix.Scale(penDpiScale, penDpiScale, MatrixOrder.Append);
            textPath.Transform(matrix);

            gr.FillPath(textBrush, textPath);
          }
        }
      }
    }

    public override void Draw(Bitmap bitmap)
    {
      // The target bitmap's horizontal dpi drives both measurement and rendering.
      float dpi = bitmap.DpiX;
      // The parameterless call sets ValidRect using the canvas dpi; the following call refits at
      // the bitmap's dpi, and that result is the one drawn. If the order were swapped, the
      // canvas-dpi fit would replace it while ValidRect was false.
      this.ScaleToFitText();
      ScaleToFitText(dpi);
      using (Bitmap b = GetBitmap(dpi))
      using (var gr = b.GetGdiPlusGraphics())
      {
        Draw(gr, dpi);

        // Converts the drawn bitmap to the target's colour space before compositing.
        Common.ConvertBitmap(b, this.Canvas, bitmap.PixelFormat.ColorSpace);
        RectangleF b1 = this.Bounds;
        // Bounds are in points; they are converted to pixels to place the rendered bitmap.
        MPoint location = new MPoint(Common.ConvertPointsToPixels(dpi, b1.X), Common.ConvertPointsToPixels(dpi, b1.Y));
        Common.DrawBitmap(b, bitmap, location);
      }
    }


    public override GraphicsMill.PipelineElement GetDrawElement(ImageGenerator bitmapGenerator, ColorManagement colorManagement)
    {
      // Same refit sequence as Draw(Bitmap), but drawing is deferred to the drawer's event, which
      // captures this dpi.
      float dpi = bitmapGenerator.DpiX;
      this.ScaleToFitText();
      ScaleToFitText(dpi);
      ImageGenerator generator = GetBitmapProducer(dpi);
      GdiPlusGraphicsDrawer drawer = new GdiPlusGraphicsDrawer();
      drawer.Draw += delegate(object sender, GdiPlusGraphicsDrawEventArgs e)
      {
        Draw(e.Graphics, dpi);
      };

      // A colour conversion step is appended to the pipeline only when one is returned.
      Dalrivex.GraphicsMill.Transforms.ColorConverter cc = GetColorConversionTransform(generator, bitmapGenerator, colorManagement);
      GraphicsMill.Pipeline image;

      if (cc != null)
      {
        image = (GraphicsMill.PipelineElement)generator + drawer + cc;
      }
      else
      {
        image = (GraphicsMill.PipelineElement)generator + drawer;
      }

      RectangleF b = Bounds;

      // Composites the generated image over the target at the bounds' pixel position; the combiner
      // disposes the top image.
      Combiner combiner = new Combiner();
      combiner.Mode = CombineMode.Over;
      combiner.TopImage = image;
      combiner.X = Common.ConvertPointsToPixels(dpi, b.X);
      combiner.Y = Common.ConvertPointsToPixels(dpi, b.Y);
      combiner.AutoDisposeTopImage = true;
      return combiner;
    }

    public override string Data
    {
      get
      {
        // Serialises a CalloutVObjectData snapshot; the setter deserialises one and applies it to
        // this object.
        CalloutVObjectData vodata = new CalloutVObjectData(this);
        return (new System.Web.Script.Serialization.JavaScriptSerializer()).Serialize(vodata);
      }
      set
      {
        System.Web.Script.Serialization.JavaScriptSerializer jsSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();
        CalloutVObjectData vodata = jsSerializer.Deserialize<CalloutVObjectData>(value);
        vodata.ApplyState(this);
      }
    }

    public override VObjectData GetVObjectData()
    {
      return new CalloutVObjectData(this);
    }
  }
}
