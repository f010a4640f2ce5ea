/*
 * Reports whether a state exists and whether its stored file is the optimized variant.
 */
namespace Dalrivex.DesignEditor.Code.StateManagement
{
	public class StateExistsResult
	{
		public bool Exists { get; set; }
		public bool IsOptimized { get; set; }
	}
}
