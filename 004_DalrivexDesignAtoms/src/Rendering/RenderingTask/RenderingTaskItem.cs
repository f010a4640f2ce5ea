/*
 * Pairs a print area with the surface containers to render on it; a null container list stands for
 * the whole print area, and CanReleaseSurface and TailSurfaces are not set by the constructor.
 */
using System.Collections.Generic;
using Dalrivex.DesignAtoms.Model;

namespace Dalrivex.DesignAtoms.Rendering.RenderingTask
{
    internal class RenderingTaskItem
    {
        public RenderingTaskItem(PrintArea printArea, List<SurfaceContainer> containers = null)
        {
            PrintArea = printArea;
            Containers = containers;
        }

        public Surface Surface => PrintArea.ParentSurface;
        public PrintArea PrintArea { get; private set; }
        public List<SurfaceContainer> Containers { get; private set; }
        public bool CanReleaseSurface { get; set; }
        public List<Surface> TailSurfaces { get; set; }
    }
}
