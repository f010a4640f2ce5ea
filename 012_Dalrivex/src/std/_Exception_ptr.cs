/*
 * Declares a sixteen-byte value type; the explicit Size pads it past its single eight-byte long
 * field.
 */
using Microsoft.VisualC;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace std
{
	[DebugInfoInPDB, MiscellaneousBits(64), NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 16)]
	internal struct _Exception_ptr
	{
		private long _data;
	}
}
