
/*
 * Two instruction kinds: Key at zero and CAL at one.
 */
namespace Phx.Components.Data.PatternData.State;

[M1PlusImport]
[EnumNativeExport]
public enum FournisseurInstructionKind
{
    Key,
    CAL
}
