/*
 * Times a delegate under a counter named from a base name and a method name, for example
 * "AssetTemplateStorage.GetStream".
 */
using System;
using Dalrivex.DesignAtoms.Services.Statistics;

namespace Dalrivex.DesignEditor.Code.StorageServicesWrappers
{
    public class BaseMeasureWrapper
    {
        private readonly IRequestCounterService _requestCounterService;
        private readonly string _baseName;

        public BaseMeasureWrapper(IRequestCounterService requestCounterService, string baseName)
        {
            _baseName = baseName;
            _requestCounterService = requestCounterService;
        }

        public T ExecuteWithMeasure<T>(string name, string paramsData, Func<T> func)
        {
            // The measure ends when the using block exits, whether the delegate returns or throws.
            // For a stream result, only obtaining the stream is timed, not reading it.
            using (_requestCounterService.MeasureMethod($"{_baseName}.{name}"))
            {
                return func.Invoke();
            }
        }
    }
}
