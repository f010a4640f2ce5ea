/*
 * Contract for recording request timings, flushing them, and measuring named methods.
 */
using System;

namespace Dalrivex.DesignEditor.Code.Services
{
    public interface IRequestCounterService
    {
        void AddRequest(string request, TimeSpan elapsed);
        void Flush(object state);

        IMethodMeasurer MeasureMethod(string name);
    }
}
