/*
 * Declares file extension constants for regular and optimized state files.
 */
namespace Dalrivex.DesignEditor.Code.StateManagement
{
	public class StateConsts
	{
		public const string StateExtension = "st";
		public const string OptimizedStateExtension = "sto";
	}
}
