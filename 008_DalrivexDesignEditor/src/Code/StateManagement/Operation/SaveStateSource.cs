/*
 * Base save input holding user and state ids fixed at construction; ToString starts with the
 * concrete subtype name for the operation's logs.
 */
namespace Dalrivex.DesignEditor.Code.StateManagement.Operation
{
	public class SaveStateSource
	{
		public string UserId
		{
			get;
			private set;
		}

		public string StateId
		{
			get;
			private set;
		}

		public SaveStateSource(string userId, string stateId)
		{
			UserId = userId;
			StateId = stateId;
		}

		public override string ToString()
		{
			return $"{GetType().Name} userId: {UserId} stateId: {StateId}";
		}
	}
}
