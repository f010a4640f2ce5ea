/*
 * A do-nothing IMethodMeasurer: disposal is empty, each part measure returns another null
 * measurer, and timing queries return an empty list.
 */
using System.Collections.Generic;
using NLog;

namespace Dalrivex.DesignAtoms.Services.Statistics {
    public class NullMethodMeasurer : IMethodMeasurer {
        public void Dispose() {
        }

        public IMethodMeasurer MeasureMethodPart(string partName) {
            return new NullMethodMeasurer();
        }

        public List<string> GetCurrentTiming(string prefix) {
            return new List<string>();
        }
    }
}
