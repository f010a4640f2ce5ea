using Dalrivex.GraphicsMill;
using ImagingFramework;

using System;

namespace Dalrivex.GraphicsMill.AdvancedDrawing {
    /// <summary>
    /// Holds a glyph's outline and pen advance. The instance owns the outline: disposing it
    /// disposes the outline as well.
    /// </summary>
    unsafe public sealed class CharInfo : IDisposable {
        private Path _outline;
        private float _advanceX;
        private float _advanceY;

        /// <summary>
        /// Gets the advance x.
        /// </summary>
        /// <value>The advance x.</value>
        public float AdvanceX
        {
            get
            {
                return _advanceX;
            }
        }


        /// <summary>
        /// Gets the advance y.
        /// </summary>
        /// <value>The advance y.</value>
        public float AdvanceY
        {
            get
            {
                return _advanceY;
            }
        }


        /// <summary>
        /// Gets the outline.
        /// </summary>
        /// <value>The outline.</value>
        public Path Outline
        {
            get
            {
                return _outline;
            }
        }


        /// <summary>
        /// Disposes the outline when one is present; a null outline is skipped.
        /// </summary>
        private void ReleaseOutline () {
           if (_outline != null) {
              _outline.Dispose();
           }
           // Keeps this instance reachable until the outline's disposal has returned.
           GC.KeepAlive(this);
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="CharInfo"/> class.
        /// </summary>
        /// <param name="outline">An outline of the character.</param>
        /// <param name="advanceX">Displacement of the pen after character is drawn in x-direction.</param>
        /// <param name="_advanceY">Displacement of the pen after character is drawn in y-direction.</param>
        internal CharInfo(Path outline, float advanceX, float _advanceY) {
            // The outline is held by reference, so disposing this instance also disposes the
            // caller's Path.
            _outline = outline;
            _advanceX  = advanceX;
            // The parameter has the same name as the field, so the field must be reached through
            // this.
            this._advanceY = _advanceY;
        }


        /// <summary>
        /// Releases all resources used by <see cref="CharInfo"/>.
        /// </summary>
        /// <param name="disposing"><c>True</c> if called from <see cref="Dispose()"/>;
        /// <c>false</c> otherwise.</param>
        /// <remarks>Contains actual implementation of <see cref="Dispose()"/>.</remarks>
        protected void Dispose(bool disposing) {
            // The outline is released only when disposing is true; with false, nothing is done.
            if (disposing) {
                this.ReleaseOutline();
            }
        }


        /// <summary>
        /// Releases all resources used by <see cref="CharInfo"/>.
        /// </summary>
        public void Dispose() {
            this.Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }
}
