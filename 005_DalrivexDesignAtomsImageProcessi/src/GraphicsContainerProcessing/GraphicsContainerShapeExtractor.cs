/*
 * Walks a graphics container's item tree and turns its shape items into ShapeData entries clipped
 * to the container's rectangle. ProcessContainerItems builds a bounds path and a
 * CurrentProcessData, then ProcessItem dispatches each item by type and recurses into nested
 * containers. Each shape item is transformed, clipped, and then either merged into the previous
 * entry or appended. Text and image items only raise the warning flag. GetResult then returns the
 * entries as they are or, in single-shape mode, folds them into one, before the shared state is
 * disposed.
 */
using Dalrivex.DesignAtoms.ImageProcessing.Extensions;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalrivex.DesignAtoms.ImageProcessing.GraphicsContainerProcessing
{
    public class GraphicsContainerShapeExtractor
    {
        /// <summary>
        /// When true, GetResult folds all collected entries into one ShapeData instead of returning
        /// them separately.
        /// </summary>
        private readonly bool _extractSingleShape;

        public GraphicsContainerShapeExtractor(bool extractSingleShape)
        {
            _extractSingleShape = extractSingleShape;
        }

        /// <summary>
        /// Extracts vector shapes from a graphics container.
        /// Container can contain images which embed another containers, shapes, text items or images. 
        /// </summary>
        /// <param name="container">A container to process.</param>
        /// <returns>Returns extraction result.</returns>
        public ShapeExtractResult ProcessContainerItems(GraphicsContainer container)
        {
            var boundsPath = new Path();
            // The container's full rectangle, which GetShapeDataFromItem uses as the clipping
            // region for every shape.
            boundsPath.DrawRectangle(0, 0, container.Width, container.Height);

            var processData = new CurrentProcessData
            {
                BoundsPath = boundsPath,
                ShapeData = new List<ShapeData>()
            };

            // GetResult runs inside the using block, and ShapeExtractResult clones every entry, so
            // the returned result stays valid after the originals and the bounds path are disposed
            // here.
            using (processData)
            {
                foreach (var item in container.Items)
                {
                    ProcessItem(item, processData);
                }

                return GetResult(processData);
            }
        }

        /// <summary>
        /// Either passes the entries through or merges them. All paths are drawn into one Path, the
        /// first non-null pen and the first solid brush are kept, and a later pen of different
        /// color or width, or a later solid brush of different color, sets the warning flag.
        /// </summary>
        private ShapeExtractResult GetResult(CurrentProcessData processData)
        {
            if (_extractSingleShape == false)
            {
                return new ShapeExtractResult(processData.ShapeData, processData.HasWarnings);
            }

            // An empty list has nothing to merge, so it is returned as is with the current warning
            // flag.
            if (processData.ShapeData.FirstOrDefault() == null)
            {
                return new ShapeExtractResult(processData.ShapeData, processData.HasWarnings);
            }

            Pen pen = null;
            SolidBrush brush = null;
            var hasWarnings = processData.HasWarnings;
            var path = new Path();
            foreach (var item in processData.ShapeData)
            {
                path.DrawPath(item.Path);

                if (pen == null && item.Pen != null)
                {
                    pen = item.Pen;
                }
                else if (pen != null && item.Pen != null && !ArePensEqual(pen, item.Pen))
                {
                    hasWarnings = true;
                }

                // Non-solid brushes are neither kept nor compared. Example: a red solid fill
                // followed by a blue solid fill gives a red-filled merged shape with a warning.
                if (brush == null && item.Brush is SolidBrush solidBrush)
                {
                    brush = solidBrush;
                }
                else if (brush != null && item.Brush is SolidBrush solidRestBrush && !brush.Color.Equals(solidRestBrush.Color))
                {
                    hasWarnings = true;
                }
            }

            var mergedShapeData = new ShapeData(pen, brush, path);
            return new ShapeExtractResult(new List<ShapeData> { mergedShapeData }, hasWarnings);
        }

        /// <summary>
        /// Pens count as equal when their colors match null-safely and their widths are equal; no
        /// other pen settings are compared.
        /// </summary>
        private bool ArePensEqual(Pen pen1, Pen pen2)
        {
            return AreColorsEqual(pen1.Color, pen2.Color) && pen1.Width.Equals(pen2.Width);
        }

        private bool AreColorsEqual(Color color1, Color color2)
        {
            if (color1 == null && color2 == null)
            {
                return true;
            }

            if (color1 == null || color2 == null)
            {
                return false;
            }

            return color1.Equals(color2);
        }

        /// <summary>
        /// Dispatches on the runtime item type. Any other type throws NotImplementedException,
        /// which propagates out of ProcessContainerItems after its using block disposes the partial
        /// data.
        /// </summary>
        private void ProcessItem(Item item, CurrentProcessData processData)
        {
            if (item is ShapeItem shapeItem)
            {
                ProcessShapeItem(shapeItem, processData);
            }
            else if (item is ImageItem imageItem)
            {
                ProcessImageItem(imageItem, processData);
            }
            else if (item is ContainerItem containerItem)
            {
                ProcessContainerItem(containerItem, processData);
            }
            else if (item is TextItem textItem)
            {
                ProcessTextItem(textItem, processData);
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Nested items go into the same shared list, so merging can join a shape inside a
        /// container with the entry just before it.
        /// </summary>
        private void ProcessContainerItem(ContainerItem item, CurrentProcessData processData)
        {
            foreach (var containerItem in item.GraphicsContainer.Items)
            {
                ProcessItem(containerItem, processData);
            }
        }

        /// <summary>
        /// Text is not converted to shapes; it only marks the result as having warnings.
        /// </summary>
        private void ProcessTextItem(TextItem item, CurrentProcessData processData)
        {
            processData.HasWarnings = true;
        }

        /// <summary>
        /// Images are not descended into; like text, they only set the warning flag.
        /// </summary>
        private void ProcessImageItem(ImageItem item, CurrentProcessData processData)
        {
            processData.HasWarnings = true;
        }

        private void ProcessShapeItem(ShapeItem item, CurrentProcessData processData)
        {
            // Shape items without a path add nothing and raise no warning.
            if (item.Path != null)
            {
                var shapeData = GetShapeDataFromItem(item, processData.BoundsPath);
                MergeOrAddShapeData(shapeData, processData);
            }
        }

        /// <summary>
        /// Builds a ShapeData with a cloned pen and the item's brush, whose path is the item's
        /// geometry after its transform, clipped to the container rectangle.
        /// </summary>
        private ShapeData GetShapeDataFromItem(ShapeItem item, Path boundsPath)
        {
            var path = item.Path.Clone();
            var shapeItem = new ShapeData(item.Pen, item.Brush, new Path());

            if (item.Transform != null)
            {
                // Applies the transform to a copy of the item's path, so the item itself is left unchanged.
                path.ApplyTransform(item.Transform);
            }

            // If the transformed bounding box lies inside the container, no clipping is needed.
            // Example: in a 100×50 container, a shape spanning x 90–120 fails this test and is
            // intersected, which keeps only x 90–100.
            if (boundsPath.GetBounds().Contains(path.GetBounds()))
            {
                shapeItem.Path.DrawPath(path);
            }
            else
            {
                using (var drawnPath = new Path(path))
                using (var intersectedPath = Path.Intersect(drawnPath, boundsPath))
                {
                    shapeItem.Path.DrawPath(intersectedPath);
                }
            }

            // The working clone is no longer needed once its geometry has been drawn into the
            // result.
            path.Dispose();
            return shapeItem;
        }
        
        /// <summary>
        /// Only the last collected entry can be merged with, so only consecutive shapes combine.
        /// Example: a fill-only shape followed by a stroke-only shape with identical points becomes
        /// one entry that has both brush and pen.
        /// </summary>
        private void MergeOrAddShapeData(ShapeData shapeData, CurrentProcessData processData)
        {
            var shapeItem = processData.ShapeData?.LastOrDefault();
            if (shapeItem?.CanBeMergedWith(shapeData) == true)
            {
                // Whichever side has the pen supplies it. A clone is stored because the incoming
                // shapeData, and with it its pen, is disposed below.
                var pen = shapeData.Pen ?? shapeItem.Pen;
                shapeItem.Pen = pen.Clone();
                // Only a SolidBrush from the incoming shape replaces the existing brush.
                shapeItem.Brush = shapeData.Brush as SolidBrush ?? shapeItem.Brush;
                shapeItem.Path.DrawPath(shapeData.Path);
                // Its path has already been drawn into the existing entry, so the merged-away
                // ShapeData is released here rather than added to the list.
                shapeData.Dispose();
            }
            else
            {
                processData.ShapeData.Add(shapeData);
            }
        }

        /// <summary>
        /// Per-call working state shared by all Process methods: the clipping rectangle, the
        /// growing list of entries and the warning flag. Disposing it frees every collected entry
        /// and the bounds path.
        /// </summary>
        private class CurrentProcessData : IDisposable
        {
            public bool HasWarnings { get; set; }
            public Path BoundsPath { get; set; }
            public List<ShapeData> ShapeData { get; set; }

            public void Dispose()
            {
                if (ShapeData != null)
                    foreach (var data in ShapeData)
                        data.Dispose();

                BoundsPath?.Dispose();
            }
        }
    }
}
