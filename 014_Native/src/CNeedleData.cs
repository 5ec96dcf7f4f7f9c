/*
 * Opaque 248-byte value laid out as a native C++ class.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 248)]
internal struct CNeedleData
{
	private long ajg;
}
