
/*
 * Lock instruction kinds; KeepSequence is zero and therefore the default.
 */
namespace Phx.Components.Data.PatternData.State;

[M1PlusImport]
[EnumNativeExport]
public enum LockInstructionKind
{
    KeepSequence,
    InlayRow,
    EnclosingRow
}
