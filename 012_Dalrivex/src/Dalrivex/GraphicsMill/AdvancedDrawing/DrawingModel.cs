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
        private bool m_bEmpty;
        private BrushType m_enBrushType;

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
}
