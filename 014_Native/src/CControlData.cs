/*
 * Opaque 904-byte native control data, which the echo business frees with exactly this size.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 904)]
[UnsafeValueType]
public struct CControlData
{
	private long ajh;
}
