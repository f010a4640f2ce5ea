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
