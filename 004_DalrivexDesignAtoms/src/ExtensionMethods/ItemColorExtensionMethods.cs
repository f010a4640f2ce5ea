using System.Collections.Generic;
using System.Linq;
using Dalrivex.DesignAtoms.Model.Items;
using Color = Dalrivex.DesignAtoms.Model.Color.Color;

namespace Dalrivex.DesignAtoms.ExtensionMethods
{
    /// <summary>
    /// Collects the colours an item draws with, so that their colour profiles can be loaded
    /// before rendering.
    /// </summary>
    public static class ItemColorExtensionMethods
    {
        /// <summary>
        /// Yields the item's own colours and those of its stroke, shadow, overlay effects and
        /// palette, then the colours of a placeholder's content and of a group's items. Unset
        /// colours come back as null; callers filter them.
        /// </summary>
        public static IEnumerable<Color> GetAllColors(this Item item)
        {
            if (item is ShapeItem shape)
            {
                yield return shape.BorderColor;
                yield return shape.AltBorderColor;
                yield return shape.FillColor;
            }

            if (item is BaseTextItem text)
            {
                yield return text.Color;
                yield return text.Stroke?.Color;
                yield return text.Shadow?.Color;
                foreach (var color in text.ColorPalette ?? Enumerable.Empty<Color>())
                    yield return color;
            }

            if (item is LineItem line)
                yield return line.Color;

            if (item is DashedLineItem dashedLine)
                yield return dashedLine.AltColor;

            if (item is PolylineItem polyline)
                yield return polyline.Color;

            if (item is BarcodeItem barcode)
                yield return barcode.Color;

            if (item is GridItem grid)
            {
                yield return grid.VerticalLineColor;
                yield return grid.HorizontalLineColor;
            }

            if (item is ImageItem image)
                yield return image.OverlayEffect?.Color;

            if (item is PlaceholderItem placeholder)
            {
                yield return placeholder.ContentFillColor;
                yield return placeholder.ContentOverlayEffect?.Color;
                if (placeholder.Content != null)
                    foreach (var color in placeholder.Content.GetAllColors())
                        yield return color;
            }

            if (item is GroupItem group && group.Items != null)
            {
                foreach (var color in group.Items.SelectMany(child => child.GetAllColors()))
                    yield return color;
            }
        }
    }
}
