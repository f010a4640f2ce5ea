/*
 * Disposable timer for a method; MeasureMethodPart returns another measurer for a named part and
 * GetCurrentTiming reports timings under a prefix.
 */
namespace Dalrivex.DesignAtoms.Services.Statistics
{
    using System;
    using System.Collections.Generic;

    public interface IMethodMeasurer : IDisposable
    {
        IMethodMeasurer MeasureMethodPart(string partName);

        List<string> GetCurrentTiming(string prefix);
    }
}
