/*
 * Flattens a GraphicsMill graphics container into path segments. Nested containers are walked
 * depth-first in document order with an explicit stack. Each item carries the transforms of the
 * containers around it. Each shape is drawn into one combined path in final coordinates. The path
 * is then shifted by an offset and parsed into segments. Image items, text items and unknown item
 * types abort with InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Linq;
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Path;
using Dalrivex.DesignAtoms.ImageProcessing.Parsing;
using Dalrivex.GraphicsMill.AdvancedDrawing;

namespace Dalrivex.DesignAtoms.ImageProcessing
{
    public class PathExtractor
    {
        private readonly IPathParser _pathParser;

        public PathExtractor(IPathParser pathParser)
        {
            _pathParser = pathParser;
        }
        
        public IEnumerable<Segment> FromGraphicsContainer(Dalrivex.GraphicsMill.AdvancedDrawing.GraphicsContainer graphicsContainer, float pathOffset)
        {
            var path = new Dalrivex.GraphicsMill.AdvancedDrawing.Path();
            // Pushing the items in reverse means the first item is on top and is popped first, so
            // document order is kept.
            Stack<Tuple<Item, List<Matrix>>> items = new Stack<Tuple<Item, List<Matrix>>>(
                graphicsContainer.Items
                    .Reverse()
                    .Select(x => new Tuple<Item, List<Matrix>>(x, new List<Matrix>())));
            while (items.Count > 0)
            {
                var pair = items.Pop();
                var currentItem = pair.Item1;
                var parentTransform = pair.Item2;
                    
                if (currentItem is ContainerItem containerItem)
                {
                    // Each child gets its own copy of the ancestor list plus this container's
                    // transform. Siblings never share a list, so one child's additions can't leak
                    // to another.
                    foreach (var item in containerItem.GraphicsContainer.Items.Reverse())
                    {
                        var newTransforms = new List<Matrix>(parentTransform);
                        newTransforms.Add(containerItem.Transform);
                        items.Push(new Tuple<Item, List<Matrix>>(item, newTransforms));
                    }
                }
                else if (currentItem is ShapeItem shapeItem)
                {
                    ProcessShapeItem(path, shapeItem, parentTransform);
                }
                else if (currentItem is ImageItem)
                {
                    throw new InvalidOperationException("Could not extract path from raster graphics container");
                }
                else if (currentItem is TextItem)
                {
                    throw new InvalidOperationException("Extraction for TextItem is not supported.");
                }
                else
                {
                    throw new InvalidOperationException($"Unexpected graphics container item type: {currentItem.GetType()}.");
                }
            }
            
            // The offset moves every shape together after flattening, matching the margin used
            // when rasterizing.
            path.Translate(pathOffset, pathOffset);
            return _pathParser.FromGmPath(path);
        }

        private void ProcessShapeItem(Dalrivex.GraphicsMill.AdvancedDrawing.Path path, ShapeItem currentItem, IEnumerable<Matrix> parentTransforms)
        {
            var itemPath = new Dalrivex.GraphicsMill.AdvancedDrawing.Path(currentItem.Path);
            // A shape's own transform is applied before any container transform.
            itemPath.ApplyTransform(currentItem.Transform);

            if (parentTransforms != null)
            {
                // Ancestors are stored outermost first, so reversing applies innermost first. A
                // shape in B inside A holds [A, B] and gets shape, then B, then A.
                foreach (var matrix in parentTransforms.Reverse())
                {
                    itemPath.ApplyTransform(matrix);
                }
            }
            path.DrawPath(itemPath);
        }
    }
}
