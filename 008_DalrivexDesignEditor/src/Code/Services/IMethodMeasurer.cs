/*
 * Disposable measurer; MeasureMethodPart returns a measurer for a named part.
 */
using System;

namespace Dalrivex.DesignEditor.Code.Services
{
    public interface IMethodMeasurer : IDisposable
    {
        IMethodMeasurer MeasureMethodPart(string partName);
    }
}
