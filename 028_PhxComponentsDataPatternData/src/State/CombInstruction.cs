
/*
 * Comb instructions; WaitPosition is zero and therefore the default.
 */
namespace Phx.Components.Data.PatternData.State;

[M1PlusImport]
[EnumNativeExport]
public enum CombInstruction
{
    WaitPosition,
    Top,
    Open
}
