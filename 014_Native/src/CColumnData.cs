/*
 * Opaque 40-byte value laid out as a native C++ class; managed code cannot reach its contents.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 40)]
internal struct CColumnData
{
	private long ajd;
}
