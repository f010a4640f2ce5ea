/*
 * Maps a user id and a state id to the path of that state's backup.
 */
namespace Dalrivex.DesignEditor.Code.StateManagement
{
    public interface IBackupStatePathResolver
    {
        string GetBackupStatePath(string userId, string stateId);
    }
}
