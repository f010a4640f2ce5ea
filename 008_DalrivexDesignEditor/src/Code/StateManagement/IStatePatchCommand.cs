/*
 * One asynchronous step that modifies an SpState, with an IFileCache passed in for file access.
 */
using System.Threading.Tasks;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.DesignEditor.Code.Model;

namespace Dalrivex.DesignEditor.Code.StateManagement
{
    public interface IStatePatchCommand
    {
        Task Patch(SpState state, IFileCache fileCache);
    }
}
