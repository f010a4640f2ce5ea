/*
 * Walks a GraphicsContainer and summarises which colors and color profiles it uses and how many
 * items of each kind it holds. ProcessContainerItems collects InfoItem records by recursing
 * through nested containers via ProcessItem. MergeInfo then folds those records into an
 * AnalysisResult. Colors and profile descriptions are deduplicated across all items, and images,
 * shapes and texts are counted separately.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.AdvancedDrawing;

namespace Dalrivex.DesignAtoms.ImageProcessing.GraphicsContainerProcessing
{
    public partial class GraphicsContainerAnalyzer
    {
        public AnalysisResult ProcessContainerItems(GraphicsContainer container)
        {
            // The sequence is lazy; items are visited only when MergeInfo enumerates it.
            var infoItems = ProcessGraphicsContainer(container);
            var result = MergeInfo(infoItems);

            return result;
        }

        private AnalysisResult MergeInfo(
            IEnumerable<InfoItem> pdfInfos)
        {
            // The dictionaries act as sets, so repeated colors or profile descriptions collapse to
            // one key. For example, two red shapes plus an image without a profile give one color,
            // Shapes 2 and Images 1.
            var colors = new Dictionary<Color, bool>();
            var profiles = new Dictionary<string, bool>();

            int imageCount = 0;
            int shapesCount = 0;
            int textsCount = 0;

            foreach (var infoItem in pdfInfos)
            {
                foreach (var color in infoItem.Colors)
                    colors[color] = true;

                foreach (var p in infoItem.ColorProfileDescriptions)
                    profiles[p] = true;

                switch (infoItem.Type)
                {
                    case InfoItemType.Image:
                        imageCount += 1;
                        break;

                    case InfoItemType.Shape:
                        shapesCount += 1;
                        break;

                    case InfoItemType.Text:
                        textsCount += 1;
                        break;

                    // An Unknown item adds to no count, but its colors and profiles are still
                    // merged.
                    default:
                        break;
                }
            }

            return new AnalysisResult()
            {
                Colors = colors.Keys.ToList(),
                ColorProfiles = profiles.Keys.ToList(),
                TypeStat = new TypeStat()
                {
                    Images = imageCount,
                    Shapes = shapesCount,
                    Texts = textsCount
                }
            };
        }

        private IEnumerable<InfoItem> ProcessItem(Item item)
        {            
            // Nested containers recurse, so items at any depth are flattened into one sequence;
            // any other item type throws NotSupportedException.
            if (item is ShapeItem)
                return ProcessShapeItem((ShapeItem)item);

            if (item is ImageItem)
                return ProcessImageItem((ImageItem)item);

            if (item is ContainerItem)
                return ProcessGraphicsContainer(((ContainerItem)item).GraphicsContainer);

            if (item is TextItem)
                return ProcessTextItem((TextItem)item);

            throw new NotSupportedException();
        }

        private IEnumerable<InfoItem> ProcessGraphicsContainer(GraphicsContainer container)
        {
            // Each child yields its own sequence, and SelectMany concatenates them in item order.
            return container.Items
                .SelectMany(this.ProcessItem)
                .Distinct();
        }

        private IEnumerable<InfoItem> ProcessImageItem(ImageItem item)
        {
            var result = new InfoItem() { Type = InfoItemType.Image };
            // An image contributes only its profile description, not its pixel colors. A missing
            // profile or an empty description is skipped.
            var imageProfileDescription = item.Bitmap.ColorProfile?.Description;
            if (!string.IsNullOrEmpty(imageProfileDescription))
            {
                result.ColorProfileDescriptions.Add(imageProfileDescription);
            }
            return new List<InfoItem> { result };
        }

        private IEnumerable<InfoItem> ProcessShapeItem(ShapeItem item)
        {
            var result = new InfoItem() { Type = InfoItemType.Shape };

            // Only a SolidBrush has a single color to record; other brushes and a missing pen
            // contribute no color.
            var brushColor = (item.Brush as SolidBrush)?.Color;
            var penColor = item.Pen?.Color;

            if (brushColor != null)
            {
                result.Colors.Add(brushColor);
                // The description comes from the color's own profile and is recorded only when it
                // is non-empty.
                string profileDescription = brushColor.Profile?.Description;
                if (!string.IsNullOrEmpty(profileDescription))
                {
                    result.ColorProfileDescriptions.Add(profileDescription);
                }
            }

            if (penColor != null)
            {
                result.Colors.Add(penColor);
                string profileDescription = penColor.Profile?.Description;
                if (!string.IsNullOrEmpty(profileDescription))
                {
                    result.ColorProfileDescriptions.Add(profileDescription);
                }
            }

            return new List<InfoItem> { result };
        }

        private enum InfoItemType
        {
            Unknown,
            Image,
            Shape,
            Text
        }

        /// <summary>
        /// Per-item record. Its lists start empty so that the Process methods can add to them
        /// directly.
        /// </summary>
        private class InfoItem
        {
            public InfoItemType Type { get; set; }
            public List<Color> Colors { get; } = new List<Color>();
            public List<string> ColorProfileDescriptions { get; } = new List<string>();
        }
    }
}
