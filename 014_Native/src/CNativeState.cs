/*
 * Opaque 120-byte native state, destroyed and then freed with exactly this size.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 120)]
public struct CNativeState
{
    private long ajc;
}
