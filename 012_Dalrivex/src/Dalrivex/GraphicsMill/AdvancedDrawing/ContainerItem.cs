using Dalrivex.GraphicsMill;
using ImagingFramework;
using System;
using System.Drawing;

namespace Dalrivex.GraphicsMill.AdvancedDrawing {

    /// <summary>
    /// Represents an item that contains another <see cref="GraphicsContainer"/>.
    /// </summary>
    /// <remarks> Enables nesting of <see cref="GraphicsContainer"/> objects. </remarks>
    unsafe public partial class ContainerItem : Item {

        /// <summary>
        /// Stays null until set, and Flush then does nothing.
        /// </summary>
        GraphicsContainer _graphicsContainer;

        private PointF _position;

        /// <summary>
        /// Gets or sets the item position.
        /// </summary>
        /// <value>The item position.</value>
        public PointF Position
        {
            get { return _position; }
            set { _position = value; }
        }

        /// <summary>
        /// Passes the flush on to the nested container, if there is one.
        /// </summary>
        internal override void Flush() {
            if (_graphicsContainer != null) {
                _graphicsContainer.Flush();
            }
            // Keeps this item reachable until the nested flush has returned.
            GC.KeepAlive(this);
        }
    }
}
