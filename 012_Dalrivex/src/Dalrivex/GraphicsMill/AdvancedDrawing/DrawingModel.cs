using System;
using System.Drawing;

namespace Dalrivex.GraphicsMill.AdvancedDrawing
{
    /// <summary>Which of the two paths of a double-path text frame the text is laid along.</summary>
    public enum MainPath
    {
        Top = 0,
        Bottom = 1
    }

    /// <summary>Called by the engine when a font it looks for is missing.</summary>
    internal unsafe delegate void NativeFontMissingDelegate(NativeLayouts.NativeString* fontName);

    /// <summary>Called by the engine when a drawer is to draw on the graphics it hands over.</summary>
    internal unsafe delegate void NativeDrawDelegate(ImagingFramework.Drawing.Graphics* graphics);

    public abstract partial class Brush
    {
        private protected bool m_bEmpty;
        private protected BrushType m_enBrushType;

        /// <summary>Gets a copy of the brush.</summary>
        internal Brush GetCopy()
        {
            return (Brush)Clone();
        }

        /// <summary>Gets the System.Drawing brush that paints like this one; brushes that only the engine's renderer paints throw NotSupportedException.</summary>
        public virtual System.Drawing.Brush ToGdiplusBrush()
        {
            GradientBrush gradient = this as GradientBrush;
            if (gradient != null)
                return GradientPainter.ToGdiplusBrush(gradient);
            throw new NotSupportedException("The imaging engine stand-in cannot paint a " + GetType().Name + ".");
        }

        public virtual object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>Writes the brush's settings for the renderer; the managed renderer reads the brush itself.</summary>
        internal virtual unsafe void _Export(ImagingFramework.BrushSettings* settings, System.Drawing.Drawing2D.FillMode mode)
        {
        }
    }

    /// <summary>
    /// Paints linear and radial gradient brushes with System.Drawing's gradient brushes from their
    /// colour stops. The System.Drawing gradient is laid far beyond the brush's ends: there it keeps
    /// the end colours where the brush extends, else the background colour (transparent without one).
    /// </summary>
    internal static class GradientPainter
    {
        /// <summary>How far beyond its ends the gradient is laid, in lengths of the gradient.</summary>
        private const float Reach = 50f;

        public static System.Drawing.Brush ToGdiplusBrush(GradientBrush brush)
        {
            if (brush.ColorStops == null || brush.ColorStops.Length == 0)
                throw new InvalidOperationException("The gradient brush has no colour stops.");
            LinearGradientBrush linear = brush as LinearGradientBrush;
            if (linear != null)
            {
                PointF start = linear.StartPoint, end = linear.EndPoint;
                float dx = end.X - start.X, dy = end.Y - start.Y;
                if (dx == 0 && dy == 0)
                    return new System.Drawing.SolidBrush(brush.ColorStops[brush.ColorStops.Length - 1].Color.ToGdiplusColor());
                System.Drawing.Drawing2D.LinearGradientBrush gdiLinear = new System.Drawing.Drawing2D.LinearGradientBrush(
                    new PointF(start.X - dx * Reach, start.Y - dy * Reach), new PointF(end.X + dx * Reach, end.Y + dy * Reach),
                    System.Drawing.Color.Black, System.Drawing.Color.White);
                gdiLinear.InterpolationColors = Blend(brush, -Reach, 1 + Reach, p => (p + Reach) / (1 + 2 * Reach));
                if (brush.Transform != null)
                    gdiLinear.MultiplyTransform(brush.Transform);
                return gdiLinear;
            }
            RadialGradientBrush radial = (RadialGradientBrush)brush;
            float startRadius = radial.StartRadius, endRadius = radial.EndRadius;
            if (startRadius == endRadius)
                return new System.Drawing.SolidBrush(brush.ColorStops[brush.ColorStops.Length - 1].Color.ToGdiplusColor());
            // The circle of the gradient at p has the radius startRadius + p * (endRadius - startRadius); a path
            // gradient runs from its outline (blend position 0) to its centre point (blend position 1).
            float outer = Math.Max(startRadius, endRadius) * (1 + Reach);
            float atCentre = -startRadius / (endRadius - startRadius), atOutline = (outer - startRadius) / (endRadius - startRadius);
            System.Drawing.Drawing2D.GraphicsPath circle = new System.Drawing.Drawing2D.GraphicsPath();
            circle.AddEllipse(radial.EndPoint.X - outer, radial.EndPoint.Y - outer, outer * 2, outer * 2);
            System.Drawing.Drawing2D.PathGradientBrush gdiRadial = new System.Drawing.Drawing2D.PathGradientBrush(circle);
            gdiRadial.CenterPoint = radial.StartPoint;
            gdiRadial.InterpolationColors = Blend(brush, Math.Min(atCentre, atOutline), Math.Max(atCentre, atOutline),
                p => 1 - (startRadius + p * (endRadius - startRadius)) / outer);
            if (brush.Transform != null)
                gdiRadial.MultiplyTransform(brush.Transform);
            return gdiRadial;
        }

