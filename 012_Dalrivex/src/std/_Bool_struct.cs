/*
 * Declares a four-byte value type whose only field is one int.
 */
using Microsoft.VisualC;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace std
{
	[DebugInfoInPDB, MiscellaneousBits(65), NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 4)]
	internal struct _Bool_struct
	{
		private int _data;
	}
}
