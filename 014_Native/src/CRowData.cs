/*
 * Opaque 1160-byte value laid out as a native C++ class and marked unsafe.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 1160)]
[UnsafeValueType]
internal struct CRowData
{
	private long aje;
}
