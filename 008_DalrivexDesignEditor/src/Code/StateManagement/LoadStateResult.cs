/*
 * Pairs a loaded SpState with a MasterUserProduct flag.
 */
using Dalrivex.DesignEditor.Code.Model;

namespace Dalrivex.DesignEditor.Code.StateManagement
{
	public class LoadStateResult
	{
		public SpState State { get; set; }
		public bool MasterUserProduct { get; set; }
	}
}
