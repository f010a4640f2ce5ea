namespace Dalrivex.DesignAtoms.Model
{
    using System.Drawing;

    /// <summary>
    /// Declares operations common to supporting surface rendering.
    /// </summary>
    public interface ISurfaceHandler
    {
        /// <summary>
        /// Calculate surface offset for specified printarea 
        /// </summary>
        /// <param name="printArea">A print area for which offset is to be calculated.</param>
        PointF GetOffset(Surface surface, PrintArea printArea);

        /// <summary>
        /// Calculate surface rendering area
        /// </summary>
        RectangleF GetBoundsData(Surface surface);

        /// <summary>
        /// Applies layout to the surface.
        /// </summary>
        void ApplyLayout(Surface surface);
    }
}
