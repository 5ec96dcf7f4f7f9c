/*
 * Declares opaque value types that mirror native C++ classes. Each StructLayout Size fixes the
 * struct's byte count, so managed code can hold pointers to these types without seeing their
 * fields.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 904)]
[UnsafeValueType]
[NativeCppClass]
internal struct CControlData
{
	/// <summary>
	/// Only the first eight bytes are named; Size = 904 pads the rest of the struct.
	/// </summary>
	private unsafe long dummy;
}

[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct CMergedOverlayNativeState
{
	private unsafe long dummy;
}

[StructLayout(LayoutKind.Sequential, Size = 152)]
[NativeCppClass]
internal struct CMergedOverlayNeedleData
{
	private unsafe long dummy;
}

[StructLayout(LayoutKind.Sequential, Size = 1056)]
[UnsafeValueType]
[NativeCppClass]
internal struct CMergedOverlayRowData
{
	private unsafe long dummy;
}

[StructLayout(LayoutKind.Sequential, Size = 248)]
[NativeCppClass]
internal struct CNeedleData
{
	private unsafe long dummy;
}
