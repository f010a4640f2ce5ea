using System.Collections.Generic;
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Path;
using Dalrivex.DesignAtoms.ImageProcessing.Parsing.Builders.Path;
using Dalrivex.GraphicsMill.AdvancedDrawing;

namespace Dalrivex.DesignAtoms.ImageProcessing.Parsing
{
    /// <summary>
    /// Feeds the path's points, in order, to a new path builder and returns the segments it built.
    /// </summary>
    public class PathParser : IPathParser
    {
        public IEnumerable<Segment> FromGmPath(Dalrivex.GraphicsMill.AdvancedDrawing.Path path)
        {
            var builder = new PathBuilder();
            foreach (var point in path.Points)
            {
                builder.Add(point);
            }

            return builder.Build();
        }
    }
}
