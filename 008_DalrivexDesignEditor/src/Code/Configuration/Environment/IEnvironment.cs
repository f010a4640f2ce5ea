/*
 * Exposes a single read-only flag saying whether the running build is a debug build.
 */
namespace Dalrivex.DesignEditor.Code.Configuration.Environment
{
    public interface IEnvironment
    {
        bool DebugBuild { get; }
    }
}
