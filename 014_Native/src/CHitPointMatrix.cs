/*
 * Opaque 48-byte value laid out as a native C++ class.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 48)]
public struct CHitPointMatrix
{
    private long ahk;
}
