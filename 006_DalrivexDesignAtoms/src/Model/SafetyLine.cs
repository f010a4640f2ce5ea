/*
 * Describes a named safety line: a margin by which bounds are shrunk to get its rectangle, two
 * colors, step and width values in pixels, an optional border radius string and an optional PDF
 * box. A null margin is treated as 10 through Normalize, which GetRectangle calls before
 * shrinking. Merge copies styling from another line, and GetBytes concatenates the field values
 * into one byte array.
 */
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.Convert;
using Dalrivex.DesignAtoms.Model.Color;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Dalrivex.DesignAtoms.Model
{
  public class SafetyLine
  {
    /// <summary>
    /// This default stands in when Margin is null; it becomes a Margin through an explicit cast.
    /// </summary>
    private const float _defaultMargin = 10f;

    public string Name = "";

    public Margin Margin;

    public RgbColor Color = RgbColor.White;

    public RgbColor AltColor = RgbColor.Black;

    public float StepPx = 10f;

    public float WidthPx = 1f;

    public string BorderRadius;

    [JsonConverter(typeof(StringEnumConverter))]
    public PdfBox? PdfBox;

    public SafetyLine()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="SafetyLine"/> class.
    /// </summary>
    /// <param name="name">The name.</param>
    /// <param name="margin">The margin.</param>
    /// <param name="color">The color.</param>
    /// <param name="altColor">Color of the alt.</param>
    /// <param name="stepPx">The step px.</param>
    /// <param name="widthPx">The width px.</param>
    /// <param name="leftRightMargin">It has the most priority for the left and right margins.</param>
    /// <param name="topBottomMargin">It has the most priority for the top and bottom margins.</param>
    public SafetyLine(
      string name,
      float margin,
      RgbColor color,
      RgbColor altColor,
      float stepPx,
      float widthPx,
      float? leftRightMargin = null,
      float? topBottomMargin = null,
      string borderRadius = null)
    {
      Name = name;
      // The axis overrides win over margin. For example, margin 5 with leftRightMargin 2 gives
      // Margin(2, 5).
      Margin = new Margin(
        leftRightMargin ?? margin,
        topBottomMargin ?? margin);
      Color = color;
      AltColor = altColor;
      StepPx = stepPx;
      WidthPx = widthPx;
      BorderRadius = borderRadius;
    }

    /// <summary>
    /// Fills only a null margin; an existing one, even a zero margin, is left as is.
    /// </summary>
    public void Normalize()
    {
      if (Margin == null)
        Margin = (Margin)_defaultMargin;
    }

    /// <summary>
    /// Name is never copied. The margin is replaced only when mergeMargin is true, and a null on
    /// other becomes the default margin. The other styling fields are always overwritten, even with
    /// nulls.
    /// </summary>
    public void Merge(SafetyLine other, bool mergeMargin = false)
    {
      if (mergeMargin)
        Margin = other.Margin ?? (Margin)_defaultMargin;

      Color = other.Color;
      AltColor = other.AltColor;
      StepPx = other.StepPx;
      WidthPx = other.WidthPx;
      BorderRadius = other.BorderRadius;
      PdfBox = other.PdfBox;
    }

    /// <summary>
    /// Normalize runs first, so on a line with no margin this stores the default margin on the line
    /// itself before shrinking the bounds.
    /// </summary>
    public RectangleF GetRectangle(RectangleF bounds)
    {
      Normalize();
      return bounds.GetShrinked(Margin);
    }

    /// <summary>
    /// Returns null when no border radius is set. Otherwise the radius string is converted against
    /// the line's own shrunk rectangle at the given dpi.
    /// </summary>
    public SizeF[] GetCornerRadiuses(RectangleF bounds, float dpi)
    {
      return string.IsNullOrEmpty(BorderRadius)
        ? null
        : new CornerRadiusConverter(GetRectangle(bounds), dpi).Convert(BorderRadius);
    }

    /// <summary>
    /// Colors are copied through the RgbColor copy constructor; null colors and a null margin stay
    /// null.
    /// </summary>
    public SafetyLine Clone()
    {
      return new SafetyLine
      {
        Margin = Margin?.Clone(),
        Name = Name,
        Color = Color != null ? new RgbColor(Color) : null,
        AltColor = AltColor != null ? new RgbColor(AltColor) : null,
        WidthPx = WidthPx,
        BorderRadius = BorderRadius,
        PdfBox = PdfBox,
        StepPx = StepPx
      };
    }

    /// <summary>
    /// Colors are compared through ColorUtils, and step and width within
    /// Math.Utils.DefaultTolerance, so nearly equal floats count as equal.
    /// </summary>
    protected bool Equals(SafetyLine other)
    {
      var nameEquals = string.Equals(Name, other.Name);
      var marginEquals = Equals(Margin, other.Margin);
      var colorEquals = Utils.ColorUtils.EqualsOfColor(Color, other.Color);
      var altColorEquals = Utils.ColorUtils.EqualsOfColor(AltColor, other.AltColor);
      var stepPxEquals = Math.Utils.EqualsOfFloatNumbers(StepPx, other.StepPx, Math.Utils.DefaultTolerance);
      var widthPxEquals = Math.Utils.EqualsOfFloatNumbers(WidthPx, other.WidthPx, Math.Utils.DefaultTolerance);
      var borderRadiusEquals = string.Equals(BorderRadius, other.BorderRadius);
      var pdfBoxEquals = Nullable.Equals(PdfBox, other.PdfBox);

      return nameEquals &&
             marginEquals &&
             colorEquals &&
             altColorEquals &&
             stepPxEquals &&
             widthPxEquals &&
             borderRadiusEquals &&
             pdfBoxEquals;
    }

    public override bool Equals(object obj)
    {
      if (obj == null)
        return false;

      if (ReferenceEquals(this, obj))
        return true;

      if (obj.GetType() != GetType())
        return false;

      return Equals((SafetyLine)obj);
    }

    public override int GetHashCode()
    {
      unchecked
      {
        var hashCode = Name != null ? Name.GetHashCode() : 0;
        hashCode = Margin != null ? (hashCode * 397) ^ Margin.GetHashCode() : 0;
        hashCode = (hashCode * 397) ^ Color.GetHashCode();
        hashCode = (hashCode * 397) ^ AltColor.GetHashCode();
        hashCode = (hashCode * 397) ^ StepPx.GetHashCode();
        hashCode = (hashCode * 397) ^ WidthPx.GetHashCode();
        hashCode = BorderRadius != null ? (hashCode = (hashCode * 397) ^ BorderRadius.GetHashCode()) : 0;
        hashCode = PdfBox!= null ? (hashCode = (hashCode * 397) ^ PdfBox.GetHashCode()) : 0;
        return hashCode;
      }
    }

    /// <summary>
    /// Appends, in field order, the UTF-8 name, margin bytes, both colors as 32-bit integers, step
    /// and width as 4-byte floats, the UTF-8 border radius and the PDF box as an int. Null fields
    /// are skipped, no separators or lengths are written, and BitConverter uses the machine's byte
    /// order.
    /// </summary>
    public byte[] GetBytes()
    {
      var list = new List<byte>();

      if (Name != null)
        list.AddRange(Encoding.UTF8.GetBytes(Name));

      if (Margin != null)
        list.AddRange(Margin.GetBytes());

      if (Color != null)
        list.AddRange(BitConverter.GetBytes(Color.ToInt32()));

      if (AltColor != null)
        list.AddRange(BitConverter.GetBytes(AltColor.ToInt32()));

      list.AddRange(BitConverter.GetBytes(StepPx));
      list.AddRange(BitConverter.GetBytes(WidthPx));

      if (BorderRadius != null)
        list.AddRange(Encoding.UTF8.GetBytes(BorderRadius));

      if (PdfBox.HasValue)
        list.AddRange(BitConverter.GetBytes((int)PdfBox));

      return list.ToArray();
    }
  }
}
