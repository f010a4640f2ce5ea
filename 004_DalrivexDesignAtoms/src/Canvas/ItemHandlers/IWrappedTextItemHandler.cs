/*
 * Exposes what text wrapping around an item needs: the wrapping path, a margin, and horizontal and
 * vertical scale.
 */
using Dalrivex.DesignAtoms.Model.Math;

namespace Dalrivex.DesignAtoms.Canvas.ItemHandlers
{
    public interface IWrappedTextItemHandler
    {
        Path WrappingPath { get; }

        float WrappingMargin { get; }

        float VerticalScale { get; }

        float HorizontalScale { get; }
    }
}
