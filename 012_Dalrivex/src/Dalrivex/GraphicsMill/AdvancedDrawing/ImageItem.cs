using ImagingFramework;
using System;

namespace Dalrivex.GraphicsMill.AdvancedDrawing {

    /// <summary>
    /// Represents an item that adds some <see cref="Bitmap"/> to <see cref="GraphicsContainer"/>.
    /// </summary>
    unsafe public class ImageItem : Item {

        Bitmap _bitmap;

        /// <summary>
        /// Gets or sets an image to be added to <see cref="GraphicsContainer"/>.
        /// </summary>
        /// <value>An image to be added to <see cref="GraphicsContainer"/>.</value>
        public Bitmap Bitmap {

            get {
                return _bitmap;
            }
            set {
                // A null value is rejected, and the parameter name reported is "bitmap" rather
                // than "value".
                if (value == null) {
                    throw new ArgumentNullException("bitmap");
                }

                // Assigning the instance already held leaves the field unchanged.
                if (value != _bitmap) {
                    _bitmap = value;
                }
            }
        }
    }
}
