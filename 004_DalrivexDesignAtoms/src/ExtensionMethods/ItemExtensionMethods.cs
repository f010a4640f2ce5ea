using System.Collections.Generic;
using System.Linq;
using Dalrivex.DesignAtoms.Model.Items;
using Color = Dalrivex.DesignAtoms.Model.Color.Color;

namespace Dalrivex.DesignAtoms.ExtensionMethods
{
    /// <summary>
    /// Collects the colours an item draws with, so their colour profiles can be loaded before rendering.
    /// </summary>
    public static class ItemExtensionMethods
    {
        /// <summary>
        /// The item's own colours (fill, border, text, stroke, shadow, palette, line and barcode colours,
        /// overlay effects), then those of a group's children and of a placeholder's frames and content.
        /// Colours that are not set are given as null.
        /// </summary>
        public static IEnumerable<Color> GetAllColors(this Item item)
        {
            if (item is ShapeItem shape)
            {
                yield return shape.FillColor;
                yield return shape.BorderColor;
                yield return shape.AltBorderColor;
            }

            if (item is BaseTextItem text)
            {
                yield return text.Color;
                yield return text.Stroke?.Color;
                yield return text.Shadow?.Color;
                foreach (var color in text.ColorPalette ?? Enumerable.Empty<Color>())
                    yield return color;
            }

            if (item is BarcodeItem barcode)
                yield return barcode.Color;

            if (item is LineItem line)
                yield return line.Color;

            if (item is DashedLineItem dashedLine)
                yield return dashedLine.AltColor;

            if (item is PolylineItem polyline)
                yield return polyline.Color;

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
                var children = new List<ContentItem>();
                placeholder.UpdateFramesAndContent(children.Add);
                foreach (var color in children.SelectMany(GetAllColors))
                    yield return color;
            }

            if (item is GroupItem group)
            {
                foreach (var color in (group.Items ?? Enumerable.Empty<Item>()).SelectMany(GetAllColors))
                    yield return color;
            }
        }
    }
}
