/*
 * Opaque 1928-byte native insert information, which the echo proxy frees with this size.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 1928)]
[UnsafeValueType]
public struct CInsertInformation
{
    private long amf;
}
