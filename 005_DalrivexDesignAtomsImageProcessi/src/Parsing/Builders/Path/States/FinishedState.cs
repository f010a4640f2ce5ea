/*
 * State that rejects all further use: both Add and Build throw InvalidOperationException, so a
 * builder in this state can neither take points nor return segments.
 */
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Path;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using System;
using System.Collections.Generic;

namespace Dalrivex.DesignAtoms.ImageProcessing.Parsing.Builders.Path.States
{
    public class FinishedState : IPathBuilderState
    {
        public void Add(PathPoint point)
        {
            throw new InvalidOperationException();
        }

        public IEnumerable<Segment> Build()
        {
            throw new InvalidOperationException();
        }
    }
}