        /// <summary>Builds the blend of the stops, with the colours before and after them, from the gradient position low to high, placed by the function.</summary>
        private static System.Drawing.Drawing2D.ColorBlend Blend(GradientBrush brush, float low, float high, Func<float, float> place)
        {
            ColorStop[] stops = (ColorStop[])brush.ColorStops.Clone();
            Array.Sort(stops, (a, b) => a.Position.CompareTo(b.Position));
            System.Drawing.Color background = brush.BackgroundColor != null ? brush.BackgroundColor.ToGdiplusColor() : System.Drawing.Color.Transparent;
            System.Drawing.Color before = brush.StartExtend ? stops[0].Color.ToGdiplusColor() : background;
            System.Drawing.Color after = brush.EndExtend ? stops[stops.Length - 1].Color.ToGdiplusColor() : background;
            float edge = (high - low) * 1e-5f;
            System.Collections.Generic.List<float> positions = new System.Collections.Generic.List<float> { low };
            System.Collections.Generic.List<System.Drawing.Color> colors = new System.Collections.Generic.List<System.Drawing.Color> { before };
            float first = Math.Max(0f, Math.Min(1f, stops[0].Position)), last = Math.Max(0f, Math.Min(1f, stops[stops.Length - 1].Position));
            positions.Add(first - edge);
            colors.Add(before);
            foreach (ColorStop stop in stops)
            {
                positions.Add(Math.Max(0f, Math.Min(1f, stop.Position)));
                colors.Add(stop.Color.ToGdiplusColor());
            }
            positions.Add(last + edge);
            colors.Add(after);
            positions.Add(high);
            colors.Add(after);
            float[] placed = positions.ConvertAll(p => Math.Max(0f, Math.Min(1f, place(p)))).ToArray();
            System.Drawing.Color[] blendColors = colors.ToArray();
            if (placed[0] > placed[placed.Length - 1])
            {
                Array.Reverse(placed);
                Array.Reverse(blendColors);
            }
            placed[0] = 0f;
            placed[placed.Length - 1] = 1f;
            return new System.Drawing.Drawing2D.ColorBlend { Positions = placed, Colors = blendColors };
        }
    }

    public sealed partial class SolidBrush
    {
        public SolidBrush()
            : this(RgbColor.FromRgb(0, 0, 0))
        {
        }

        public SolidBrush(Color color)
        {
            Color = color;
        }

        internal SolidBrush(bool empty)
            : base(empty)
        {
            _color = RgbColor.FromArgb(0, 0, 0, 0);
        }

        public SolidBrush(System.Drawing.SolidBrush brush)
        {
            if (brush == null)
                throw new ArgumentNullException("brush");
            Color = brush.Color;
        }

        public override System.Drawing.Brush ToGdiplusBrush()
        {
            return new System.Drawing.SolidBrush(_color.ToGdiplusColor());
        }

        public override object Clone()
        {
            return new SolidBrush((Color)_color.Clone());
        }
    }

    /// <summary>The hatch patterns of a hatch brush; the values are those of System.Drawing.</summary>
    public enum HatchStyle
    {
        Horizontal = 0,
        Vertical = 1,
        ForwardDiagonal = 2,
        BackwardDiagonal = 3,
        Cross = 4,
        DiagonalCross = 5
    }

    public sealed partial class HatchBrush
    {
        private RgbColor m_pForeColor;
        private RgbColor m_pBackColor;
        private HatchStyle m_enHatchStyle;
    }

    /// <summary>Converts drawing settings to and from the values System.Drawing and the renderer use.</summary>
    internal static class Encoder
    {
        public static HatchStyle ConvertGdiplusHatchStyleToHatchStyleEnum(System.Drawing.Drawing2D.HatchStyle style)
        {
            if (!Enum.IsDefined(typeof(HatchStyle), (int)style))
                throw new NotSupportedException("The hatch style " + style + " is not supported.");
            return (HatchStyle)(int)style;
        }

        public static System.Drawing.Drawing2D.HatchStyle Encode_HatchStyle(HatchStyle style)
        {
            return (System.Drawing.Drawing2D.HatchStyle)(int)style;
        }

