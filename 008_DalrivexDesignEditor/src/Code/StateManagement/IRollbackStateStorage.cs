/*
 * BackupState returns a key, which RollbackState and RemoveStateBackup then take to restore that
 * backup or discard it.
 */
namespace Dalrivex.DesignEditor.Code.StateManagement
{
    public interface IRollbackStateStorage
    {
        string BackupState(string userId, string stateId);

        void RollbackState(string userId, string stateId, string rollbackKey);

        void RemoveStateBackup(string rollbackKey);
    }
}
