using System.Drawing.Drawing2D;

namespace Dalrivex.GraphicsMill.AdvancedDrawing {

    /// <summary>
    /// Represents an item that adds a <see cref="Path"/>, filled and stroked, to <see cref="GraphicsContainer"/>.
    /// </summary>
    public class ShapeItem : Item {

        /// <summary>
        /// Gets or sets the path of the shape.
        /// </summary>
        public Path Path { get; set; }

        /// <summary>
        /// Gets or sets the pen that strokes the shape, or null for none.
        /// </summary>
        public Pen Pen { get; set; }

        /// <summary>
        /// Gets or sets the brush that fills the shape, or null for none.
        /// </summary>
        public Brush Brush { get; set; }

        /// <summary>
        /// Gets or sets the transform applied to the path when drawn, or null for none.
        /// </summary>
        public Matrix Transform { get; set; }
    }
}
