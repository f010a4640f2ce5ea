/*
 * Fit or Fill, which Json.NET serializes as the member name rather than as a number.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Dalrivex.DesignEditor.Code.Model
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ResizeMode
    {
        Fit,
        Fill,
    }
}
