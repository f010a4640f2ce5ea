/*
 * Save input carrying an in-memory SpState and an optional rollback key that can be set after
 * construction; when set, a failed save rolls temp storage back to it, and ToString appends it.
 */
using System.Text;
using Dalrivex.DesignEditor.Code.Model;

namespace Dalrivex.DesignEditor.Code.StateManagement.Operation
{
	public class StateObjectSaveSource : SaveStateSource
	{
		public SpState State
		{
			get;
			private set;
		}

		public string TempStateRollbackKey
		{
			get;
			set;
		}

		public StateObjectSaveSource(string userId, string stateId, SpState state)
			: base(userId, stateId)
		{
			State = state;
		}

		public override string ToString()
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(base.ToString());
			if (TempStateRollbackKey != null)
			{
				stringBuilder.Append($" tempStateRollbackKey: {TempStateRollbackKey}");
			}
			return stringBuilder.ToString();
		}
	}
}
