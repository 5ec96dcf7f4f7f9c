
/*
 * Byte layer selector: L0 is 0, L1 is 1, and L0L1 is 255.
 */
namespace Phx.Components.Data.PatternData.State;

[M1PlusImport]
[EnumNativeExport]
public enum KwLayer : byte
{
    L0 = 0,
    L1,

    L0L1 = byte.MaxValue,
}
