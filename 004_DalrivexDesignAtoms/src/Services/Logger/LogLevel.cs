/*
 * Severity levels whose numeric values rise from Trace at 0 to Error at 2.
 */
namespace Dalrivex.DesignAtoms.Services.Logger
{
    public enum LogLevel
    {
        Trace = 0,

        Warning = 1,

        Error = 2
    }
}
