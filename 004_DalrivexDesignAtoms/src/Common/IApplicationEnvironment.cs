/*
 * Resolves path parameters to absolute paths, optionally against a given directory, and supplies a
 * long-path prefix.
 */
namespace Dalrivex.DesignAtoms.Common
{
    public interface IApplicationEnvironment
    {
        string GetAbsolutePath(string pathParameter);

        string GetAbsolutePath(string directoryPath, string pathParameter);

        string GetLongPathPrefix();
    }
}
