namespace Dalrivex.DesignEditor.Code.StateManagement.Operation
{
	/// <summary>
	/// Saves the state kept in the backup state storage under the user and state ids.
	/// </summary>
	public class BackupStateStorageSaveSource : SaveStateSource
	{
		public BackupStateStorageSaveSource(string userId, string stateId)
			: base(userId, stateId)
		{
		}
	}
}
