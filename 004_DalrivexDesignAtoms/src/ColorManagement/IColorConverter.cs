/*
 * A disposable colour conversion that either converts single colours or adds itself as a step to a
 * GraphicsMill pipeline or element list.
 */
using System;
using System.Collections.Generic;
using Dalrivex.GraphicsMill;

namespace Dalrivex.DesignAtoms.ColorManagement
{
    public interface IColorConverter : IDisposable
    {
        Color ConvertColor(Color color, ColorProfile sourceProfile = null);
        void AddTo(Pipeline pipeline);
        void AddTo<T>(List<T> pipeline) where T: PipelineElement;
    }
}
