/*
 * Records request durations and starts method measurers. Flush's single object parameter matches
 * the TimerCallback signature.
 */
namespace Dalrivex.DesignAtoms.Services.Statistics
{
    using System;

    public interface IRequestCounterService
    {
        void AddRequest(string request, TimeSpan elapsed);

        void Flush(object state);

        IMethodMeasurer MeasureMethod(string name);
    }
}
