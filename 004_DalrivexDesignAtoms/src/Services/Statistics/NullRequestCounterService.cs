/*
 * A do-nothing IRequestCounterService: requests are discarded, Flush does nothing, and
 * MeasureMethod hands out a NullMethodMeasurer that records nothing.
 */
using System;
using Dalrivex.DesignAtoms.ExtensionMethods;
using NLog;

namespace Dalrivex.DesignAtoms.Services.Statistics {
    public class NullRequestCounterService : IRequestCounterService {
        public void AddRequest(string request, TimeSpan elapsed) {
        }

        public void Flush(object state) {
        }

        public IMethodMeasurer MeasureMethod(string name) {
            return new NullMethodMeasurer();
        }
    }
}