        public static int Encode_FillMode(System.Drawing.Drawing2D.FillMode mode)
        {
            return mode == System.Drawing.Drawing2D.FillMode.Alternate ? (int)FillingRule.EvenOdd : (int)FillingRule.NonZero;
        }
    }

    public sealed partial class GraphicsContainer
    {
        private readonly System.Collections.Generic.List<Action<System.Drawing.Graphics>> _drawings = new System.Collections.Generic.List<Action<System.Drawing.Graphics>>();

        private readonly System.Collections.Generic.Dictionary<ColorSpace, ColorProfile> _preferredProfiles = new System.Collections.Generic.Dictionary<ColorSpace, ColorProfile>();

        /// <summary>Keeps the first profile of a colour space that the colours drawn into the container carry.</summary>
        internal void NotePreferredColorProfile(ColorSpace colorSpace, ColorProfile profile)
        {
            if (!_preferredProfiles.ContainsKey(colorSpace))
                _preferredProfiles.Add(colorSpace, profile);
        }

        /// <summary>Gets the profile of the colour space that the colours drawn into the container carry, or null when none carries one.</summary>
        public ColorProfile GetPreferredColorProfile(ColorSpace colorSpace)
        {
            ColorProfile profile;
            return _preferredProfiles.TryGetValue(colorSpace, out profile) ? profile : null;
        }

        /// <summary>Keeps a drawing made on the container.</summary>
        internal void Record(Action<System.Drawing.Graphics> drawing)
        {
            _drawings.Add(drawing);
        }

        /// <summary>Gets the drawings made on the container, in order.</summary>
        internal System.Collections.Generic.IEnumerable<Action<System.Drawing.Graphics>> Drawings
        {
            get { return _drawings; }
        }

        /// <summary>Gets the width of the container.</summary>
        public unsafe float Width
        {
            get { return (float)NativeMethods.GetWidth(NativeMethods.GetContainer(IfwGraphicsContainer)); }
        }

        /// <summary>Gets the height of the container.</summary>
        public unsafe float Height
        {
            get { return (float)NativeMethods.GetHeight(NativeMethods.GetContainer(IfwGraphicsContainer)); }
        }

        /// <summary>Scales the container: its size grows by the factors and what is drawn on it is drawn scaled.</summary>
        public unsafe void Scale(float scaleX, float scaleY)
        {
            NativeMethods.SetSize(NativeMethods.GetContainer(IfwGraphicsContainer), Width * scaleX, Height * scaleY);
            Action<System.Drawing.Graphics>[] drawings = _drawings.ToArray();
            _drawings.Clear();
            foreach (Action<System.Drawing.Graphics> drawing in drawings)
            {
                _drawings.Add(g =>
                {
                    System.Drawing.Drawing2D.GraphicsState state = g.Save();
                    g.ScaleTransform(scaleX, scaleY);
                    drawing(g);
                    g.Restore(state);
                });
            }
        }

        /// <summary>Creates the container block of the size and resolution.</summary>
        private unsafe void InitNative(float width, float height, float dpiX, float dpiY)
        {
            NativeLayouts.NativeContainerHandle* memory = (NativeLayouts.NativeContainerHandle*)NativeMethods.Allocate(0x10UL);
            _pIfwGraphicsContainer = NativeMethods.CreateContainerHandle(memory, width, height, dpiX, dpiY);
        }
    }

    /// <summary>Walks the items of a container and of the containers nested in it.</summary>
    internal static class ContainerItemExtensions
    {
        public static void Walk(Action<Item, ContainerItem> callback, ContainerItem parent, System.Collections.Generic.IEnumerable<Item> items)
        {
            foreach (Item item in items)
            {
                callback(item, parent);
                ContainerItem container = item as ContainerItem;
                GraphicsContainer content = container != null ? container.ContentContainer : null;
                if (content != null)
                    content.Walk((child, childParent) => callback(child, childParent ?? container));
            }
        }

        /// <summary>Reads the items of the container block; a container built in managed code holds them already.</summary>
        public static void InitFromNative(this ContainerItemCollection items)
        {
        }
    }

    public partial class ContainerItem
    {
        /// <summary>Gets the container the item holds.</summary>
        internal GraphicsContainer ContentContainer
        {
            get { return _graphicsContainer; }
        }

        /// <summary>Gets the container the item holds.</summary>
        public GraphicsContainer GraphicsContainer
        {
            get { return _graphicsContainer; }
        }

        /// <summary>Gets or sets the transform applied to the nested container when drawn, or null for none.</summary>
        public System.Drawing.Drawing2D.Matrix Transform { get; set; }
    }
}
