namespace Dalrivex.GraphicsMill.AdvancedDrawing {

    /// <summary>
    /// Represents an item that adds a <see cref="AdvancedDrawing.Text"/> to <see cref="GraphicsContainer"/>.
    /// </summary>
    public class TextItem : Item {

        /// <summary>
        /// Gets or sets the text the item draws.
        /// </summary>
        public Text Text { get; set; }
    }
}
