using Dalrivex.DesignAtoms.Model.Math;

namespace Dalrivex.DesignAtoms.Model.Items
{
    /// <summary>
    /// A text item whose text flows around other items: WrappingPath is the outline it avoids,
    /// kept WrappingMargin away.
    /// </summary>
    public interface IWrappedTextItem
    {
        Path WrappingPath { get; set; }

        float WrappingMargin { get; set; }
    }
}
