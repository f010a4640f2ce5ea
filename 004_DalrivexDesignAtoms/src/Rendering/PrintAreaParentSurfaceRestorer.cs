/*
 * Saves each print area's ParentSurface when constructed and writes the saved values back on
 * Dispose, so a using block can change them temporarily. The single-area constructor passes a
 * one-element array to the list constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrivex.DesignAtoms.Model;

namespace Dalrivex.DesignAtoms.Rendering
{
    //The PrintArea.ParentSurface.FixedSizePrintArea.ParentSurface property is not set to the surface until rendering is completed.
    public class PrintAreaParentSurfaceRestorer : IDisposable
    {
        private class PrintAreaData
        {
            public PrintArea PrintArea;
            public Surface OrigSurface;
        }

        private readonly IEnumerable<PrintAreaData> _printAreas;

        public PrintAreaParentSurfaceRestorer(PrintArea printArea) : this(new[] {printArea})
        {
        }

        public PrintAreaParentSurfaceRestorer(IEnumerable<PrintArea> printAreas)
        {
            // ToList reads the surfaces right away. A lazy Select would read them only during
            // Dispose, after they may have changed.
            _printAreas = printAreas.Select(p => new PrintAreaData { PrintArea = p, OrigSurface = p.ParentSurface }).ToList();
        }

        public void Dispose()
        {
            foreach (var p in _printAreas)
            {
                p.PrintArea.ParentSurface = p.OrigSurface;
            }
        }
    }
}
