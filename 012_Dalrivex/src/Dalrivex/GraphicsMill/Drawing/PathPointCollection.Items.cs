using System;
using System.Collections.Generic;

namespace Dalrivex.GraphicsMill.AdvancedDrawing
{
    public partial class PathPointCollection
    {
        /// <summary>Gets a vertex of the path: the end point of a move or line, or a control or end point of a curve.</summary>
        public virtual unsafe PathPoint this[int index]
        {
            get
            {
                if (index < 0)
                {
                    throw new ArgumentOutOfRangeException("index");
                }
                int i = 0;
                foreach (ImagingFramework.PathCommand c in ImagingFramework.Paths.Get(_path.GetPathStorage()).Commands)
                {
                    switch (c.Type)
                    {
                        case ImagingFramework.PathCommandType.MoveTo:
                            if (i++ == index) return new PathPoint((float)c.X, (float)c.Y, PathPointType.Start);
                            break;
                        case ImagingFramework.PathCommandType.LineTo:
                            if (i++ == index) return new PathPoint((float)c.X, (float)c.Y, PathPointType.Line);
                            break;
                        case ImagingFramework.PathCommandType.Quadratic:
                            if (i++ == index) return new PathPoint((float)c.C1X, (float)c.C1Y, PathPointType.Bezier2);
                            if (i++ == index) return new PathPoint((float)c.X, (float)c.Y, PathPointType.Bezier2);
                            break;
                        case ImagingFramework.PathCommandType.Cubic:
                            if (i++ == index) return new PathPoint((float)c.C1X, (float)c.C1Y, PathPointType.Bezier3);
                            if (i++ == index) return new PathPoint((float)c.C2X, (float)c.C2Y, PathPointType.Bezier3);
                            if (i++ == index) return new PathPoint((float)c.X, (float)c.Y, PathPointType.Bezier3);
                            break;
                    }
                }
                throw new ArgumentOutOfRangeException("index");
            }
        }
    }
}
