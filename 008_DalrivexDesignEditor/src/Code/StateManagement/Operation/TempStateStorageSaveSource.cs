namespace Dalrivex.DesignEditor.Code.StateManagement.Operation
{
	/// <summary>
	/// Saves the state kept in the temp state storage under the user and state ids.
	/// </summary>
	public class TempStateStorageSaveSource : SaveStateSource
	{
		public TempStateStorageSaveSource(string userId, string stateId)
			: base(userId, stateId)
		{
		}
	}
}
