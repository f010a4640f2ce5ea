using System.Collections.Generic;
using Dalrivex.GraphicsMill.AdvancedDrawing;

namespace Dalrivex.DesignAtoms.ImageProcessing.GraphicsContainerProcessing
{
    public partial class GraphicsContainerAnalyzer
    {
        /// <summary>
        /// A text gives the colours of its solid brush and of its pen, with their profile
        /// descriptions, as a shape does.
        /// </summary>
        private IEnumerable<InfoItem> ProcessTextItem(TextItem item)
        {
            var result = new InfoItem() { Type = InfoItemType.Text };

            foreach (var color in new[] { (item.Text?.Brush as SolidBrush)?.Color, item.Text?.Pen?.Color })
            {
                if (color == null)
                    continue;

                result.Colors.Add(color);
                string profileDescription = color.Profile?.Description;
                if (!string.IsNullOrEmpty(profileDescription))
                {
                    result.ColorProfileDescriptions.Add(profileDescription);
                }
            }

            return new List<InfoItem> { result };
        }
    }
}
