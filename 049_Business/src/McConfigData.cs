/*
 * Fixed 32-byte sequential block that native routines fill through pointers.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

[StructLayout(LayoutKind.Sequential, Size = 32), NativeCppClass]
internal struct McConfigData
{
	private long aum;
}
